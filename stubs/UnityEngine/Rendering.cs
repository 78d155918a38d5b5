// Stand-in for the engine's renderers and canvas components: they draw nothing and keep what is set on them.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Draws nothing. With no material given it has a blank one; .material makes this renderer's own copy once, as the engine does.</summary>
    public class Renderer : Behaviour
    {
        Owned<Material[]> shared;
        Owned<Material[]> instanced;

        protected virtual string DefaultMaterialName => "Default-Material";
        Material[] Shared => shared.Get(this, () => new[] { Blank() }, a => (Material[])a.Clone());
        Material Blank() { var m = new Material(Shader.Find("Standard")) { name = DefaultMaterialName }; return m; }
        Material[] Instanced => instanced.Get(this, () => new Material[0]);

        public Material sharedMaterial
        {
            get { var s = Shared; return s.Length > 0 ? s[0] : null; }
            set { var s = Shared; if (s.Length == 0) shared.Set(this, new[] { value }); else s[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])Shared.Clone(); set => shared.Set(this, (Material[])(value ?? new Material[0]).Clone()); }
        public Material material
        {
            get { var s = Shared; if (s.Length == 0) return null; s[0] = Own(s[0]); return s[0]; }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { var s = Shared; for (int i = 0; i < s.Length; i++) s[i] = Own(s[i]); return (Material[])s.Clone(); }
            set => sharedMaterials = value;
        }
        Material Own(Material m)
        {
            if (m == null || Instanced.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            instanced.Set(this, Instanced.Append(copy).ToArray());
            return copy;
        }

        public int sortingOrder { get; set; }
        /// <summary>
        /// The bounds here are a box centred on the transform's position, sized by the absolute
        /// lossy scale. Unity instead gives the world-space box around the rendered mesh or sprite.
        /// </summary>
        public Bounds bounds { get { var s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        protected override string DefaultMaterialName => "Sprites-Default";
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
