/*
 * Pans and zooms a drawing layer with two-finger gestures. Pinch updates ease scaleObj's local
 * scale between 1 and 2, and two-finger drags move it, with its local position kept inside bounds
 * that grow with the scale and with the BoxCollider size set up in InitData. Signals from
 * coloringData reset, tween back, undo or lock this pan-and-zoom. ResetDrawState and
 * ResetDrawStateTweenTime record the prior state that UndoDrawState puts back. The gesture tips
 * hide once each gesture is used, or after 30 counted seconds.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using System.Collections.Generic;
using ZenmeNia;

public class DrawDragView : GameView
{
    public GameObject scaleObj;
    public GameObject areaObj;

    [SerializeField]
    private float dragSpeed = 0.5f;
    [Inject]
    public GameFingerGestureControl fingerGestureControl { get; set; }
    [Inject]
    public GameColoringData coloringData { get; set; }

    /// <summary>
    /// Master switch set by SetDragState; while false, both gesture handlers return at once.
    /// </summary>
    private bool isCanDragView = true;
    
    /// <summary>
    /// True only between a drag Started that found this view under the finger and that drag's
    /// Ended.
    /// </summary>
    private bool isCanDrag = false;
    /// <summary>
    /// World point of the finger at the last drag update; each Updated step moves by the difference
    /// from it and then replaces it.
    /// </summary>
    private Vector3 screenInitPos;
    /// <summary>
    /// Scratch transform: the drag target is first written here so its local position can be
    /// clamped before it is copied onto scaleObj.
    /// </summary>
    public GameObject posTrans;
    /// <summary>
    /// Position and scale saved by the two reset methods and restored by UndoDrawState.
    /// </summary>
    private Vector3 initDrawPos;
    private Vector3 initDrawScale;
    private float speed = 1f;
    /// <summary>
    /// Seconds of counted time left before CountTipTime hides both tips; it only ticks down while
    /// isCanCountDown is true.
    /// </summary>
    float allTime = 30f;
    private bool isCanCountDown = true;
    public GameObject twoFingerTip;
    public GameObject pinchTip;
    public GameObject tipParentObj;

    protected override void Start()
    {
        base.Start();

        InitData();
        StartCoroutine(CountTipTime());
    }

    void InitData()
    {
        // The collider and the area take this view's own rectangle size; the collider's size later
        // serves as the base for the drag limits.
        float width = GetComponent<RectTransform>().GetWidth();
        float heigth = GetComponent<RectTransform>().GetHeight();
        areaObj.GetComponent<RectTransform>().SetSize(new Vector2(width, heigth));
        GetComponent<BoxCollider>().size = new Vector3(width, heigth, 1);
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        fingerGestureControl.AddPinchListener(ProcessPinchGesture);
        fingerGestureControl.AddTwoFingerDragListener(ProcessDragGesture);
        coloringData.resetRrawStateSignal.AddListener(ResetDrawState);
        coloringData.resetRrawStateTweenTimeSignal.AddListener(ResetDrawStateTweenTime);
        coloringData.undoDrawStateSignal.AddListener(UndoDrawState);
        coloringData.setDragStateSignal.AddListener(SetDragState);
    }

    protected override void RemoveListeners()
    {
        fingerGestureControl.RemovePinchListener(ProcessPinchGesture);
        fingerGestureControl.RemoveTwoFingerDragListener(ProcessDragGesture);
        coloringData.resetRrawStateSignal.RemoveListener(ResetDrawState);
        coloringData.resetRrawStateTweenTimeSignal.RemoveListener(ResetDrawStateTweenTime);
        coloringData.undoDrawStateSignal.RemoveListener(UndoDrawState);
        coloringData.setDragStateSignal.RemoveListener(SetDragState);
        base.RemoveListeners();
    }

    private void ProcessDragGesture(DragGesture pGesture)
    {
        if (ZenmeNia.CocoMainController.isPopupShowing)
        {
            return;
        }
        if (!isCanDragView)
        {
            return;
        }
        switch (pGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                // A drag that starts anywhere not over this view leaves isCanDrag false, so its
                // updates are ignored.
                List<DrawDragView> childs = CCCollider.GetComponents<DrawDragView>(Camera.main, pGesture.Position);
                if (childs.Count > 0)
                {
                    coloringData.setLineStateSignal.Dispatch(false);
                    isCanDrag = true;
                    screenInitPos = Camera.main.ScreenToWorldPoint(pGesture.Position);
                }
                break;
            case ContinuousGesturePhase.Updated:
                if (isCanDrag)
                {
                    SetTipState(false);

                    // Delta in world units since the previous update, added to scaleObj's world
                    // position.
                    Vector3 pos1 = Camera.main.ScreenToWorldPoint(pGesture.Position) - screenInitPos;
                    screenInitPos = Camera.main.ScreenToWorldPoint(pGesture.Position);
                    float dragX = scaleObj.transform.position.x + pos1.x;
                    float dragY = scaleObj.transform.position.y + pos1.y;
                    posTrans.transform.position = new Vector3(dragX, dragY, scaleObj.transform.position.z);
                    // The horizontal limit is half the extra width gained by zooming. At scale 1.5
                    // with a collider 800 wide, x1 = 0.5 * 800 / 2 = 200, so local x stays within
                    // ±200. At scale 1 the limit is 0 and the layer cannot move sideways.
                    float x1 = Mathf.Abs((scaleObj.transform.localScale.x - 1) * GetComponent<BoxCollider>().size.x / 2);
                    // A position past a limit is clamped to the limit on its own side.
                    if (Mathf.Abs(posTrans.transform.localPosition.x) >= x1)
                    {
                        if (posTrans.transform.localPosition.x > 0)
                        {
                            posTrans.transform.localPosition = new Vector3(x1, posTrans.transform.localPosition.y, posTrans.transform.localPosition.z);
                        }
                        else if (posTrans.transform.localPosition.x < 0)
                        {
                            posTrans.transform.localPosition = new Vector3(-x1, posTrans.transform.localPosition.y, posTrans.transform.localPosition.z);
                        }
                    }
                    // Same limit for the vertical axis, taken from the y scale and the collider
                    // height.
                    float y1 = Mathf.Abs((scaleObj.transform.localScale.y - 1) * GetComponent<BoxCollider>().size.y / 2);
                    if (Mathf.Abs(posTrans.transform.localPosition.y) >= y1)
                    {
                        if (posTrans.transform.localPosition.y > 0)
                        {
                            posTrans.transform.localPosition = new Vector3(posTrans.transform.localPosition.x, y1, posTrans.transform.localPosition.z);
                        }
                        else if (posTrans.transform.localPosition.y < 0)
                        {
                            posTrans.transform.localPosition = new Vector3(posTrans.transform.localPosition.x, -y1, posTrans.transform.localPosition.z);
                        }
                    }

                    // Only the clamped result reaches scaleObj.
                    scaleObj.transform.localPosition = posTrans.transform.localPosition;
                }
                break;
            case ContinuousGesturePhase.Ended:
                isCanDrag = false;
                break;
        }
    }

    private void ProcessPinchGesture(PinchGesture pGesture)
    {
        if (ZenmeNia.CocoMainController.isPopupShowing)
        {
            return;
        }
        if (!isCanDragView)
        {
            return;
        }
        switch (pGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                coloringData.setLineStateSignal.Dispatch(false);
                break;
            case ContinuousGesturePhase.Updated:
                // Any pinch update hides the pinch tip.
                SetTipState(true);
                Vector3 localScale = scaleObj.transform.localScale;
                // Only the sign of Delta is used, so each update eases by the same fraction
                // however fast the fingers move.
                float hmeasurement = pGesture.Delta > 0 ? 1 : -1;
                if (hmeasurement > 0)
                {
                    // Moves a fraction deltaTime*10 of the way to 2. At 60 fps that is about
                    // 0.167, so from scale 1 the scale goes to roughly 1.167.
                    localScale = Vector3.Lerp(localScale, Vector3.one * 2, Time.deltaTime * 10);
                    // The new scale is applied only while its z lies in [1, 2].
                    if (localScale.z <= 2 && localScale.z >= 1)
                        scaleObj.transform.localScale = localScale;
                }
                else
                {
                    // Zooming out eases toward scale 1 the same way, with no range check.
                    localScale = Vector3.Lerp(localScale, Vector3.one, Time.deltaTime * 10);
                    scaleObj.transform.localScale = localScale;
                }
                break;
            case ContinuousGesturePhase.Ended:
                break;
        }
    }
    private void ResetDrawState()
    {
        // The current state is stored before resetting so UndoDrawState can restore it.
        initDrawPos = scaleObj.transform.localPosition;
        initDrawScale = scaleObj.transform.localScale;
        scaleObj.transform.localPosition = Vector3.zero;
        scaleObj.transform.localScale = Vector3.one;
    }

    private void ResetDrawStateTweenTime()
    {
        initDrawPos = scaleObj.transform.localPosition;
        initDrawScale = scaleObj.transform.localScale;
        // Same as ResetDrawState, but animated over 0.3 seconds.
        LeanTween.moveLocal(scaleObj, Vector3.zero, 0.3f);
        LeanTween.scale(scaleObj, Vector3.one, 0.3f);
    }

    private void UndoDrawState()
    {
        scaleObj.transform.localPosition = initDrawPos;
        scaleObj.transform.localScale = initDrawScale;
    }

    private void SetDragState(bool pIsCandragView)
    {
        // Repeated calls with the same value do nothing, so the tweened reset below runs only on a
        // real change to false.
        if (pIsCandragView == isCanDragView)
        {
            return;
        }
        isCanDragView = pIsCandragView;
        if (pIsCandragView)
        {
            isCanCountDown = true;
            Input.multiTouchEnabled = true;
            tipParentObj.SetActive(true);
        }
        else
        {
            isCanCountDown = false;
            // Sends the layer back to identity through ResetDrawStateTweenTime, which this view
            // listens to; that call also saves the state for undo.
            coloringData.resetRrawStateTweenTimeSignal.Dispatch();
            // Locking also turns off multi-touch globally, pauses the tip countdown and hides the
            // tip parent.
            Input.multiTouchEnabled = false;
            tipParentObj.SetActive(false);
        }
    }

    private void SetTipState(bool isPinch)
    {
        if (isPinch)
        {
            pinchTip.SetActive(false);
        }
        else
        {
            twoFingerTip.SetActive(false);
            // When the drag is used first and the pinch tip is still shown, the pinch tip moves to
            // where the two-finger tip was.
            if (pinchTip.activeSelf)
            {
                pinchTip.transform.localPosition = twoFingerTip.transform.localPosition;
            }
        }
    }
    IEnumerator CountTipTime()
    {
        while(allTime > 0)
        {
            // Counts whole seconds; seconds that pass while isCanCountDown is false are not
            // subtracted.
            yield return new WaitForSeconds(1f);
            if(isCanCountDown)
                allTime --;
        }
        // Reached once the 30 counted seconds are used up.
        pinchTip.SetActive(false);
        twoFingerTip.SetActive(false);
    }
}
