using Game;
using TabTale;
using UnityEngine;
using ZenmeNia;

/// <summary>
/// Watches the pointer for the drawing: a press over the drawing area (with no popup over it)
/// lets the current tool draw and shows its cursor; the release shows the arrow again. A pan or
/// pinch of the drawing switches drawing off.
/// </summary>
public class UIEvents : GameView
{
    [Inject]
    public GameColoringData coloringData { get; set; }

    protected override void AddListeners()
    {
        base.AddListeners();
        coloringData.setLineStateSignal.AddListener(SetLineState);
    }

    protected override void RemoveListeners()
    {
        coloringData.setLineStateSignal.RemoveListener(SetLineState);
        base.RemoveListeners();
    }

    private void SetLineState(bool canDraw)
    {
        GameColoringSceneManager.interactable = canDraw;
    }

    private void Update()
    {
        GameColoringSceneManager manager = FindObjectOfType<GameColoringSceneManager>();
        if (Input.GetMouseButtonDown(0))
        {
            bool overDrawArea = !CocoMainController.isPopupShowing && CCCollider.GetComponents<UIEvents>(Camera.main, Input.mousePosition).Count > 0;
            GameColoringSceneManager.interactable = overDrawArea;
            GameColoringSceneManager.clickDownOnDrawArea = overDrawArea;
            manager.ChangeCursorToCurrentSprite();
        }
        else if (Input.GetMouseButtonUp(0) && GameColoringSceneManager.clickDownOnDrawArea)
        {
            GameColoringSceneManager.clickDownOnDrawArea = false;
            manager.ChangeCursorToArrow();
        }
    }
}
