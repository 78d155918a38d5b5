namespace ZenmeNia
{
    /// <summary>How the mini store was opened.</summary>
    public enum CocoMiniStoreOpenType
    {
        ItemClickMiniStore
    }

    /// <summary>What the next mini store popup offers and why it was opened.</summary>
    public static class MiniStoreManager
    {
        public static CocoMiniStoreOpenType MiniStoreOpenType { get; set; }

        public static CocoStoreID MiniStoreID { get; set; }
    }
}
