using System;
using System.IO;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Keeps the picture at ImagePath in the photo album (the Album folder of the app's data) and
    /// answers Done(true) once the copy is written, else Done(false).
    /// </summary>
    public class SaveImageCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public string ImagePath { get; set; }

        [Inject]
        public Action<bool> Done { get; set; }

        public override void Execute()
        {
            bool saved = false;
            try
            {
                string album = Path.Combine(Application.persistentDataPath, "Album");
                Directory.CreateDirectory(album);
                File.Copy(ImagePath, Path.Combine(album, Path.GetFileName(ImagePath)), true);
                saved = true;
                Debug.Log("Picture saved to the album: " + Path.GetFileName(ImagePath));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Debug.LogError("Picture not saved: " + e.Message);
            }
            Done(saved);
        }
    }
}
