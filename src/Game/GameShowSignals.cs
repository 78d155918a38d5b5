using strange.extensions.signal.impl;
using UnityEngine;

namespace Game
{
    /// <summary>The show moves to a new state.</summary>
    public class GameShowChangeStateSignal : Signal<ShowState>
    {
    }

    /// <summary>The camera rig takes a pose: 1 the performance, 2 the end.</summary>
    public class GameShowCameraSignal : Signal<int>
    {
    }

    /// <summary>A bear (index) is placed on a stage position (index).</summary>
    public class GameShowArrangeBearSignal : Signal<int, int>
    {
    }

    /// <summary>A bear icon was dropped at a screen point: the point and the bear's index.</summary>
    public class GameShowArrangeBearScreenPosSignal : Signal<Vector3, int>
    {
    }

    /// <summary>A placed bear (index) is shown or hidden.</summary>
    public class GameShowArrangeBearVisibleSignal : Signal<int, bool>
    {
    }
}
