using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// App-wide maker and keeper of the roles, a component on the main controller's lasting
    /// object. Each scene gets its own role objects (they are root-level or under a scene object,
    /// so they die with the scene); what lives on is each role's dress, kept by role id and put on
    /// again when the role is made in the next scene.
    /// Main roles (one per config role, made inactive for the scene to show) come from GetRoles / GetOrCreateMainRole;
    /// temporary roles (video playback, collection figures) from CreateTempRole, and are not kept.
    /// </summary>
    public class CocoRoleControl : MonoBehaviour
    {
        public const string DefaultRoleParentName = "Roles";

        private readonly List<CocoRoleEntity> m_MainRoles = new List<CocoRoleEntity>();
        private readonly Dictionary<string, List<string>> m_DressRecords = new Dictionary<string, List<string>>();
        private Transform m_RoleParent;
        private List<string> m_RoleIds;

        private CocoAssetControl AssetControl
        {
            get { return CocoPlay.CocoRoot.GetInstance<CocoAssetControl>(); }
        }

        /// <summary>The role ids GetRoles makes, in order; by default the roles of the dress config.</summary>
        public List<string> RoleIds
        {
            get
            {
                if (m_RoleIds == null)
                {
                    m_RoleIds = new List<string>(AssetControl.ConfigHolder.RoleDressHolderDic.Keys);
                }
                return m_RoleIds;
            }
        }

        /// <summary>The role the current scene works on.</summary>
        public CocoRoleEntity CurRole { get; set; }

        /// <summary>Where main roles go when no parent is given: a root object of the current scene, made when needed.</summary>
        public Transform RoleParent
        {
            get
            {
                if (m_RoleParent == null)
                {
                    m_RoleParent = new GameObject(DefaultRoleParentName).transform;
                }
                return m_RoleParent;
            }
        }

        /// <summary>
        /// The scene's main roles, one per RoleIds entry in that order: the live ones, plus new
        /// inactive ones under RoleParent for the ids that have none.
        /// </summary>
        public CocoRoleEntity[] GetRoles()
        {
            var roles = new List<CocoRoleEntity>();
            foreach (string roleId in RoleIds)
            {
                CocoRoleEntity role = GetRole(roleId);
                if (role == null)
                {
                    role = GetOrCreateMainRole(roleId, roleId);
                    role.gameObject.SetActive(false);
                }
                roles.Add(role);
            }
            return roles.ToArray();
        }

        /// <summary>The live main role with this id, or null.</summary>
        public CocoRoleEntity GetRole(string roleId)
        {
            m_MainRoles.RemoveAll(role => role == null);
            return m_MainRoles.Find(role => role.RoleId == roleId);
        }

        /// <summary>The live main role with this id, or a new (active) one named roleName under RoleParent wearing its kept dress.</summary>
        public CocoRoleEntity GetOrCreateMainRole(string roleId, string roleName)
        {
            CocoRoleEntity role = GetRole(roleId);
            if (role != null)
            {
                return role;
            }
            role = CreateEntity(roleId, roleName, RoleParent);
            role.Dress.AddDressItems(GetDressRecord(roleId).ToArray());
            role.Dress.Changed += dress => m_DressRecords[roleId] = dress.GetAllDressIds();
            m_MainRoles.Add(role);
            return role;
        }

        /// <summary>
        /// An active role object that is not kept (the caller destroys it or the scene does), under
        /// the parent (none: a root object). withSavedDress puts on the dress kept for the role id.
        /// </summary>
        public CocoRoleEntity CreateTempRole(string roleId, string roleName, Transform parent = null, bool withSavedDress = true)
        {
            CocoRoleEntity role = CreateEntity(roleId, roleName, parent);
            if (withSavedDress)
            {
                role.Dress.AddDressItems(GetDressRecord(roleId).ToArray());
            }
            return role;
        }

        /// <summary>The dress ids kept for a role (what its main role last wore).</summary>
        private List<string> GetDressRecord(string roleId)
        {
            List<string> ids;
            return m_DressRecords.TryGetValue(roleId, out ids) ? new List<string>(ids) : new List<string>();
        }

        private CocoRoleEntity CreateEntity(string roleId, string roleName, Transform parent)
        {
            var go = new GameObject(string.IsNullOrEmpty(roleName) ? roleId : roleName);
            if (parent != null)
            {
                CocoLoad.SetParent(go, parent, CocoLoad.TransStayOption.Non);
            }
            CocoRoleEntity role = go.AddComponent<CocoRoleEntity>();
            role.Init(roleId, AssetControl.ConfigHolder.GetRoleDressHolder(roleId));
            return role;
        }
    }
}
