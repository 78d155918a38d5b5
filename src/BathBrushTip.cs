/*
 * Plays a pulsing hint: OpenTip restarts a coroutine that moves the arrow out and back, with each
 * leg taking moveTime. CloseTip stops the coroutine, cancels the tweens and hides both objects.
 */
using UnityEngine;
using System.Collections;
using TabTale;

public class BathBrushTip : MonoBehaviour {
	public GameObject circleObj;
	public GameObject arrowObj;
	public float moveTime = 0.5f;
	public int loopCount = 6;
	public Vector3 targetArrowPos = new Vector3(0,58,0);
	private Vector3 initPos;
	private Coroutine tipCoroutine;
	void Start () {
		circleObj.SetActive (false);
		arrowObj.SetActive (false);
		// The arrow's start position is captured once, and OpenTip resets the arrow to it so a
		// restarted hint begins from rest.
		initPos = arrowObj.transform.localPosition;
	}

	public void OpenTip()
	{
		if (circleObj == null || arrowObj == null) {
			return;
		}
		arrowObj.SetActive (true);
		arrowObj.transform.localPosition = initPos;
		if (tipCoroutine != null) {
			StopCoroutine (tipCoroutine);
		}
		tipCoroutine = StartCoroutine (StartTip ());
	}

	IEnumerator StartTip(){
		int i = 0;
		while (i < loopCount) {
			// Even i moves the arrow out with the circle shown, and odd i moves it back with the
			// circle hidden. The default loopCount of 6 at 0.5 s gives three out-and-back cycles
			// over 3 seconds.
			if ((i+1)%2 == 1) {
				circleObj.SetActive (true);
				LeanTween.moveLocal(arrowObj,targetArrowPos,moveTime);
			} else {
				circleObj.SetActive (false);
				LeanTween.moveLocal(arrowObj,initPos,moveTime);
			}
			yield return new WaitForSeconds(moveTime);
			i++;
		}

		CloseTip ();
	}

	public void CloseTip(){
		if (tipCoroutine != null) {
			StopCoroutine (tipCoroutine);
		}
		LeanTween.cancel (arrowObj);
		circleObj.SetActive (false);
		arrowObj.SetActive (false);
	}
}
