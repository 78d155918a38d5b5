using ZenmeNia;

namespace Game
{
    /// <summary>The Coloring scene's module: one GameColoringData for the scene's views, and the picture save.</summary>
    public class GameColoringSceneModule : CocoSceneModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();
            Bind<SaveImageSignal>();
            BindCommand<SaveImageSignal, PhotoAlbumSaveImageCommand>();
        }

        protected override void CleanSignals()
        {
            base.CleanSignals();
            Unbind<SaveImageSignal>();
        }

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
