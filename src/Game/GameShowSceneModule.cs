namespace Game
{
    using ZenmeNia;

    /// <summary>
    /// Binds the show's data (the one GameShowData.Instance, which the replay reads too) and its
    /// signals, one shared instance each; the hand tip signals are the hand tip's own. All are
    /// unbound when the scene is left.
    /// </summary>
    public class GameShowSceneModule : CocoSceneModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();
            Bind<GameShowChangeStateSignal>();
            Bind<GameShowCameraSignal>();
            Bind<GameShowArrangeBearSignal>();
            Bind<GameShowArrangeBearScreenPosSignal>();
            Bind<GameShowArrangeBearVisibleSignal>();
            BindValue(CommonHandTip.showComHandTipSignal);
            BindValue(CommonHandTip.hideComHandTipSignal);
        }

        protected override void InitDatas()
        {
            base.InitDatas();
            BindValue(GameShowData.Instance);
        }

        protected override void CleanSignals()
        {
            Unbind<GameShowChangeStateSignal>();
            Unbind<GameShowCameraSignal>();
            Unbind<GameShowArrangeBearSignal>();
            Unbind<GameShowArrangeBearScreenPosSignal>();
            Unbind<GameShowArrangeBearVisibleSignal>();
            Unbind<GameHandTipShowSignal>();
            Unbind<GameHandTipHideSignal>();
            base.CleanSignals();
        }

        protected override void CleanDatas()
        {
            Unbind<GameShowData>();
            base.CleanDatas();
        }
    }
}
