using System;

namespace ZenmeNia
{
    /// <summary>How a dress item is unlocked: free, or locked until bought (IAP) or a rewarded video is watched (RV).</summary>
    public enum DressLockType
    {
        FreeForAll,
        IAP,
        RV,
    }

    /// <summary>The body layers a dress item covers; a scene hides items by layer (e.g. a swapped head).</summary>
    [Flags]
    public enum CocoDressCoverLayer
    {
        None = 0,
        Body = 1,
        Head_Skin = 2,
        Head_Hair = 4,
        Head_Top = 8,
        Face = 16,
        Feet = 32,
        Back = 64,
    }
}
