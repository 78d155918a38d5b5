/*
 * Moves a marker to the x of the piano key named by GameLearnNoteTipSignal and shows or hides it.
 * It starts hidden.
 */
using ZenmeNia;
using Game;
using UnityEngine;


public class GameLearnNoteTipView : TabTale.GameView {

    public bool isUseVideo;
    [Inject]
    public GameLearnNoteTipSignal tipSignal { get; set; }
    [Inject]
    public GameLearnData learnData { get; set; }

    protected override void Start()
    {
        base.Start();
        this.gameObject.SetActive(false);
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        tipSignal.AddListener(tipHandler);
    }
    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        tipSignal.RemoveListener(tipHandler);
    }
    void tipHandler(NoteKey key,bool isShow)
    {
        // Tips apply when no video is playing; during video only instances with isUseVideo set
        // respond.
        if(isUseVideo && learnData.isPlayVideo
            || !learnData.isPlayVideo)
        {
            float posX = GameLearnData.Instance.GetPosXbyKey(key);
            this.gameObject.SetActive(isShow);
            this.transform.SetLocal_X(posX);
        }
    }

}
