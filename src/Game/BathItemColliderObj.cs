/*
 * Tags a collider with the bath item id that drag probes match against.
 */
using UnityEngine;

namespace Game {
	public class BathItemColliderObj : MonoBehaviour {
		public BathItemId itemId;
	}
}
