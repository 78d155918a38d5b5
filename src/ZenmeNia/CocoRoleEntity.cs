using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// One role (bear) in a scene. Its object is named after the role (or the name it was made
    /// with) and holds the model "player_0" (with the Animator, the body bones and the dress
    /// models) and the ground shadow "shadow". CocoRoleControl makes it.
    /// </summary>
    public class CocoRoleEntity : MonoBehaviour
    {
        public const string ModelName = "player_0";
        public const string ModelPathPrefix = "Roles/";

        public string RoleId { get; private set; }

        public GameObject Model { get; private set; }

        public CocoRoleAnimation Animation { get; private set; }

        public CocoRoleBody Body { get; private set; }

        public CocoRoleDress Dress { get; private set; }

        public CocoRoleShadow Shadow { get; private set; }

        /// <summary>Builds the model, shadow and parts, and puts on the role's basic dress.</summary>
        public void Init(string roleId, CocoRoleDressHolder dressHolder)
        {
            RoleId = roleId;

            Model = CocoLoad.InstantiateOrCreate(ModelPathPrefix + roleId, transform, CocoLoad.TransStayOption.Non);
            Model.name = ModelName;
            Animator animator = CocoLoad.GetOrAddComponent<Animator>(Model);

            var shadowGo = new GameObject("shadow");
            CocoLoad.SetParent(shadowGo, transform, CocoLoad.TransStayOption.Non);
            Shadow = shadowGo.AddComponent<CocoRoleShadow>();

            Animation = new CocoRoleAnimation(this, animator);
            Body = new CocoRoleBody(this, Model.transform);
            Dress = new CocoRoleDress(this, dressHolder, Model.transform);

            CocoRoleDressSceneHolder common = Dress.DressHolder.GetSceneHolder("common");
            if (common != null)
            {
                common.GetCategoryItemHolders(CocoRoleDress.BasicCategory).ForEach(item => Dress.AddDressItem(item.id));
            }
        }

        private void Update()
        {
            if (Animation != null)
            {
                Animation.Update();
            }
        }
    }
}
