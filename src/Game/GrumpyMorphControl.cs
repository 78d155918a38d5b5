using UnityEngine;

namespace Game
{
    /// <summary>The face morph of Grumpy's head, added to the head's renderer when the bear is made.</summary>
    public class GrumpyMorphControl : MonoBehaviour
    {
    }
}
