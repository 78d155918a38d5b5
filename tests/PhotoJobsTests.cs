/*
 * Enters the Photo scene from a fresh GameSession and checks the background carousel, the bear
 * toggles, the album pick and the screenshot button. The carousel is three panels, BgImage0 to
 * BgImage2, placed 1024 apart around x = 0. Each panel holds one entry of listPhotoImageData, and
 * PhotoStudioCenterImageIndex names the entry at the centre. Centre finds whichever panel
 * currently stands at x = 0. A swipe is a drag followed by a 1 s wait for the snap to finish.
 * Album picks read image files from the Album folder under persistentDataPath.
 */
using System.Linq;
using CocoPlay;
using Game;
using UnityEngine;
using Xunit;
using ZenmeNia;

/// <summary>The Photo booth's jobs, from the start as the console host runs them.</summary>
public class PhotoJobsTests
{
    /// <summary>
    /// Opens the Photo scene and waits 1 s so its entry work has finished. The caller owns the
    /// returned session and disposes of it.
    /// </summary>
    private static GameSession InPhoto()
    {
        var game = new GameSession();
        game.Run("scene Photo", "wait 1");
        return game;
    }

    private static GamePhotoBgImageView Panel(GameSession game, int i) => game.Find("BgImage" + i).GetComponent<GamePhotoBgImageView>();

    /// <summary>
    /// Single throws unless exactly one panel sits at exactly x = 0, so a snap that is still moving
    /// fails the test.
    /// </summary>
    private static GamePhotoBgImageView Centre(GameSession game) =>
        Enumerable.Range(0, 3).Select(i => Panel(game, i)).Single(p => p.transform.localPosition.x == 0);

    /// <summary>
    /// Reads the shared studio data at the moment it is used, so each check sees the index after
    /// the last swipe.
    /// </summary>
    private static int CentreIndex => GamePhotoStudioData.Instance.PhotoStudioCenterImageIndex;

    [Fact]
    public void EntryShowsTheBackgroundsFromTheCentreAndTheFirstBear()
    {
        using var game = InPhoto();
        Assert.True(game.Printed("[scene] Photo entered"));
        var list = GamePhotoStudioData.Instance.listPhotoImageData;
        Assert.Equal(5, list.Count);
        Assert.All(list, d => Assert.Equal(PhotoAssetsType.UI, d.type));
        Assert.Equal(1, CentreIndex);
        for (int i = 0; i < 3; i++)
        {
            // Panel i stands at 1024·(i−1): panel 0 at −1024, panel 1 at 0 and panel 2 at 1024. It
            // holds list[i] with texture photo_bg_0(i+1), so entry 1 is at the centre, matching
            // CentreIndex 1.
            Assert.Equal(1024f * (i - 1), Panel(game, i).transform.localPosition.x);
            Assert.Same(list[i], Panel(game, i).cocoAssetData);
            Assert.Equal("photo_bg_0" + (i + 1), Panel(game, i).GetComponent<UnityEngine.UI.RawImage>().texture.name);
        }
        var roles = CocoRoot.GetInstance<CocoRoleControl>().GetRoles();
        // Of the five bears, only the first is active on entry, and its button's select marker is
        // on.
        Assert.Equal(new[] { true, false, false, false, false }, roles.Select(r => r.gameObject.activeSelf));
        Assert.True(game.Find("BtnBear0").transform.Find("ImageSelect").gameObject.activeSelf);
    }

    [Fact]
    public void SwipeSnapsToTheNextBackgroundAndAShortDragSnapsBack()
    {
        using var game = InPhoto();
        // A 400 px drag to the left moves the centre from entry 1 to entry 2, and the panel that
        // wrapped round to the far side now shows entry 3. A 100 px drag is too short: the panels
        // snap back to −1024, 0 and 1024, and the index stays at 2.
        game.Run("drag -400 0", "wait 1");
        Assert.Equal(2, CentreIndex);
        Assert.Same(GamePhotoStudioData.Instance.listPhotoImageData[2], Centre(game).cocoAssetData);
        Assert.Contains(Enumerable.Range(0, 3), i => Panel(game, i).selfBgIndex == 3);
        game.Run("drag 100 0", "wait 1");
        Assert.Equal(2, CentreIndex);
        Assert.Equal(new[] { -1024f, 0f, 1024f }, Enumerable.Range(0, 3).Select(i => Panel(game, i).transform.localPosition.x).OrderBy(x => x));
    }

    [Fact]
    public void SwipingWrapsAroundAtBothEnds()
    {
        using var game = InPhoto();
        var list = GamePhotoStudioData.Instance.listPhotoImageData;
        // From centre 1, a right swipe gives centre 0 with entry 4 on the left. A second right
        // swipe gives 4, and a left swipe brings back 0 with entry 1 on the right. The index
        // therefore wraps round the five entries at both ends.
        game.Run("drag 400 0", "wait 1");
        Assert.Equal(0, CentreIndex);
        Assert.Same(list[4], Enumerable.Range(0, 3).Select(i => Panel(game, i)).Single(p => p.transform.localPosition.x < 0).cocoAssetData);
        game.Run("drag 400 0", "wait 1");
        Assert.Equal(4, CentreIndex);
        Assert.Same(list[4], Centre(game).cocoAssetData);
        game.Run("drag -400 0", "wait 1");
        Assert.Equal(0, CentreIndex);
        Assert.Same(list[0], Centre(game).cocoAssetData);
        Assert.Same(list[1], Enumerable.Range(0, 3).Select(i => Panel(game, i)).Single(p => p.transform.localPosition.x > 0).cocoAssetData);
    }

    [Fact]
    public void ABearToggleShowsAndHidesItsBearAndWaitsBetweenClicks()
    {
        using var game = InPhoto();
        var bear = CocoRoot.GetInstance<CocoRoleControl>().GetRoles()[2];
        var select = game.Find("BtnBear2").transform.Find("ImageSelect").gameObject;
        // The first tap shows bear 2, turns on its marker and sets the selected background. A
        // second tap straight away is ignored and plays no sound, so only two clicks are counted.
        // After 1.6 s a tap hides the bear again.
        game.Run("tap BtnBear2");
        Assert.True(bear.gameObject.activeSelf);
        Assert.True(select.activeSelf);
        Assert.Equal("SpriteSelectBg", game.Find("BtnBear2").transform.Find("ImageBg").GetComponent<UnityEngine.UI.Image>().sprite.name);
        game.Run("tap BtnBear2");
        Assert.True(bear.gameObject.activeSelf);
        game.Run("wait 1.6", "tap BtnBear2");
        Assert.False(bear.gameObject.activeSelf);
        Assert.False(select.activeSelf);
        Assert.Equal(2, game.Output.Count(l => l == "[sound] button_click_01"));
    }

    [Fact]
    public void TheAlbumPickShowsTheNewestAlbumPictureAtTheCentreAndAnEmptyAlbumAddsNothing()
    {
        using var game = InPhoto();
        // With no album file present, the pick adds nothing: the list keeps five entries and the
        // album index stays 0.
        game.Run("click Photo_Album", "wait 1.5");
        Assert.Equal(5, GamePhotoStudioData.Instance.listPhotoImageData.Count);
        Assert.Equal(0, game.GlobalData.curAlbumImageIndex);

        string album = System.IO.Path.Combine(Application.persistentDataPath, "Album");
        System.IO.Directory.CreateDirectory(album);
        string older = System.IO.Path.Combine(album, "older.png");
        System.IO.File.WriteAllBytes(older, new Texture2D(4, 4).EncodeToPNG());
        System.IO.File.SetLastWriteTimeUtc(older, System.DateTime.UtcNow.AddDays(-1));
        // Next come a day-old 4×4 file and then the screenshot flow. The picked picture is saved
        // as albumtexture_0.png and inserted at index 1, the current centre. Its width matches the
        // cached shot rather than the older file.
        game.Run("click Photo_ScreenShot", "wait 2", "tap mCloseBtnImage", "wait 1", "click Photo_Album", "wait 0.1");
        var list = GamePhotoStudioData.Instance.listPhotoImageData;
        Assert.Equal(6, list.Count);
        Assert.Equal(PhotoAssetsType.Album, list[1].type);
        Assert.Equal(Application.persistentDataPath + "/albumtexture_0.png", list[1].imgPath);
        Assert.Same(list[1], Centre(game).cocoAssetData);
        var shot = new Texture2D(2, 2);
        // Single requires exactly one shot_*.png file in the temporary cache folder.
        shot.LoadImage(System.IO.File.ReadAllBytes(System.IO.Directory.GetFiles(Application.temporaryCachePath, "shot_*.png").Single()));
        Assert.Equal(shot.width, Centre(game).GetComponent<UnityEngine.UI.RawImage>().texture.width);
        Assert.DoesNotContain(game.Output, l => l.StartsWith("[warning] www error"));
    }

    [Fact]
    public void ANewAlbumPictureOnAPanelTakesItsOwnCropAndFreesTheOldOne()
    {
        using var game = InPhoto();
        string album = System.IO.Path.Combine(Application.persistentDataPath, "Album");
        System.IO.Directory.CreateDirectory(album);
        // A 32×2 picture is picked first. A newer 2×8 picture then lands on the same centre panel,
        // replaces the texture, shows the full width (uvRect x 0, width 1) and destroys the wide
        // texture. Unity's overloaded == reports the destroyed texture as null.
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(album, "wide.png"), new Texture2D(32, 2).EncodeToPNG());
        System.IO.File.SetLastWriteTimeUtc(System.IO.Path.Combine(album, "wide.png"), System.DateTime.UtcNow.AddDays(-1));
        game.Run("click Photo_Album", "wait 0.1");
        var image = Centre(game).GetComponent<UnityEngine.UI.RawImage>();
        var wide = image.texture;
        Assert.Equal(32, wide.width);
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(album, "tall.png"), new Texture2D(2, 8).EncodeToPNG());
        game.Run("click Photo_Album", "wait 0.1");
        Assert.Equal(8, image.texture.height);
        Assert.Equal(0f, image.uvRect.x);
        Assert.Equal(1f, image.uvRect.width);
        Assert.True(wide == null);
    }

    [Fact]
    public void TheScreenshotButtonOpensThePhotoPopup()
    {
        using var game = InPhoto();
        // The screenshot button plays its photo click and opens the photo prefab popup.
        game.Run("click Photo_ScreenShot");
        Assert.True(game.Printed("[sound] button_click_04_photo"));
        Assert.True(game.Printed("[popup] UIPrefabs/PhotoStudio_Photo_Prefab shown"));
    }
}
