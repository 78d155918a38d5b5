/*
 * Supplies the grumpy bear's idle animation sequence from GameBathData. With poses enabled, each
 * call returns the next clip from a four-step standby list. When that list is empty it is
 * refilled, and the call returns a one-off sing clip or a random pose that is never the same as
 * the last one. With poses disabled, only the basic standby clip is returned.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenmeNia;

public class GameGrumpyBathAnimationData : ISceneAnimationData {
	List<CCAnimationData> m_basicData = null;
	List<CCAnimationData> m_PoseData = null;
	private int random_count = 0;
	private bool m_PoseEnable = true;
	private int oldIndex = -1;
	public bool isPlaySing = false;
	private GameBathData data = null;
	private List<CCAnimationData> playList;

	public GameGrumpyBathAnimationData(){
		data = CocoRoot.GetInstance<GameBathData> ();
		// Without bath data, the lists stay null.
		if (data == null) {
			return;
		}
		m_basicData = new List<CCAnimationData> () { data.standByGrumpyAni };
		m_PoseData = new List<CCAnimationData> () { data.comPose01Ani, data.comPose02Ani, data.comPose03Ani, data.bathPoseAni };
		playList = new List<CCAnimationData> ();
	}

	public CCAnimationData GetNextAnimData ()
	{
		if (!m_PoseEnable) {
			int index = Random.Range (0, m_basicData.Count);
			return m_basicData [index];
		}
		if (playList.Count == 0) {
			InitStandbyList ();
			if (isPlaySing) {
				isPlaySing = false;
				return data.singAni;
			}
			var randomIndex = getRandomIndex ();
			return m_PoseData [randomIndex];
		}
		CCAnimationData anim = playList [0];
		playList.RemoveAt (0);
		return anim;
	}

	public void InitStandbyList(){
		playList.Clear ();
		playList.Add (data.standByInGrumpyAni);
		playList.Add (data.standByGrumpyAni);
		playList.Add (data.standByGrumpyAni);
		playList.Add (data.standByOutGrumpyAni);

	}

	public void InitNoInStandbyList(){
		playList.Clear ();
		playList.Add (data.standByGrumpyAni);
		playList.Add (data.standByOutGrumpyAni);
	}

	int getRandomIndex ()
	{
		int randomIndex = Random.Range (0, m_PoseData.Count);
		// Redraws until the index differs from the previous pick; with four poses, drawing index 2
		// twice in a row triggers another draw.
		if (randomIndex != oldIndex) {
			oldIndex = randomIndex;
			return randomIndex;
		}
		return getRandomIndex ();
	}

	public void SetPoseEnable (bool enable)
	{
		m_PoseEnable = enable;
	}
}
