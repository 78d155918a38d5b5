/*
 * Holds the map scene's two signals, one carrying a scene ID to switch to and one asking buildings
 * to show.
 */
namespace Game
{
    using ZenmeNia;
    using strange.extensions.signal.impl;

    public class MapSceneData
    {
        public Signal<CocoSceneID> mapSwitchSceneSignal = new Signal<CocoSceneID>();
        public Signal mapShowBuildingSignal = new Signal();

        public MapSceneData()
        {
            this.InitMapData();
        }

        private void InitMapData()
        {
        }
    }
}
