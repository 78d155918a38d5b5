/*
 * A click stores this thickness as the manager's currentThickness, then has the manager recolour
 * the thickness images.
 */
using Game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>A line thickness: tapping it makes it the current thickness of the strokes.</summary>
public class ThicknessSize : MonoBehaviour, IPointerClickHandler
{
    public float value = 1f;
    public GameObject selection;

    public void EnableSelection()
    {
        foreach (Image image in FindObjectOfType<GameColoringSceneManager>().thicknessSizeImages)
        {
            // Every image in thicknessSizeImages must carry a ThicknessSize, and only the one on
            // this object shows its marker.
            image.GetComponent<ThicknessSize>().selection.SetActive(image.gameObject == gameObject);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        GameColoringSceneManager manager = FindObjectOfType<GameColoringSceneManager>();
        manager.currentThickness = this;
        manager.ChangeThicknessSizeColor();
    }
}
