/*
 * Chooses the character's next idle animation, alternating a standby clip with pose clips and an
 * occasional one-off sing clip. The constructor reads clip definitions from the shared
 * GameBathData instance. GetNextAnimData then returns two standby picks between each pose slot,
 * and getRandomIndex keeps the same pose from coming up twice in a row. SetPoseEnable(false)
 * limits output to standby only.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameBathAnimationData : ISceneAnimationData
{

    private List<CCAnimationData> m_basicData;
    private List<CCAnimationData> m_PoseData;
    /// <summary>
    /// Standby picks left before the next pose slot; starting at 0 makes the first call return a
    /// pose, after which the values 2, 1 and 0 give two standbys before the next pose.
    /// </summary>
    private int random_count;
    public bool isPlaySing;
    private GameBathData data;
    private bool m_PoseEnable = true;
    private int oldIndex = -1;

    public GameBathAnimationData() 
    {
        data = CocoPlay.CocoRoot.GetInstance<GameBathData>();
        
        if (data == null)
        {
            return;
        }

        m_basicData = new List<CCAnimationData>() { data.standByAni };
        m_PoseData = new List<CCAnimationData>() { data.comPose01Ani, data.comPose02Ani, data.comPose03Ani,data.bathPoseAni };
    }

    /// <summary>
    /// 获取下一个动画数据
    /// </summary>
    /// <returns></returns>
    public CCAnimationData GetNextAnimData()
    {
        int n;
        if (!m_PoseEnable)
        {
            n = Random.Range(0, m_basicData.Count);
            return m_basicData[n];
        }

        if (random_count <= 0)
        {
            random_count = 2;
            if (isPlaySing)
            {
                isPlaySing = false;
                return data.singAni;
            }

            n = getRandomIndex();
            return m_PoseData[n];           
        }
        
        random_count--;
        n = Random.Range(0, m_basicData.Count);

        return m_basicData[n];
    }

    private int getRandomIndex()
    {
        int n = Random.Range(0, m_PoseData.Count);
        if (n != oldIndex)
        {
            oldIndex = n;
            return n;
        }

        return getRandomIndex();
    }

    #region implemented abstract members of ISceneAnimationData

    public void SetPoseEnable(bool enable)
    {
        m_PoseEnable = enable;
    }

    #endregion
}
