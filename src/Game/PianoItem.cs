using UnityEngine;

namespace Game
{
    /// <summary>A piano part that the piano tip signals name; the piano is repaired with the shared tools.</summary>
    public class PianoItem : MonoBehaviour
    {
    }
}
