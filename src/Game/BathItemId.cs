namespace Game
{
    /// <summary>The bath tools, and Body for the bear that the tools are used on.</summary>
    public enum BathItemId
    {
        None,
        Body,
        Brush,
        Soap,
        Shower,
        Dry,
    }
}
