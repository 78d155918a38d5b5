/*
 * Drives the Coloring scene through a GameSession host and checks the picture picker, the line,
 * stamp and painting-can tools, colours and thickness, the fill tool's pan and zoom, cleaning,
 * saving, undo and each picture's own background. Tests open a picture with AtPicture, then send
 * taps, presses and drags. They read the static drawing contents of the current picture, the
 * colour table and the top popup. Saving is checked by comparing the cached shot with its copy in
 * the Album folder. One test switches the platform to iPhone and restores Android in a finally
 * block.
 */
using System.IO;
using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The Coloring scene's jobs, from the start as the console host runs them.</summary>
public class ColoringJobsTests
{
    // Screen points (1024x768, 76.8 px per world unit): the Hat part, the Body part, the background.
    private const string Hat = "435 384", Body = "589 384", Background = "512 600";

    /// <summary>
    /// Opens the scene, waits half a second for the picker popup, and clicks the named picture in
    /// it.
    /// </summary>
    private static GameSession AtPicture(string picture)
    {
        var game = new GameSession();
        game.Run("scene Coloring", "wait 0.5", "click " + picture);
        return game;
    }

    private static GameColoringSceneManager Manager(GameSession game) => game.Find<GameColoringSceneManager>();
    /// <summary>
    /// Ignores its game argument and indexes the static contents list by the current picture index.
    /// </summary>
    private static DrawingContents Drawing(GameSession game) => Area.charactersDrawingContents[Character.currentCharacterIndex];
    /// <summary>
    /// First throws for a colour name not in the table.
    /// </summary>
    private static Color Colour(string name) => ColorDatas.Datas.First(d => d.name == name).color;
    /// <summary>
    /// A press sends down and up at one point with no move and no wait.
    /// </summary>
    private static void Press(GameSession game, string point) => game.Run("down " + point, "up " + point);

    [Fact]
    public void EntryBuildsAContentsAndHistoryPerPictureAndShowsThePicker()
    {
        using var game = new GameSession();
        game.Run("scene Coloring", "wait 0.5");
        Assert.True(game.Printed("[popup] SelectPaintPanelPopup shown"));
        // There is one drawing contents per picture, three in all, each with a History component.
        // Picture 0 starts with two part colours, the Hat and Body parts pressed later.
        Assert.Equal(3, Area.charactersDrawingContents.Count);
        Assert.All(Area.charactersDrawingContents, c => Assert.NotNull(c.GetComponent<History>()));
        Assert.Equal(2, Area.charactersDrawingContents[0].characterPartsColors.Count);
        // Only active tool contents count, and both the names and their order must match the
        // colour table.
        var shown = Manager(game).toolContentsParent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name);
        Assert.Equal(ColorDatas.Datas.Select(d => d.name), shown);
        Assert.Same(Manager(game).currentTool.contents[Tool.selectedContentIndex].GetComponent<ToolContent>(), Manager(game).currentToolContent);
    }

    [Fact]
    public void ThePickerShowsTheChosenPictureAndStepsThroughThem()
    {
        using var game = AtPicture("Picture2");
        // Picture2 is index 1, and only that picture is shown.
        Assert.Equal(1, Character.currentCharacterIndex);
        Assert.Equal(new[] { false, true, false }, CharactersCanvas.instance.characters.Select(c => c.gameObject.activeSelf));
        Assert.True(game.Printed("[popup] SelectPaintPanelPopup closed"));
        game.Run("click Coloring_Select", "click Next");
        Assert.Equal(2, Character.currentCharacterIndex);
        // Starting at 2 this ends at 1, which fits Next wrapping from the last picture to the
        // first: 2 → 0 → 2 → 1.
        game.Run("click Next", "click Previous", "click Previous");
        Assert.Equal(1, Character.currentCharacterIndex);
        // An unknown picture name leaves the picker open and the index unchanged.
        game.Run("click NoSuchPicture");
        Assert.NotNull(ZenmeNia.CocoMainController.TopPopup);
        Assert.Equal(1, Character.currentCharacterIndex);
    }

    [Fact]
    public void EachToolDrawsAndRecordsAndUndoTakesBackTheLast()
    {
        using var game = AtPicture("Picture1");
        // A down, two moves and an up draw one line of three points.
        game.Run("down 400 300", "move 420 310", "move 440 320", "up 440 320");
        // The press without movement draws no second line, as the Single below requires.
        Press(game, "300 300");
        var line = Drawing(game).GetComponentsInChildren<Line>().Single();
        Assert.Equal(3, line.GetPointsCount());
        Assert.Equal(1, line.sortingOrder);
        game.Run("tap StampTool", "tap Heart");
        Press(game, "300 300");
        Assert.Single(Drawing(game).transform.Cast<Transform>(), t => t.name == "Stamp");
        game.Run("tap PaintingCanTool", "tap Green");
        Press(game, Hat);
        Assert.Equal(Colour("Green"), game.Find("Hat").GetComponent<SpriteRenderer>().color);
        Assert.True(game.Find("Undo").GetComponent<Button>().interactable);
        // Two undos take back the fill and then the stamp, in reverse order of drawing, and leave
        // the line.
        game.Run("tap Undo", "tap Undo", "wait 0.1");
        Assert.Equal(Color.white, game.Find("Hat").GetComponent<SpriteRenderer>().color);
        Assert.DoesNotContain(Drawing(game).transform.Cast<Transform>(), t => t.name == "Stamp");
        Assert.Single(Drawing(game).GetComponentsInChildren<Line>());
    }

    [Fact]
    public void SelectingAContentOrThicknessSetsColourCursorAndWidth()
    {
        using var game = AtPicture("Picture1");
        game.Run("tap Blue", "tap Thick");
        var manager = Manager(game);
        Assert.Equal("Blue", manager.currentToolContent.name);
        Color blue = Colour("Blue");
        // A chosen colour's value carries alpha 0.5.
        blue.a = 0.5f;
        Assert.Equal(blue, manager.currentToolContent.value);
        Assert.Equal(manager.currentToolContent.mainSprite.GetComponent<Image>().sprite, manager.currentCursorSprite);
        Assert.All(manager.thicknessSizeImages, i => Assert.Equal(1f, i.color.a));
        // The cursor shows only while the pointer is down and hides on release.
        game.Run("down 400 300");
        Assert.True(manager.cursor.activeSelf);
        game.Run("move 420 300", "move 440 300", "up 440 300");
        var line = Drawing(game).GetComponentsInChildren<Line>().Single();
        Assert.Equal(blue, line.color);
        // The thick setting gives the line a start width of 0.4.
        Assert.Equal(0.4f, line.startWidth);
        Assert.False(manager.cursor.activeSelf);
    }

    [Fact]
    public void TheFillToolPansAndZoomsTheDrawingAndOtherToolsResetIt()
    {
        using var game = AtPicture("Picture1");
        var scaleObj = game.Find<DrawDragView>().scaleObj.transform;
        // Pinching with the default line tool does not zoom.
        game.Run("pinch 40");
        Assert.Equal(1f, scaleObj.localScale.x);
        // With the painting can, a pinch zooms past 1.3, and a 76.8-pixel pan moves the drawing
        // one unit.
        game.Run("tap PaintingCanTool", "pinch 40", "pan 76.8 0");
        Assert.True(scaleObj.localScale.x > 1.3f);
        Assert.Equal(1f, scaleObj.localPosition.x, 2);
        // Past the left limit after a pinch out, a small pan right stops at that limit.
        game.Run("pan -7680 0", "pinch -40", "pan 1 0");
        // The pan limit is half the zoomed extra width. For example, scale 1.5 on a collider 10
        // wide gives (1.5−1)·10/2 = 2.5, so x stops at −2.5.
        float limit = (scaleObj.localScale.x - 1) * game.Find<DrawDragView>().GetComponent<BoxCollider>().size.x / 2;
        Assert.Equal(-limit, scaleObj.localPosition.x, 2);
        // Switching to another tool resets scale and position.
        game.Run("tap StampTool", "wait 0.5");
        Assert.Equal(Vector3.one, scaleObj.localScale);
        Assert.Equal(Vector3.zero, scaleObj.localPosition);
    }

    [Fact]
    public void CleanEmptiesThePictureAndSaveKeepsThePngThenShowsThePicker()
    {
        using var game = AtPicture("Picture1");
        game.Run("down 400 300", "move 420 310", "move 440 320", "up 440 320", "tap PaintingCanTool");
        Press(game, Body);
        // Closing the clean popup cancels, so the line stays.
        game.Run("click Coloring_Clean", "click Popup_Close");
        Assert.Single(Drawing(game).GetComponentsInChildren<Line>());
        // Confirming the clean removes every drawn child, whitens the parts and leaves nothing to
        // undo.
        game.Run("click Coloring_Clean", "click Paintint_Clean_Select", "wait 0.1");
        Assert.Empty(Drawing(game).transform.Cast<Transform>());
        Assert.Equal(Color.white, game.Find("Body").GetComponent<SpriteRenderer>().color);
        Assert.False(game.Find("Undo").GetComponent<Button>().interactable);

        game.Run("click Coloring_Save", "click Paintint_Save_Select");
        string shot = Directory.GetFiles(Application.temporaryCachePath, "shot_*.png").Single();
        Assert.Equal(File.ReadAllBytes(shot), File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Album", Path.GetFileName(shot))));
        Assert.True(game.Printed("[toast] Saved to your photos."));
        Assert.True(game.Printed("[popup] SavePaintingPopup closed"));
        // One second after the save popup closes no popup is on top; the picker returns after a
        // further 1.5 seconds.
        game.Run("wait 1");
        Assert.Null(ZenmeNia.CocoMainController.TopPopup);
        game.Run("wait 1.5");
        Assert.Equal("SelectPaintPanelPopup", ZenmeNia.CocoMainController.TopPopup.popupName);
    }

    [Fact]
    public void AFillRecoloursThePartHitElseTheBackgroundAndUndoRestoresEach()
    {
        using var game = AtPicture("Picture1");
        var manager = Manager(game);
        game.Run("tap PaintingCanTool", "tap Red");
        Press(game, Hat);
        game.Run("tap Blue");
        Press(game, Hat);
        Press(game, Background);
        var hat = game.Find("Hat").GetComponent<SpriteRenderer>();
        Assert.Equal(Colour("Blue"), hat.color);
        Assert.Equal(Colour("Blue"), Drawing(game).characterPartsColors["Hat"]);
        Assert.Equal(Color.white, game.Find("Body").GetComponent<SpriteRenderer>().color);
        Assert.Equal(Colour("Blue"), manager.drawingAreaImage.color);
        // The second fill of the background in the same colour adds no undo step. That is why one
        // undo below already restores white, and three undos empty the history.
        Press(game, Background);

        game.Run("tap Undo");
        Assert.Equal(Color.white, manager.drawingAreaImage.color);
        // A white background sits at sorting order −3; a coloured one sits at 1, as the next test
        // shows.
        Assert.Equal(-3, manager.drawingAreaImage.sortingOrder);
        game.Run("tap Undo");
        Assert.Equal(Colour("Red"), hat.color);
        game.Run("tap Undo");
        Assert.Equal(Color.white, hat.color);
        Assert.Equal(0, hat.sortingOrder);
        Assert.False(game.Find("Undo").GetComponent<Button>().interactable);
    }

    [Fact]
    public void NextAndPreviousShowThePicturesOwnBackground()
    {
        using var game = AtPicture("Picture1");
        var image = Manager(game).drawingAreaImage;
        game.Run("tap PaintingCanTool", "tap Red");
        Press(game, Background);
        // Picture2 starts with a white background even though Picture1's is red.
        game.Run("click Coloring_Select", "click Next", "click Picture2");
        Assert.Equal(Color.white, image.color);
        Assert.Equal(-3, image.sortingOrder);
        game.Run("tap Blue");
        Press(game, Background);
        Assert.Equal(Colour("Blue"), image.color);
        // Going back restores Picture1's red background and its sorting order.
        game.Run("click Coloring_Select", "click Previous");
        Assert.Equal(Colour("Red"), image.color);
        Assert.Equal(1, image.sortingOrder);
    }

    [Fact]
    public void AFailedSaveFreesTheSaveAndOnIPhoneAsksForTheAlbum()
    {
        using var game = AtPicture("Picture1");
        // A plain file named Album stands where the album folder would go, so copying the shot
        // into it fails.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Album"), "");
        try
        {
            // Both saves fail and each logs an error, so a failed save does not block the next
            // one.
            game.Run("click Coloring_Save", "click Paintint_Save_Select", "click Coloring_Save", "click Paintint_Save_Select");
            Assert.Equal(2, game.Output.Count(l => l.StartsWith("[error] saveImageToGallery")));
            Assert.Contains("[toast] The picture could not be saved.\n", game.Output);
            Assert.Null(ZenmeNia.CocoMainController.TopPopup);

            // On iPhone the save's own simulated result decides, and a failure asks for the album.
            Application.platform = RuntimePlatform.IPhonePlayer;
            // On iPhone a save's result is simulated, so saves repeat, at most 40 times, until the
            // permission popup shows. When a try ends with no popup, the wait lets the picker
            // return and the click dismisses it by choosing a picture.
            for (int i = 0; i < 40 && ZenmeNia.CocoMainController.TopPopup?.popupName != "Request_Album_Permission"; i++)
            {
                game.Run("click Coloring_Save", "click Paintint_Save_Select", "wait 1.1");
                if (ZenmeNia.CocoMainController.TopPopup == null)
                    game.Run("wait 2.5", "click Picture1");
            }
        }
        finally
        {
            // The platform is static state, so it is restored even when the loop throws.
            Application.platform = RuntimePlatform.Android;
        }
        Assert.Equal("Request_Album_Permission", ZenmeNia.CocoMainController.TopPopup.popupName);
        // Closing the permission popup brings the picker back.
        game.Run("click Popup_Close", "wait 0.1");
        Assert.Equal("SelectPaintPanelPopup", ZenmeNia.CocoMainController.TopPopup.popupName);
    }
}
