/*
 * Moves the object out to targetArrowPos and back to initPos each time it is enabled, then hides
 * it. OnEnable stops any earlier run and snaps the object to initPos. StartTip then issues one
 * LeanTween move per step and waits moveTime between steps.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class ArrowTip : MonoBehaviour {

    public float moveTime = 0.5f;

    public Vector3 initPos = Vector3.zero;

    public Vector3 targetArrowPos = new Vector3(0f, 58f, 0f);

    public int loopCount = 6;

    private Coroutine tipCoroutine;

    void OnEnable () {

        if (tipCoroutine != null)
        {
            StopCoroutine(tipCoroutine);
        }

        gameObject.transform.localPosition = initPos;

        tipCoroutine = StartCoroutine(StartTip());
	}

    IEnumerator StartTip()
    {
        for (int i = 0; i < loopCount; i += 1)
        {
            // Even i moves out and odd i moves back. With loopCount 6 the arrow makes three round
            // trips over 3 seconds (6 × 0.5) and ends at initPos; an odd count would leave it at
            // the target.
            if ((i + 1) % 2 == 1)
            {
                LeanTween.moveLocal(gameObject, targetArrowPos, moveTime);
            }
            else
            {
                LeanTween.moveLocal(gameObject, initPos, moveTime);
            }

            yield return new WaitForSeconds(moveTime);
        }

        CloseTip();
    }

    public void CloseTip ()
    {
        if (tipCoroutine != null)
        {
            StopCoroutine(tipCoroutine);
        }
        
        // Cancels any tween still running, so a tween cannot keep moving the hidden object.
        LeanTween.cancel(gameObject);

        gameObject.SetActive(false);
    }

}
