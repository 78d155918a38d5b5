using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One stroke of the coloring tools: it keeps the points the pointer passed (a point equal to the
/// last one is not added again) and how the stroke is drawn.
/// </summary>
public class Line : MonoBehaviour
{
    public bool createPaintLines;

    private readonly List<Vector3> points = new List<Vector3>();

    public Color color { get; private set; } = Color.white;
    public float startWidth { get; private set; }
    public float endWidth { get; private set; }
    public int sortingOrder { get; private set; }
    public Material material { get; private set; }
    public Sprite dotSprite { get; private set; }
    public Vector2 dotScaleFactors { get; private set; }

    public void AddPoint(Vector3 point)
    {
        if (points.Count > 0 && points[points.Count - 1] == point)
            return;
        points.Add(point);
    }

    public int GetPointsCount()
    {
        return points.Count;
    }

    public void SetColor(Color value)
    {
        color = value;
    }

    public void SetWidth(float start, float end)
    {
        startWidth = start;
        endWidth = end;
    }

    public void SetSortingOrder(int order)
    {
        sortingOrder = order;
    }

    public void SetMaterial(Material value)
    {
        material = value;
    }

    public void SetDotSprite(Sprite sprite)
    {
        dotSprite = sprite;
    }

    public void SetDotScaleFactors(Vector2 factors)
    {
        dotScaleFactors = factors;
    }
}
