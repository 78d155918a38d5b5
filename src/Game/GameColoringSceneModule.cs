using ZenmeNia;

namespace Game
{
    /// <summary>The Coloring scene's module: one GameColoringData for the scene's views (the picture save is app-wide).</summary>
    public class GameColoringSceneModule : CocoSceneModuleBase
    {
        protected override void InitDatas()
        {
            base.InitDatas();
            BindValue(new GameColoringData());
        }

        protected override void CleanDatas()
        {
            base.CleanDatas();
            Unbind<GameColoringData>();
        }
    }
}
