using UnityEngine;

/// <summary>A part of a picture that a fill recolours; it remembers its first colour and sorting order.</summary>
public class CharacterPart : MonoBehaviour
{
    public Color targetColor { get; private set; }
    public Color initialColor { get; private set; }
    public int initialSortingOrder { get; private set; }

    private void Awake()
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        initialColor = targetColor = spriteRenderer.color;
        initialSortingOrder = spriteRenderer.sortingOrder;
    }

    public void SetColor(Color color)
    {
        targetColor = color;
        GetComponent<SpriteRenderer>().color = color;
    }

    public void ApplyInitialColor()
    {
        SetColor(initialColor);
    }

    public void ApplyInitialSortingOrder()
    {
        GetComponent<SpriteRenderer>().sortingOrder = initialSortingOrder;
    }
}
