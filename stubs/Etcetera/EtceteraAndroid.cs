// Stand-in for the Etcetera device plug-in (EtceteraAndroid, EtceteraAndroidManager): the photo album is
// the Album folder of the app's data; a prompt for a picture picks the newest one there, or is cancelled
// when the album is empty; a texture is read from a file; a toast prints one line.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class EtceteraAndroidManager
{
    public static event Action<string> albumChooserSucceededEvent;
    public static event Action albumChooserCancelledEvent;

    internal static void AlbumChooserSucceeded(string imagePath)
    {
        albumChooserSucceededEvent?.Invoke(imagePath);
    }

    internal static void AlbumChooserCancelled()
    {
        albumChooserCancelledEvent?.Invoke();
    }
}

public static class EtceteraAndroid
{
    /// <summary>Opens the album chooser: the newest picture in the album is picked; an empty album cancels.</summary>
    public static void promptForPictureFromAlbum(string name)
    {
        string album = Path.Combine(Application.persistentDataPath, "Album");
        string newest = Directory.Exists(album)
            ? new DirectoryInfo(album).GetFiles("*.png").OrderBy(f => f.LastWriteTimeUtc).Select(f => f.FullName).LastOrDefault()
            : null;
        if (newest == null)
            EtceteraAndroidManager.AlbumChooserCancelled();
        else
            EtceteraAndroidManager.AlbumChooserSucceeded(newest);
    }

    /// <summary>Copies the image into the album as title.png; false if it cannot be written there.</summary>
    public static bool saveImageToGallery(string pathToPhoto, string title)
    {
        try
        {
            string album = Path.Combine(Application.persistentDataPath, "Album");
            Directory.CreateDirectory(album);
            File.Copy(pathToPhoto, Path.Combine(album, title + ".png"), true);
            return true;
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            Debug.LogError("saveImageToGallery: " + e.Message);
            return false;
        }
    }

    public static void showToast(string text, bool useShortDuration)
    {
        Engine.Print("[toast] " + text);
    }

    /// <summary>A texture of the image file at the path (null if there is none).</summary>
    public static Texture2D textureFromFileAtPath(string filePath)
    {
        if (!File.Exists(filePath))
            return null;
        var texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(filePath));
        return texture;
    }
}
