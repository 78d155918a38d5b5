using System.Collections.Generic;
using Game;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A coloring tool. Tapping it makes it the current tool: the contents of the old tool hide and
/// its own show, with the content at selectedContentIndex selected.
/// </summary>
public class Tool : MonoBehaviour, IPointerClickHandler
{
    public enum ToolType
    {
        PaintRoller,
        Eraser,
        Stamp,
        PaintingCan
    }

    public enum ToolFeature
    {
        Line,
        Stamp,
        Fill
    }

    /// <summary>The content selected in the current tool's contents.</summary>
    public static int selectedContentIndex = 0;

    public ToolType type;
    public ToolFeature feature;
    public List<Transform> contents = new List<Transform>();
    public GameObject selection;

    public Material drawMaterial;
    public Sprite lineDotSprite;
    public bool createPaintLines;
    public bool createLineDots;
    public Vector2 lineDotScaleFactor = Vector2.one;
    public float lineThicknessFactor = 1f;
    public float cursorRotation;
    public float contentRotation;
    public Vector2 sliderContentsCellSize = new Vector2(100, 100);
    public Vector2 sliderContentsSpacing;

    public void EnableSelection()
    {
        foreach (Tool tool in FindObjectOfType<GameColoringSceneManager>().tools)
        {
            tool.selection.SetActive(tool == this);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        GameColoringSceneManager manager = FindObjectOfType<GameColoringSceneManager>();
        if (manager.currentTool == this)
            return;
        manager.HideToolContents(manager.currentTool);
        manager.currentTool = this;
        EnableSelection();
        manager.ShowCurrentToolContents();
    }
}
