using Game;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

/// <summary>
/// One content of a tool (a colour, an eraser or a stamp). Clicking it selects it: the scene
/// manager takes its colour or sprite for drawing and for the cursor.
/// </summary>
public class ToolContent : MonoBehaviour
{
    public Color value = Color.white;
    public GameObject mainSprite;
    public GameObject[] changeColorparts = new GameObject[0];
    public GameObject selection;

    public int Index;
    public string itemId;
    public CocoLockType lockType;

    public void OnItemClick()
    {
        Tool.selectedContentIndex = Index;
        FindObjectOfType<GameColoringSceneManager>().ShowCurrentToolContents();
    }

    public void RotationSelf(Vector3 rotation, Vector2 cellSize)
    {
        mainSprite.transform.rotation = Quaternion.Euler(rotation);
        mainSprite.GetComponent<RectTransform>().sizeDelta = cellSize;
    }

    public void EnableSelection()
    {
        selection.SetActive(true);
    }

    public void DisableSelection()
    {
        selection.SetActive(false);
    }
}
