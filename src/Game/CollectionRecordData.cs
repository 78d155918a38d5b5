/*
 * Persisted collection progress: Save turns every public field into JSON and stores it under
 * GameCollectionData.KEY_COLLECTION, where GameCollectionData reads it back when it is first
 * created.
 */
using System.Collections.Generic;
using TallenorPlay;
using LitJson;
using UnityEngine;

namespace Game
{
	public class CollectionRecordData
	{
		public bool isShowedFull = false;

		/// <summary>
		/// One owned count per bear index, read and overwritten by GameCollectionData through its
		/// index-based methods.
		/// </summary>
		public int[] recordList = TallenorData.CreateArray<int>(15, 0);

		public int addIndex = -1;

		public List<bool> bearRandom =new List<bool>(new bool[] { false, true, false });


		
		public void Save()
		{
			GameRecordStateModel stateModel = TallenorRoot.GetInstance<GameRecordStateModel>();
			stateModel.SetData(GameCollectionData.KEY_COLLECTION, JsonMapper.ToJson(this));
		}
	}
}
