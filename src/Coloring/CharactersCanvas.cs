using System.Collections.Generic;
using UnityEngine;

/// <summary>Holds the pictures to color, in their order.</summary>
public class CharactersCanvas : MonoBehaviour
{
    public static CharactersCanvas instance;

    public List<Transform> characters = new List<Transform>();

    private void Awake()
    {
        instance = this;
    }
}
