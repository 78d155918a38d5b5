namespace Game
{
    /// <summary>The repair shop's items, in the order of the manager's finishObj and toolButtonSprite.</summary>
    public enum RepairShopItemId
    {
        Piano,
        Guitar,
        Drum
    }
}
