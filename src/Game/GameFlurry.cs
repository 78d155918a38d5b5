namespace Game
{
    /// <summary>How the current scene was entered, for the analytics.</summary>
    public enum SceneEntryFrom
    {
        None,
        From_Map_Click,
        From_Other
    }

    /// <summary>Which progress funnel the current scene counts in, for the analytics.</summary>
    public enum SceneProgressType
    {
        None,
        Progress_1,
        Progress_2
    }

    /// <summary>The analytics' view of the current scene: how it was entered and its funnel.</summary>
    public static class GameFlurry
    {
        public static SceneEntryFrom m_CurSceneEntryFrom;
        public static SceneProgressType m_CurProgressType;
    }
}
