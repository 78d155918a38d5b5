/*
 * Declares the id enums: the scenes, the store products, the lock kinds of an item and whether a
 * modal popup is masked.
 */
namespace ZenmeNia
{
    /// <summary>The scenes; enum order matters to GameSceneIDExtensions.GetSceneID.</summary>
    public enum CocoSceneID
    {
        /// <summary>
        /// None is the value a CocoSceneID field holds before it is set.
        /// </summary>
        None,
        CoverPage,
        Map,
        Dressup,
        InstrumentShop,
        Bath,
        FixInstrument,
        Coloring,
        Learn,
        RecordingStudio,
        Show,
        Collection,
        Photo,
    }

    public enum CocoStoreID
    {
        None,
        FullVersion,
        AllItems,
        NoAds,
        Learn,
        FixIns,
        Bath,
        CoverShoot,
        UltimateDance,
    }

    public enum CocoLockType
    {
        Non,
        IAP,
        RV,
    }

    public enum IModalMaskType
    {
        Masked,
        NonMasked,
    }
}
