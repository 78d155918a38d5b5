// Stand-in for the FingerGestures plug-in's event data: the gesture and finger events that the game's handlers take.
using UnityEngine;

public enum ContinuousGesturePhase
{
    None,
    Started,
    Updated,
    Ended
}

/// <summary>A recognised gesture, filled by whoever reads the pointer input (screen points in pixels).</summary>
public abstract class Gesture
{
    public Vector2 Position { get; set; }
    public Vector2 StartPosition { get; set; }
    /// <summary>The object under the gesture's start, if any.</summary>
    public GameObject Selection { get; set; }
    public int FingerCount { get; set; } = 1;
    public float StartTime { get; set; }
    public float ElapsedTime { get; set; }
}

/// <summary>A gesture that runs over several frames: Started, Updated..., Ended.</summary>
public abstract class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; set; }
}

public class TapGesture : Gesture
{
}

public class DragGesture : ContinuousGesture
{
    /// <summary>Movement since the last event.</summary>
    public Vector2 DeltaMove { get; set; }
    /// <summary>Movement since the drag started.</summary>
    public Vector2 TotalMove { get; set; }
}

public class PinchGesture : ContinuousGesture
{
    /// <summary>Change of the gap between the two fingers since the last event (positive: apart).</summary>
    public float Delta { get; set; }
    /// <summary>Current gap between the two fingers.</summary>
    public float Gap { get; set; }
}

/// <summary>A single finger's event, filled from the pointer input.</summary>
public abstract class FingerEvent
{
    public Vector2 Position { get; set; }
    public GameObject Selection { get; set; }
}

public class FingerDownEvent : FingerEvent
{
}

public class FingerUpEvent : FingerEvent
{
    public float TimeHeldDown { get; set; }
}
