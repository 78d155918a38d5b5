/*
 * A bubble that rises to local height 0.08 over a random 4 to 7 seconds, then destroys itself. A
 * finger press that is not on the UI and raycasts onto it plays a click, stops the rise, spawns
 * the pop effect at its position and rotation, and destroys it.
 */
using UnityEngine;
using TabTale;
using CocoPlay;

public class GameBathBubbleItem : TabTale.GameView
{
    [Inject]
    public GameFingerGestureControl fingerGestureControl { get; set; }

    public GameObject bubbleParObj;

    private float moveTime = 5;

    protected override void AddListeners()
    {
        base.AddListeners();
        fingerGestureControl.AddDownListener(OnFingerDown);
    }

    protected override void RemoveListeners()
    {
        fingerGestureControl.RemoveDownListener(OnFingerDown);
        base.RemoveListeners();
    }

    private void Start()
    {
        moveTime = Random.Range(4f, 7f);
        LeanTween.moveLocalY(gameObject, 0.08f, moveTime).onComplete = delegate
        {
            Destroy(gameObject);
        };
    }

    public void OnFingerDown(FingerDownEvent pGesture)
    {
        if (CocoMainController.Instance.IsUITouched)
        {
            return;
        }

        Ray ray = Camera.main.ScreenPointToRay(pGesture.Position);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 10))
        {
            // Every bubble hears each finger press, so only the one actually hit reacts.
            if (hit.transform == this.transform)
            {
                CocoAudio.PlaySound("button_click_14", false);
                // Cancelling first keeps the rise tween's onComplete from running on this object.
                LeanTween.cancel(gameObject);
                GameObject bubblePar = CocoLoad.Instantiate(bubbleParObj, transform.parent, CocoLoad.TransStayOption.Local);
                bubblePar.transform.position = transform.position;
                bubblePar.transform.localEulerAngles = transform.localEulerAngles;
                Destroy(gameObject);
            }
        }
    }
}
