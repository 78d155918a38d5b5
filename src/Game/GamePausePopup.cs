using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The pause popup ("Panel_PuasePop"): play and its close button close it; the scene hears the
    /// same clicks and resumes.
    /// </summary>
    public class GamePausePopup : CocoGenericPopupBase
    {
        protected override void OnButtonClickWithButtonId(CocoUIButtonID buttonID)
        {
            if (buttonID == CocoUIButtonID.Pause_Play || buttonID == CocoUIButtonID.Pause_Popup_Close)
                CloseBtnClick();
            else
                base.OnButtonClickWithButtonId(buttonID);
        }
    }
}
