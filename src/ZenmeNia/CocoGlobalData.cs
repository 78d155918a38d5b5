namespace ZenmeNia
{
    /// <summary>App-wide state of the framework: the current and the previous scene.</summary>
    public class CocoGlobalData
    {
        public CocoSceneID CurSceneID { get; set; }

        public CocoSceneID FrontSceneID { get; set; }

        /// <summary>Clears what a rewarded video unlocked for the time being.</summary>
        public virtual void ClearRvRelease()
        {
        }
    }
}
