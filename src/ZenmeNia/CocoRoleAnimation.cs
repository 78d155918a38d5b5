using System.Collections;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>A role's animation: the Animator on its model.</summary>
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

        public void SetAnimationData(ISceneAnimationData data)
        {
            SceneAnimData = data;
        }

        /// <summary>Plays the clip's state on layer 0 from its start.</summary>
        public void Play(CCAnimationData data)
        {
            Play(data.AnimName);
        }

        /// <summary>Plays the clip's state and runs until it has played one pass or another state took over.</summary>
        public IEnumerator StartPlay(CCAnimationData data)
        {
            Play(data);
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            while (info.IsName(data.AnimName) && info.normalizedTime < 1f)
            {
                yield return null;
                info = animator.GetCurrentAnimatorStateInfo(0);
            }
        }

        /// <summary>Plays the state on layer 0 from its start.</summary>
        public void Play(string stateName)
        {
            animator.Play(stateName, 0, 0f);
        }
    }
}
