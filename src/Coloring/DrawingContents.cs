using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What has been drawn on one picture: its strokes and stamps (as children), the colour and
/// sorting order of each part, and the sorting counters of new elements.
/// </summary>
public class DrawingContents : MonoBehaviour
{
    public Dictionary<string, Color> characterPartsColors = new Dictionary<string, Color>();
    public Dictionary<string, int> characterPartsSortingOrder = new Dictionary<string, int>();
    public int currentSortingOrder;
    public int lastPartSortingOrder;

    private void OnDestroy()
    {
        Area.charactersDrawingContents.Remove(this);
    }
}
