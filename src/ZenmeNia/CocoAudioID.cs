namespace ZenmeNia
{
    /// <summary>The sounds the game names by id; GameAudioData maps each to its clip names.</summary>
    public enum CocoAudioID
    {
        None,
        Button_Normal,
        Button_Click_01,
        Button_Click_02,
        Button_Click_03,
        Button_Click_06,
        ShowPopup,
        CoverPage,
        Map,
        NormalScene,
    }
}
