using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// One role clip: the Animator state to play and how it wraps. A clip that plays once ends when
    /// its state has run; a looping clip goes on until something else is played.
    /// </summary>
    public class CCAnimationData
    {
        public CCAnimationData(string animName, string nextAnimName, WrapMode wrapMode)
        {
            AnimName = animName;
            WrapMode = wrapMode;
        }

        public string AnimName { get; private set; }

        public WrapMode WrapMode { get; private set; }
    }

    /// <summary>A scene's choice of the next clip a role plays when its clip ends.</summary>
    public interface ISceneAnimationData
    {
        CCAnimationData GetNextAnimData();

        void SetPoseEnable(bool enable);
    }
}
