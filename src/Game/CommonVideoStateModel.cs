using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The saved videos of every scene: a list of video JSON strings kept in one file under
    /// Application.persistentDataPath and written at each change, with each video's screenshot
    /// beside it as a PNG named after the video.
    /// </summary>
    public class CommonVideoStateModel
    {
        public static string FilePath => Path.Combine(Application.persistentDataPath, "videos.json");

        public List<string> recordVideoList { get; private set; }

        public CommonVideoStateModel()
        {
            recordVideoList = File.Exists(FilePath) ? JsonMapper.ToObject<List<string>>(File.ReadAllText(FilePath)) : new List<string>();
        }

        private void Save()
        {
            File.WriteAllText(FilePath, JsonMapper.ToJson(recordVideoList));
        }

        public void AddVideoByString(string videoJson)
        {
            recordVideoList.Add(videoJson);
            Save();
        }

        public void SetVideoByIndex(int index, string videoJson)
        {
            recordVideoList[index] = videoJson;
            Save();
        }

        public void SaveTextureToPersistence(Texture2D texture, string fileName)
        {
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName + ".png"), texture.EncodeToPNG());
        }

        /// <summary>The screenshot saved under this name, or null when there is none.</summary>
        public Texture2D GetScreenShot(string fileName)
        {
            string path = Path.Combine(Application.persistentDataPath, fileName + ".png");
            if (!File.Exists(path))
            {
                return null;
            }
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(path));
            return texture;
        }

        /// <summary>The cameras render in order into one screen-sized texture, which is read back.</summary>
        public Texture2D GetVideoScreenShot(params Camera[] cameras)
        {
            int width = Screen.width;
            int height = Screen.height;
            RenderTexture target = new RenderTexture(width, height, 24);
            RenderTexture.active = target;
            foreach (Camera camera in cameras)
            {
                camera.targetTexture = target;
                camera.Render();
                camera.targetTexture = null;
            }

            Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
            screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            screenShot.Apply();
            RenderTexture.active = null;
            target.Release();
            return screenShot;
        }
    }
}
