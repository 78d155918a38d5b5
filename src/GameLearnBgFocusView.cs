/*
 * Highlight bar for one key position. It hides itself on Start, then listens for focus signals: a
 * press moves it to the key's X offset and shows it, and a release of that same key hides it.
 */
using UnityEngine;
using TabTale;
using Game;

public class GameLearnBgFocusView : GameView
{

    [Inject]
    public GameLearnBgFoucsSignal tipSignal { get; set; }

    [Inject]
    public GameLearnData learnData { get; set; }

    public bool isUseVideo = false;

    NoteKey curKey = NoteKey.None;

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

    private void tipHandler(NoteKey key,bool isShow)
    {
        // && binds tighter than ||, so this responds whenever no video is playing, and during
        // video only if isUseVideo is set.
        if (isUseVideo&& learnData.isPlayVideo ||  !learnData.isPlayVideo)
        {
            if (isShow)
            {
                curKey = key;
                float posX = GameLearnData.Instance.GetPosXbyKey(key);

                this.gameObject.SetActive(isShow);
                transform.SetLocal_X(posX);
            }
            else if (curKey == key)
            {
                this.gameObject.SetActive(isShow);
            }
        }
    }
}
