using Game;
using ZenmeNia;

/// <summary>
/// The picture select popup (SelectPaintPanelPopup): a picture's button (keyed by the picture's
/// name) shows that picture and closes the popup; Next and Previous step through the pictures.
/// </summary>
public class SelectPicPopupView : CocoGenericPopupBase
{
    /// <summary>Set when the scene opens the popup by itself on entry.</summary>
    public static bool isOpenAuto = false;

    protected override void OnButtonClickWithButtonName(string buttonName)
    {
        GameColoringSceneManager manager = FindObjectOfType<GameColoringSceneManager>();
        switch (buttonName)
        {
            case "Next":
                manager.NextCharacter();
                return;
            case "Previous":
                manager.PreviousCharacter();
                return;
        }
        int index = CharactersCanvas.instance.characters.FindIndex(c => c.name == buttonName);
        if (index < 0)
            return;
        manager.ChangeCharacter(index);
        CloseBtnClick();
    }
}
