/*
 * Floating judgment label. SetData loads the localized sprite and places the label 60 units above
 * y at the key's X. The coroutine then grows it from flat over 0.25 s, sends the trail particle
 * toward progressPos over 0.6 s unless the result is a miss, and after 0.45 s floats the label up
 * 80 units and fades it over 0.3 s before destroying it.
 */
using UnityEngine;
using System.Collections;
using Game;
using TabTale;
using ZenmeNia;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameLearnKeyEffectItemView : GameView
{
    public Sprite sprPerfect;
    public Sprite sprCool;
    public Sprite sprGood;
    public Sprite sprMiss;

    const int DIS = 80;

    float loc_Y;
    public ParticleSystem mTralling;

    Vector3 progressPos;

    bool isMiss;

    public void SetData(NoteKey key, KeyEffect effect, float y, Vector3 progressPos)
    {
        Image img = this.GetComponent<Image>();
        switch (effect)
        {
            case KeyEffect.Perfect:
                // The sprite path comes from the localization table, so each language can load its
                // own image.
                img.sprite = Resources.Load<Sprite>(GameLocalization.Get("txt_game_perfect"));
                break;
            case KeyEffect.Cool:
                img.sprite = Resources.Load<Sprite>(GameLocalization.Get("txt_game_cool"));
                break;
            case KeyEffect.Good:
                img.sprite = Resources.Load<Sprite>(GameLocalization.Get("txt_game_good"));
                break;
            case KeyEffect.Miss:
                isMiss = true;
                img.sprite = Resources.Load<Sprite>(GameLocalization.Get("txt_game_miss"));
                break;
        }

        img.SetNativeSize();

        float tmpX = GameLearnData.Instance.GetPosXbyKey(key);

        loc_Y = y + 60;
        transform.localPosition = new Vector3(tmpX, loc_Y, 0);
        // Starts with zero Y scale, so the label is flat until the tween grows it.
        transform.localScale = new Vector3(0.8f, 0, 1);

        this.progressPos = progressPos;

        StartCoroutine(OnStartAppear());
    }

    IEnumerator OnStartAppear()
    {
        yield return new WaitForEndOfFrame();

        LeanTween.scaleY(this.gameObject, 1, 0.25f);
        LeanTween.scaleX(this.gameObject, 1, 0.25f);

        if (!isMiss)
        {
            StartCoroutine(showTrailingBoom());
        }

        // The 0.45 s wait includes the 0.25 s grow, so the label stays at full size for about 0.2
        // s.
        yield return new WaitForSeconds(0.45f);

        LeanTween.moveLocalY(this.gameObject, loc_Y + DIS, 0.3f);
        LeanTween.alpha(GetComponent<RectTransform>(), 0, 0.3f);

        yield return new WaitForSeconds(0.3f);

        // Stops any running tweens before destroying the object; the 0.6 s trail coroutine has
        // already finished by the 0.75 s mark.
        LeanTween.cancel(this.gameObject);
        GameObject.Destroy(this.gameObject);
    }

    IEnumerator showTrailingBoom()
    {
        mTralling.Play();
        LeanTween.move(mTralling.gameObject, progressPos, 0.6f);
        yield return new WaitForSeconds(0.6f);
        mTralling.Stop();
    }
}
