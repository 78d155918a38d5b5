/*
 * Chooses the repair-shop character animation from the shared GameRepairShopData. It returns the
 * looping grumpy clip until isFinish is set and the pose clip after that. Each list holds one
 * clip, so the random index is always 0.
 */
using System;
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;

public class GameRepairShopAnimationData : ISceneAnimationData
{
	List<CCAnimationData> m_basicData;
	List<CCAnimationData> m_FinishData;
	GameRepairShopData data;
	bool m_PoseEnable;

	public GameRepairShopAnimationData () {

		data = CocoRoot.GetInstance<GameRepairShopData> ();
		if (data == null) 
		{
			// With no registered instance the lists stay null.
			return;
		}

		m_basicData = new List<CCAnimationData> () {data.exclusiveAni};
		m_FinishData = new List<CCAnimationData> () {data.comPose01Ani};
	}

	public CCAnimationData GetNextAnimData () {
		if (data.isFinish) {
			int random = UnityEngine.Random.Range (0, m_FinishData.Count);
			return m_FinishData[random];
		}

		int randomNormalIndex = UnityEngine.Random.Range (0, m_basicData.Count);
		return m_basicData[randomNormalIndex];
	}
		

	public void SetPoseEnable (bool enable) {
		m_PoseEnable = enable;

	}

}
