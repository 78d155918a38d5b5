/*
 * Gets a role's bones and skin renderers from the children of its model by name, and makes blank
 * children for any that are missing. A lookup therefore never returns null for a model that
 * exists. The Head bone is found through the Body bone.
 */
using UnityEngine;

namespace ZenmeNia
{
    public enum CocoRoleBoneID
    {
        Root,
        Body,
        Head,
    }

    public enum CocoRoleRendererID
    {
        Body,
        Head,
    }

    /// <summary>A role's body: bones and skin renderers of its model, found (or made) by name.</summary>
    public class CocoRoleBody
    {
        public const string BodyBoneName = "Bip001";
        public const string HeadBoneName = "Bip001 Head";

        public CocoRoleBody(CocoRoleEntity owner, Transform model)
        {
            Owner = owner;
            Model = model;
        }

        public CocoRoleEntity Owner { get; private set; }

        public Transform Model { get; private set; }

        /// <summary>
        /// Root and any other id return the model itself. Head looks under the Body bone, so asking
        /// for Head also makes "Bip001" when it is absent.
        /// </summary>
        public Transform GetBone(CocoRoleBoneID boneId)
        {
            switch (boneId)
            {
                case CocoRoleBoneID.Body:
                    return FindOrCreate(Model, BodyBoneName);
                case CocoRoleBoneID.Head:
                    return FindOrCreate(GetBone(CocoRoleBoneID.Body), HeadBoneName);
                default:
                    return Model;
            }
        }

        public SkinnedMeshRenderer GetRenderer(CocoRoleRendererID rendererId)
        {
            // Any id other than Head maps to the child "body".
            string name = rendererId == CocoRoleRendererID.Head ? "head" : "body";
            return CocoLoad.GetOrAddComponent<SkinnedMeshRenderer>(FindOrCreate(Model, name).gameObject);
        }

        internal static Transform FindOrCreate(Transform parent, string name)
        {
            Transform child = parent.Find(name);
            if (child == null)
            {
                child = new GameObject(name).transform;
                // With false, the new child keeps its zero local transform, so it sits at the
                // parent's origin.
                child.SetParent(parent, false);
            }
            return child;
        }
    }
}
