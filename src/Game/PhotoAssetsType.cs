namespace Game
{
    /// <summary>Where a background image comes from: the game's own art or a picture from the album.</summary>
    public enum PhotoAssetsType
    {
        UI,
        Album,
    }

    /// <summary>The kind of background the panels show.</summary>
    public enum PhotoBgType
    {
        UI,
    }
}
