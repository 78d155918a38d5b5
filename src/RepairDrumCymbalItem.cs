/*
 * Freezes a cymbal clip at start and advances it one step per PlayAnimation call;
 * CheckAnimationFinish reports true once the clip has stopped.
 */
using ZenmeNia;
using UnityEngine;

public class RepairDrumCymbalItem : MonoBehaviour
{
	public Animation targetAnimation;

	private bool isPlaying;

	private int index;
	/// <summary>
	/// Step lengths in seconds, cycled by index: 0.133, 0.133, 0.467, then back to the first. Calls
	/// made during a step are ignored.
	/// </summary>
	private float[] animTimes = new float[]
	{
		0.133f,
		0.133f,
		0.467f,
	};

	private void Start()
	{
		targetAnimation.Play();
		targetAnimation["Take 001"].speed = 0;
	}

	public void PlayAnimation()
	{
		if (isPlaying)
		{
			return;
		}

		isPlaying = true;
		targetAnimation["Take 001"].speed = 1;
		StartCoroutine(CocoWait.WaitForTime(animTimes[index], () =>
		{
			isPlaying = false;
			targetAnimation["Take 001"].speed = 0;
			index += 1;
			if (index == animTimes.Length)
			{
				index = 0;
			}

			if (!targetAnimation.isPlaying)
			{
				Debug.LogError("finish");
			}
		}));
	}

	public bool CheckAnimationFinish()
	{
		if (!targetAnimation.isPlaying)
		{
			return true;
		}

		return false;
	}
}
