/*
 * Binds a new MapSceneData as a value when the module's data is set up and unbinds it on cleanup,
 * so injected MapSceneData fields share one instance.
 */
namespace Game
{
    using ZenmeNia;
    using strange.extensions.context.impl;

    public class MapSceneModule : CocoSceneModuleBase
    {
        protected override void InitDatas()
        {
            base.InitDatas();
            MapSceneData local1 = new MapSceneData();
            base.Bind<MapSceneData>().ToValue(local1);
        }

        protected override void CleanDatas()
        {
            base.Unbind<MapSceneData>();
            base.CleanDatas();
        }
    }
}
