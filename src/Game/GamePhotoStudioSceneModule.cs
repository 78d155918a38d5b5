namespace Game
{
    using ZenmeNia;

    /// <summary>
    /// Photo booth module: binds the photo signals for this scene and the album pick to its command;
    /// CleanSignals unbinds them.
    /// </summary>
    public class GamePhotoStudioSceneModule : CocoSceneModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();
            Bind<PhotoStudioBgImageMoveSignal>();
            Bind<PhotoInitBgImageByTypeSignal>();
            Bind<PhotoAlbumSaveImageSignal>();
            Bind<RequestPickImageByAlbumSignal>();
            Bind<GamePhotoShowHideBearSignal>();
            Bind<ResultPickImageByAlbumSignal>();
            BindCommand<RequestPickImageByAlbumSignal, RequestPickImageByAlbumCommand>();
        }

        protected override void CleanSignals()
        {
            base.CleanSignals();
            Unbind<PhotoStudioBgImageMoveSignal>();
            Unbind<PhotoInitBgImageByTypeSignal>();
            Unbind<PhotoAlbumSaveImageSignal>();
            Unbind<RequestPickImageByAlbumSignal>();
            Unbind<GamePhotoShowHideBearSignal>();
            Unbind<ResultPickImageByAlbumSignal>();
        }
    }
}
