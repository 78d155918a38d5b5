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
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool receiveShadows { get; set; } = true;
        public int lightmapIndex { get; set; } = -1;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Bounds bounds { get { var s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        public void GetPropertyBlock(MaterialPropertyBlock properties) { }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        float[] blendShapes = new float[0];
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public Bounds localBounds { get; set; }
        public void BakeMesh(Mesh mesh) { }
        public float GetBlendShapeWeight(int index) => index < blendShapes.Length ? blendShapes[index] : 0;
        public void SetBlendShapeWeight(int index, float value)
        {
            if (index >= blendShapes.Length) { var b = new float[index + 1]; blendShapes.CopyTo(b, 0); blendShapes = b; }
            blendShapes[index] = value;
        }
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }
    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class SpriteRenderer : Renderer
    {
        protected override string DefaultMaterialName => "Sprites-Default";
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public class MeshFilter : Component
    {
        Owned<Mesh> own;
        public Mesh sharedMesh { get; set; }
        /// <summary>This filter's own copy of the shared mesh, made once, as the engine does.</summary>
        public Mesh mesh
        {
            get => sharedMesh == null ? null : own.Get(this, () => sharedMesh = Instantiate(sharedMesh));
            set { sharedMesh = value; own.Set(this, value); }
        }
    }

    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
        public float lengthScale { get; set; } = 2;
        public float maxParticleSize { get; set; } = 0.5f;
        public Material trailMaterial { get; set; }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }
        public float scaleFactor { get; set; } = 1;
        public float referencePixelsPerUnit { get; set; } = 100;
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas
        {
            get { Canvas root = this; for (var t = transform.parent; t != null; t = t.parent) { var c = t.gameObject.GetComponents<Canvas>().FirstOrDefault(); if (c != null) root = c; } return root; }
        }
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        float alpha = 1;
        Color color = Color.white;
        public bool cull { get; set; }
        public int materialCount { get; set; }
        public void SetAlpha(float value) => alpha = value;
        public float GetAlpha() => alpha;
        public void SetColor(Color value) => color = value;
        public Color GetColor() => color;
        public void Clear() { }
        public void SetMaterial(Material material, Texture texture) { }
        public void SetTexture(Texture texture) { }
    }
}
