/*
 * Marks a broken guitar string; brokenIndex selects its broken and bent objects.
 */
using UnityEngine;


	public class RepairGuitarBrokenLineItem : MonoBehaviour {
		public int brokenIndex;
	}
