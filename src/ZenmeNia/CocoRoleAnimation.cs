using System;
using System.Collections;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A role's animation: the Animator on its model. Clips given as CCAnimationData are told to
    /// m_OnPlayAnimation when they start; while auto switching is on, a clip that plays once and has
    /// run is followed by the one the scene's animation data picks.
    /// </summary>
    public class CocoRoleAnimation
    {
        public CocoRoleAnimation(CocoRoleEntity owner, Animator animator)
        {
            Owner = owner;
            this.animator = animator;
        }

        public CocoRoleEntity Owner { get; private set; }

        public Animator animator { get; private set; }

        /// <summary>Whether the role may switch to its next idle animation by itself.</summary>
        public bool AutoSwitchEnabled { get; private set; } = true;

        public void SetAnimatorController(string path)
        {
            SetAnimatorController(Resources.Load<RuntimeAnimatorController>(path));
        }

        public void SetAnimatorController(RuntimeAnimatorController controller)
        {
            animator.runtimeAnimatorController = controller;
        }

        public void SetAutoSwithEnable(bool enable)
        {
            AutoSwitchEnabled = enable;
        }

        /// <summary>The scene's choice of the role's next clip.</summary>
        public ISceneAnimationData SceneAnimData { get; private set; }

        /// <summary>Called with each clip as it starts.</summary>
        public Action<CCAnimationData> m_OnPlayAnimation;

        private CCAnimationData m_CurData;

        public void SetAnimationData(ISceneAnimationData data)
        {
            SceneAnimData = data;
        }

        /// <summary>Plays the clip's state on layer 0 from its start.</summary>
        public void Play(CCAnimationData data)
        {
            m_CurData = data;
            Play(data.AnimName);
            if (m_OnPlayAnimation != null)
            {
                m_OnPlayAnimation(data);
            }
        }

        /// <summary>Plays the clip and runs until it has played one pass or another state took over.</summary>
        public IEnumerator StartPlay(CCAnimationData data)
        {
            Play(data);
            while (IsRunning(data))
            {
                yield return null;
            }
        }

        private bool IsRunning(CCAnimationData data)
        {
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            return info.IsName(data.AnimName) && info.normalizedTime < 1f;
        }

        /// <summary>Each frame: a clip of ours that played once and has run is followed by the next one.</summary>
        public void Update()
        {
            if (!AutoSwitchEnabled || SceneAnimData == null || m_CurData == null || m_CurData.WrapMode == WrapMode.Loop)
            {
                return;
            }
            if (!animator.GetCurrentAnimatorStateInfo(0).IsName(m_CurData.AnimName))
            {
                // Something else played a state: that is not a clip of ours to follow.
                m_CurData = null;
                return;
            }
            if (!IsRunning(m_CurData))
            {
                Play(SceneAnimData.GetNextAnimData());
            }
        }

        /// <summary>Plays the state on layer 0 from its start.</summary>
        public void Play(string stateName)
        {
            animator.Play(stateName, 0, 0f);
        }
    }
}
