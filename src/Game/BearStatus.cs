namespace Game
{
    /// <summary>Where the collection's shown bear is: hidden, moving, or shown.</summary>
    public enum BearStatus
    {
        Hide,
        Moving,
        Show
    }
}
