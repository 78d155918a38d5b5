/*
 * Per-bear display and asset data that GameCollectionData builds once at startup: asset paths,
 * positions, pose, optional extra item and the owned count.
 */
using UnityEngine;
using LitJson;

namespace Game
{
	public class CollectItemData 
	{
		public int index;
		
		public int count;
		
		public string modelPath;
		public string greyMatPath;

		public string bearName;
		public string matPath01;
		public string matPath02;
		
		public Vector3 modelPos;
		public Vector3 bearEndPos;
		
		public Vector3 countUIPos;

		public int poseIndex;
		
		public string bearOtherItem;
		public bool bearOtherItemIsDressID;
	}
	
}
