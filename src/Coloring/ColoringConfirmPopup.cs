using Game;
using ZenmeNia;

/// <summary>
/// The clean and save popups of the Coloring scene: a button closes the popup; the clean button
/// (Paintint_Clean_Select) first cleans the picture shown. The scene saves on Paintint_Save_Select.
/// </summary>
public class ColoringConfirmPopup : CocoGenericPopupBase
{
    protected override void OnButtonClickWithButtonName(string buttonName)
    {
        if (buttonName == "Paintint_Clean_Select")
            FindObjectOfType<GameColoringSceneManager>().CleanCurrentCharacterScreen();
        CloseBtnClick();
    }
}
