/*
 * Polls the first touch each frame and turns its phases into down, drag, up and tap events, while
 * Pinch and TwoFingerDrag emit a whole gesture from one value. Update and Drag share the start
 * position, last position, start time and dragging flag, which a Began phase resets, so every
 * later phase of that touch is measured from it.
 */
using System;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Turns touch 0 (or mouse button 0) into finger down/up, tap and drag events for the scenes'
    /// listeners; a pinch comes from Pinch, a two-finger drag from TwoFingerDrag. Selection is the
    /// object the main camera's ray hits.
    /// </summary>
    public class GameFingerGestureControl : MonoBehaviour
    {
        private event Action<FingerDownEvent> downListeners;
        private event Action<FingerUpEvent> upListeners;
        private event Action<TapGesture> tapListeners;
        private event Action<DragGesture> dragListeners;
        private event Action<DragGesture> twoFingerDragListeners;
        private event Action<PinchGesture> pinchListeners;

        private Vector2 startPosition;
        private Vector2 lastPosition;
        private float startTime;
        private bool dragging;

        /// <summary>
        /// The events are private, so listeners attach only through these pairs; removing one that
        /// was never added changes nothing.
        /// </summary>
        public void AddDownListener(Action<FingerDownEvent> listener) { downListeners += listener; }
        public void RemoveDownListener(Action<FingerDownEvent> listener) { downListeners -= listener; }
        public void AddUpListener(Action<FingerUpEvent> listener) { upListeners += listener; }
        public void RemoveUpListener(Action<FingerUpEvent> listener) { upListeners -= listener; }
        public void AddTapListener(Action<TapGesture> listener) { tapListeners += listener; }
        public void RemoveTapListener(Action<TapGesture> listener) { tapListeners -= listener; }
        public void AddDragListener(Action<DragGesture> listener) { dragListeners += listener; }
        public void RemoveDragListener(Action<DragGesture> listener) { dragListeners -= listener; }
        public void AddTwoFingerDragListener(Action<DragGesture> listener) { twoFingerDragListeners += listener; }
        public void RemoveTwoFingerDragListener(Action<DragGesture> listener) { twoFingerDragListeners -= listener; }
        public void AddPinchListener(Action<PinchGesture> listener) { pinchListeners += listener; }
        public void RemovePinchListener(Action<PinchGesture> listener) { pinchListeners -= listener; }

        private void Update()
        {
            // Only touch 0 is read, and a Stationary phase matches no case below.
            if (Input.touchCount == 0)
                return;
            Touch touch = Input.GetTouch(0);
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    startPosition = lastPosition = touch.position;
                    startTime = Time.time;
                    dragging = false;
                    downListeners?.Invoke(new FingerDownEvent { Position = touch.position, Selection = Pick(touch.position) });
                    break;
                case TouchPhase.Moved:
                    // The first move of a touch starts the drag and later moves update it, so
                    // Started is sent once per touch.
                    Drag(touch.position, dragging ? ContinuousGesturePhase.Updated : ContinuousGesturePhase.Started);
                    dragging = true;
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    // A drag gets its Ended event before the up event, and a touch that moved at
                    // all never raises a tap.
                    if (dragging)
                        Drag(touch.position, ContinuousGesturePhase.Ended);
                    // TimeHeldDown counts from the Began frame: pressed at 2.0 s and lifted at 2.3
                    // s gives 0.3 s.
                    upListeners?.Invoke(new FingerUpEvent { Position = touch.position, Selection = Pick(touch.position), TimeHeldDown = Time.time - startTime });
                    if (!dragging)
                        tapListeners?.Invoke(new TapGesture { Position = touch.position, StartPosition = startPosition, Selection = Pick(touch.position), StartTime = startTime, ElapsedTime = Time.time - startTime });
                    dragging = false;
                    break;
            }
        }

        private void Drag(Vector2 position, ContinuousGesturePhase phase)
        {
            // Selection is picked at the start position, so the drag names the object first
            // touched. DeltaMove comes from the previous event: from (100,100) through (110,105)
            // to (130,100) gives deltas (10,5) and (20,-5) and TotalMove (30,0).
            var gesture = new DragGesture
            {
                Phase = phase, Position = position, StartPosition = startPosition, DeltaMove = position - lastPosition,
                TotalMove = position - startPosition, Selection = Pick(startPosition), StartTime = startTime, ElapsedTime = Time.time - startTime,
            };
            lastPosition = position;
            dragListeners?.Invoke(gesture);
        }

        /// <summary>A two-finger pinch whose gap changes by delta screen pixels (from the host).</summary>
        public void Pinch(float delta)
        {
            Vector2 center = new Vector2(Screen.width / 2f, Screen.height / 2f);
            foreach (var phase in new[] { ContinuousGesturePhase.Started, ContinuousGesturePhase.Updated, ContinuousGesturePhase.Ended })
            {
                // All three phases fire at once from the screen centre; only Updated carries the
                // delta, and every phase reports a gap of 100 plus it, so 20 gives Delta 0, 20, 0
                // and Gap 120.
                pinchListeners?.Invoke(new PinchGesture { Phase = phase, Position = center, StartPosition = center, FingerCount = 2, Delta = phase == ContinuousGesturePhase.Updated ? delta : 0, Gap = 100 + delta });
            }
        }

        /// <summary>A two-finger drag from the screen's centre by delta screen pixels (from the host).</summary>
        public void TwoFingerDrag(Vector2 delta)
        {
            Vector2 center = new Vector2(Screen.width / 2f, Screen.height / 2f);
            foreach (var phase in new[] { ContinuousGesturePhase.Started, ContinuousGesturePhase.Updated, ContinuousGesturePhase.Ended })
            {
                // For (40,-10), Started has TotalMove zero, the later two (40,-10), and only
                // Updated has a nonzero DeltaMove.
                Vector2 position = phase == ContinuousGesturePhase.Started ? center : center + delta;
                twoFingerDragListeners?.Invoke(new DragGesture { Phase = phase, Position = position, StartPosition = center, FingerCount = 2, DeltaMove = phase == ContinuousGesturePhase.Updated ? delta : Vector2.zero, TotalMove = position - center });
            }
        }

        private static GameObject Pick(Vector2 screenPosition)
        {
            Camera camera = Camera.main;
            RaycastHit hit;
            // Physics.Raycast tests 3D colliders only; with no main camera or no hit the selection
            // is null.
            if (camera != null && Physics.Raycast(camera.ScreenPointToRay(screenPosition), out hit))
                return hit.collider.gameObject;
            return null;
        }
    }
}
