// Stand-in for the Etcetera device plug-in (EtceteraAndroid, EtceteraAndroidManager): this machine has
// no photo album, so a prompt for a picture is cancelled at once; a texture is read from a file.
using System;
using System.IO;
using UnityEngine;

public static class EtceteraAndroidManager
{
    public static event Action<string> albumChooserSucceededEvent;
    public static event Action albumChooserCancelledEvent;

    internal static void AlbumChooserCancelled()
    {
        albumChooserCancelledEvent?.Invoke();
    }
}

public static class EtceteraAndroid
{
    /// <summary>Opens the album chooser; with no album to pick from, the choice is cancelled.</summary>
    public static void promptForPictureFromAlbum(string name)
    {
        EtceteraAndroidManager.AlbumChooserCancelled();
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
