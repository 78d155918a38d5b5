/*
 * Component exposing only a public integer Index, set per object.
 */
using UnityEngine;

public class RepairDrumNeedleColliderItem : MonoBehaviour
{
	public int Index;
}
