namespace Game
{
    /// <summary>Ids of the framework buttons that are routed by id instead of by ButtonKey.</summary>
    public enum CocoUIButtonID
    {
        None,
        Common_Ok,
        Common_Back,
        Popup_Close,
        Pause_Play,
        Pause_Popup_Close,
        Coloring_Back,
        Coloring_Clean,
        Coloring_Save,
        Coloring_Select,
        Photo_ScreenShot,
    }
}
