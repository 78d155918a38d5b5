using UnityEngine;

namespace ZenmeNia
{
    /// <summary>Screen shots: what a camera shows, read into a texture.</summary>
    public static class CCShot
    {
        /// <summary>Renders the camera into a texture of the given width and the screen's aspect.</summary>
        public static Texture2D GetScreenShotWithWidth(int width, Camera camera, TextureFormat format)
        {
            int height = Mathf.RoundToInt(width * (float)Screen.height / Screen.width);
            RenderTexture rt = new RenderTexture(width, height, 24);
            camera.targetTexture = rt;
            camera.Render();
            RenderTexture.active = rt;
            Texture2D shot = new Texture2D(width, height, format, false);
            shot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            shot.Apply();
            camera.targetTexture = null;
            RenderTexture.active = null;
            rt.Release();
            Object.Destroy(rt);
            return shot;
        }
    }
}
