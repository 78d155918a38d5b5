using TabTale;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 收集区 模块
    /// </summary>
    public class GameCollectionSceneModule : CocoSceneModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();

            // Binds the album save signal for this scene (the save itself goes through SaveImageSignal); CleanSignals unbinds it.
            Bind<PhotoAlbumSaveImageSignal>();
        }

        protected override void CleanSignals()
        {
            base.CleanSignals();

            Unbind<PhotoAlbumSaveImageSignal>();
        }

        protected override void InitDatas()
        {
            base.InitDatas();
            // Binds the shared instance, so collection state persists across visits to this scene.
            var collectionData = GameCollectionData.Instance;
            BindValue<GameCollectionData>(collectionData);
        }

        protected override void CleanDatas()
        {
            base.CleanDatas();
            Unbind<GameCollectionData>();
        }
    }
}
