/*
 * Brush tool that removes leaves from the current bear's head. For each role name it builds a set
 * of leaf objects on the head bone once, each carrying a random thorn, and maps each leaf's
 * collider to a hint object in tipObjs. Switching back to a known role reuses the stored leaves.
 * Pressing shows the hint arrows and a hand tip at a random leaf, and dragging over a leaf's
 * collider knocks that leaf off with a tween, particles and sound. Clearing the last leaf
 * completes the item as in the base class.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using System.Linq;

namespace Game {
	public class BathBrushButton : BathBasicItemButton {
		public GameObject[] tipObjs;
		public GameObject particlePerfab;
		public Transform particleParent;
		/// <summary>
		/// Maps each leaf collider still on the head to its hint. Entries are removed as leaves are
		/// brushed off, so press and release affect only the remaining hints.
		/// </summary>
		Dictionary<BathItemColliderObj,GameObject> tipDic;

		/// <summary>
		/// Leaves are stored per role name, so a bear keeps its remaining leaves across role
		/// switches. All of them are destroyed in RemoveListeners.
		/// </summary>
		public Dictionary<string,List<GameObject>> bearLeafObjDic;
		List<GameObject> itemChilds;
		string[] bathLeafPath = new string[] {
			"Prop/Bath_Leaf_01",
			"Prop/Bath_Leaf_02",
			"Prop/Bath_Leaf_03",
			"Prop/Bath_Leaf_04",
			"Prop/Bath_Leaf_05",
			"Prop/Bath_Leaf_06" };
		string[] bathLeaf = new string[] {"Prop/thorn_001","Prop/thorn_002","Prop/thorn_003","Prop/thorn_004"}; 
		bool isCanPlayAudio = false;
		bool isPlayingAudio = false;

		protected override void AddListeners ()
		{
			base.AddListeners ();
			bearLeafObjDic = new Dictionary<string, List<GameObject>>( );
			tipDic = new Dictionary<BathItemColliderObj, GameObject> ();
			bathData.addLeafSignal.AddListener (GenerateLeafObj);
			// Builds leaves for the role present at start, and addLeafSignal triggers the same for
			// later roles.
			GenerateLeafObj ();
		}

		protected override void RemoveListeners ()
		{
			bathData.addLeafSignal.RemoveListener (GenerateLeafObj);
			foreach (string key in bearLeafObjDic.Keys) {
				foreach (GameObject gameObj in bearLeafObjDic[key]) {
					if (gameObj != null) {
						Destroy (gameObj);
					}
				}
			}
			base.RemoveListeners ();
		}

		void GenerateLeafObj ()
		{
			StartCoroutine (AddLeafObj ());
		}

		IEnumerator AddLeafObj ()
		{
			// Waits frame by frame until a role is set.
			while(roleControl.CurRole == null){
				yield return new WaitForEndOfFrame();
			}

			// A fresh map is built on every call, and known roles rebuild it from their stored
			// leaves in SetLeafTip.
			tipDic = new Dictionary<BathItemColliderObj, GameObject> ();
			List<int> leafNamesIndex = new List<int> ();
			var headBone = roleControl.CurRole.Body.GetBone (CocoRoleBoneID.Head);
			if (bearLeafObjDic.Keys.Contains (roleControl.CurRole.name)) {
				itemChilds = bearLeafObjDic [roleControl.CurRole.name];
				SetLeafTip ();
				yield break;
			}
			if ( headBone == null) {
				yield break;
			}
			if (bathLeafPath.Length <= 0) {
				yield break;
			}

			// Two distinct slot indexes are picked to stay empty, so six slots yield four leaves.
			// Each of those four leaves gets a distinct thorn, so the four thorn prefabs are each
			// used once, in random order.
			var randomLeafIndexList = new List<int> ();
			randomLeafIndexList.Add (Random.Range (0, bathLeafPath.Length));
			var randomIndex = Random.Range (0, bathLeafPath.Length);
			while (randomLeafIndexList.Contains (randomIndex)) {
				randomIndex = Random.Range (0, bathLeafPath.Length);
			}
			randomLeafIndexList.Add (randomIndex);
			itemChilds = new List<GameObject> ();
			for (int i = 0; i < bathLeafPath.Length; i++) {
				if (randomLeafIndexList.Contains (i)) {
					continue;
				}

				var random = Random.Range (0, 4);
				while(leafNamesIndex.Contains(random)){
					random = Random.Range (0, 4);
				}
				leafNamesIndex.Add(random);
				// The leaf prefab goes under the head bone and the thorn under the leaf's first
				// child. The collider found in the leaf is keyed to the hint with the same slot
				// index.
				var leafParent = CocoLoad.Instantiate (bathLeafPath [i], headBone, CocoLoad.TransStayOption.Non);
				itemChilds.Add (leafParent);
				CocoLoad.Instantiate (bathLeaf [random], leafParent.transform.GetChild (0), CocoLoad.TransStayOption.Non);
				tipDic.Add (leafParent.GetComponentInChildren<BathItemColliderObj> (), tipObjs [i]);
			}
			bearLeafObjDic.Add (roleControl.CurRole.name, itemChilds);
		}

		void SetLeafTip ()
		{
			// Recovers each leaf's slot from the digit in its object name, e.g. a name containing
			// '3' selects tipObjs[2]. A later digit check overrides an earlier match.
			for (int i = 0; i < itemChilds.Count; i++) {
				int index = -1;
				if (itemChilds [i].name.Contains ("1")) {
					index = 0;
				}
				if (itemChilds [i].name.Contains ("2")) {
					index = 1;
				}
				if (itemChilds [i].name.Contains ("3")) {
					index = 2;
				}
				if (itemChilds [i].name.Contains ("4")) {
					index = 3;
				}
				if (itemChilds [i].name.Contains ("5")) {
					index = 4;
				}
				if (itemChilds [i].name.Contains ("6")) {
					index = 5;
				}
				tipDic.Add (itemChilds [i].GetComponentInChildren<BathItemColliderObj> (), tipObjs [index]);
			}
		}

		protected override void OnButtonPress (bool press)
		{
			base.OnButtonPress (press);
			if (press) {
				if (!isCanDragItem) {
					isCanDragItem = true;
				}
				if (itemChilds.Count <= 0) {
					return;
				}
				// The hand tip points at a random remaining leaf, converted through screen space
				// into UI camera space, and every remaining hint starts pulsing.
				var index = Random.Range (0, itemChilds.Count);
				var adjustScreenPos = Camera.main.WorldToScreenPoint (itemChilds [index].transform.GetChild (0).position);
				var tipPos = CocoMainController.UICamera.ScreenToWorldPoint (adjustScreenPos);
				CommonHandTip.showComHandTipSignal.Dispatch (1, false, transform.position, tipPos);
				foreach (GameObject tipObj in tipDic.Values) {
					tipObj.GetComponent<BathBrushTip> ().OpenTip ();
				}
			} else {
				CommonHandTip.hideComHandTipSignal.Dispatch (1);
				foreach (GameObject tipObj in tipDic.Values) {
					tipObj.GetComponent<BathBrushTip> ().CloseTip ();
				}
			}
		}

		protected override void OnCCDragMove (UnityEngine.EventSystems.PointerEventData eventData)
		{
			// After completion, drags do nothing until the next press re-enables them.
			if (!isCanDragItem) {
				return;
			}
			base.OnCCDragMove (eventData);
			List<BathItemColliderObj> colliderList = CCCollider.GetComponents<BathItemColliderObj> (Camera.main, CCTool.GetUIToScreenPos (m_DragTrans.position + offset));
			foreach (BathItemColliderObj tempColliderObj in colliderList) {
				// The collider sits two levels under the leaf root, and the hit counts only if
				// that root is still among this bear's leaves.
				if (tempColliderObj.itemId == itemId && itemChilds.Contains (tempColliderObj.transform.parent.parent.gameObject)) {
					foreach (GameObject tipObj in tipDic.Values) {
						tipObj.GetComponent<BathBrushTip> ().CloseTip ();
					}
					if (tipDic.Keys.Contains (tempColliderObj)) {
						tipDic.Remove (tempColliderObj);
					}
					CommonHandTip.hideComHandTipSignal.Dispatch (1);
					CocoAudio.PlaySound ("button_click_02");
					var leafParent = tempColliderObj.transform.parent.parent.gameObject;
					// The leaf is detached from the head, tweened 10 units along z and down 10
					// along y, and destroyed after 2 seconds. The break below limits each move to
					// one leaf.
					leafParent.transform.SetParent (null);
					CCAction.MoveZ (leafParent, leafParent.transform.position.z + 10, 150);
					CCAction.MoveY (leafParent, leafParent.transform.position.y - 10, 150);
					itemChilds.Remove (leafParent);
					Destroy (leafParent, 2);
					PlayParticle ();
					// Brushing off the last leaf runs the base completion steps inside the drag.
					if (itemChilds.Count == 0) {
						finishParticle.Play ();
						CocoAudio.PlaySound ("button_click_05");
						if (!completeObj.activeSelf) {
							isCanDragItem = false;
							CompleteItem ();
							OnCCDragEnd (eventData);
							isFinish = true;
						}
					}
					break;
				}
			}

			isCanPlayAudio = false;
			//播放音效
			foreach (BathItemColliderObj tempColliderObj in colliderList) {
				if (tempColliderObj.itemId == BathItemId.Body) {
					// The brushing sound starts while the tool is over the body and no clip is
					// playing on this object's AudioSource.
					if (GetComponent<AudioSource> () == null || !GetComponent<AudioSource> ().isPlaying) {
						CocoAudio.PlayOnTarget(this.gameObject,"button_bush_01",false);
					}
				}
			}
		}

		void PlayParticle ()
		{
			// Spawns the particle prefab at the brush position under particleParent at unit scale.
			GameObject effectObj = GameObject.Instantiate (particlePerfab);
			effectObj.transform.SetParent (particleParent);
			effectObj.transform.position = m_DragTrans.position;
			effectObj.transform.localScale = Vector3.one;
		}
	}
}
