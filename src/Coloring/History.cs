using System.Collections.Generic;
using Game;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The drawing history of one picture: each stroke, stamp and fill is an element, and undo takes
/// back the last one. The undo button acts on the history of the picture shown.
/// </summary>
public class History : MonoBehaviour
{
    public class Element
    {
        public enum EType
        {
            Object,
            Color,
            BgColor
        }

        public Transform transform;
        public EType type;
        public Color color;
        public int sortingOrder;
    }

    /// <summary>The scene's undo button.</summary>
    public static Button undoButton;

    private readonly List<Element> pool = new List<Element>();

    public void AddToPool(Element element)
    {
        pool.Add(element);
        CheckUnDoRedoButtonsStatus();
    }

    public void RemoveLastElement()
    {
        if (pool.Count > 0)
            pool.RemoveAt(pool.Count - 1);
        CheckUnDoRedoButtonsStatus();
    }

    public void CleanPool()
    {
        pool.Clear();
        CheckUnDoRedoButtonsStatus();
    }

    /// <summary>Points the undo button at this history; it takes clicks while there is something to undo.</summary>
    public void CheckUnDoRedoButtonsStatus()
    {
        if (undoButton == null)
            return;
        undoButton.onClick.RemoveAllListeners();
        undoButton.onClick.AddListener(UnDo);
        undoButton.interactable = pool.Count > 0;
    }

    /// <summary>
    /// Takes back the last element: a stroke or stamp is removed; a part or the background gets
    /// the colour and order of its previous fill, or its first ones.
    /// </summary>
    public void UnDo()
    {
        if (pool.Count == 0)
            return;
        Element last = pool[pool.Count - 1];
        pool.RemoveAt(pool.Count - 1);
        Element previous = pool.FindLast(e => e.type == last.type && e.transform == last.transform);
        DrawingContents contents = GetComponent<DrawingContents>();

        switch (last.type)
        {
            case Element.EType.Object:
                Destroy(last.transform.gameObject);
                break;
            case Element.EType.Color:
                CharacterPart part = last.transform.GetComponent<CharacterPart>();
                if (previous != null)
                {
                    part.SetColor(previous.color);
                    part.GetComponent<SpriteRenderer>().sortingOrder = previous.sortingOrder;
                }
                else
                {
                    part.ApplyInitialColor();
                    part.ApplyInitialSortingOrder();
                }
                contents.characterPartsColors[part.name] = part.targetColor;
                contents.characterPartsSortingOrder[part.name] = part.GetComponent<SpriteRenderer>().sortingOrder;
                break;
            case Element.EType.BgColor:
                GameColoringSceneManager manager = FindObjectOfType<GameColoringSceneManager>();
                int index = Area.charactersDrawingContents.IndexOf(contents);
                manager.setBgcolor(index, previous != null ? new GameColoringSceneManager.ColorInfo(previous.color, previous.sortingOrder) : new GameColoringSceneManager.ColorInfo(Color.white, -3));
                manager.drawingAreaImage.color = manager.getBgColor(index);
                manager.drawingAreaImage.sortingOrder = manager.getBgColorCurrOrder(index);
                break;
        }
        CheckUnDoRedoButtonsStatus();
    }
}
