using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// One role clip: the Animator state to play. The next clip's name and the wrap mode are what the
    /// engine's controller holds; the callers read only the state name.
    /// </summary>
    public class CCAnimationData
    {
        public CCAnimationData(string animName, string nextAnimName, WrapMode wrapMode)
        {
            AnimName = animName;
        }

        public string AnimName { get; private set; }
    }

    /// <summary>A scene's choice of the next clip a role plays.</summary>
    public interface ISceneAnimationData
    {
        CCAnimationData GetNextAnimData();

        void SetPoseEnable(bool enable);
    }
}
