using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A role's ground shadow (a child of the role). While following, it sits under the follow
    /// target (the role's model unless set) at a fixed height above the role's origin.
    /// </summary>
    public class CocoRoleShadow : MonoBehaviour
    {
        private Transform m_FollowTarget;

        public bool IsFollowing { get; private set; }

        /// <summary>Height above the role's origin that the shadow keeps while following.</summary>
        public float FreezeY { get; private set; }

        /// <summary>0 (clear) to 1 (full).</summary>
        public float ShadowStrength { get; set; } = 1f;

        public Transform FollowTarget
        {
            get { return m_FollowTarget; }
            set
            {
                m_FollowTarget = value;
                UpdateFollow();
            }
        }

        /// <summary>The shadow's scale; zero hides it.</summary>
        public Vector3 ShadowSize
        {
            get { return transform.localScale; }
            set { transform.localScale = value; }
        }

        public void EnableFollowFreezeY(float y)
        {
            FreezeY = y;
            IsFollowing = true;
            UpdateFollow();
        }

        private void LateUpdate()
        {
            UpdateFollow();
        }

        private void UpdateFollow()
        {
            if (!IsFollowing)
            {
                return;
            }
            Transform owner = transform.parent;
            Transform target = m_FollowTarget != null ? m_FollowTarget : owner;
            if (target == null)
            {
                return;
            }
            Vector3 targetPos = target.position;
            float baseY = owner != null ? owner.position.y : 0f;
            transform.position = new Vector3(targetPos.x, baseY + FreezeY, targetPos.z);
        }
    }
}
