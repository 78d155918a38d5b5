using UnityEngine;

/// <summary>A picture to color; the index of the one shown is kept across the scene.</summary>
public class Character : MonoBehaviour
{
    public static int currentCharacterIndex = 0;
}
