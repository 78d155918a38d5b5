/*
 * Holds the repair shop's shared state in one instance: the finish flag, the signals its parts
 * exchange, the active tip objects and the clip definitions played on the character.
 */
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.signal.impl;

using Game;

public class GameRepairShopData
{
    /// <summary>
    /// GameRepairShopAnimationData reads this flag to switch from the grumpy loop to the finish
    /// pose.
    /// </summary>
    public bool isFinish = false;

    public int lastRandomLineCount;

	public Signal<RepairShopItemId> enterRoomSignal = new Signal<RepairShopItemId> ();

	public Signal leaveRoomSinal = new Signal ();

	public Signal setPianoItemStateSignal = new Signal ();

	public Signal<GameObject> removeItemSignal = new Signal<GameObject> ();

    public Signal<RepairShopItemId> repairFinishSignal = new Signal<RepairShopItemId>();

    public Signal<PianoItem> openPianoTipSignal = new Signal<PianoItem>();

    public Signal<PianoItem> openPianoHandTipSignal = new Signal<PianoItem>();

    public Signal stopPianoTipSignal = new Signal();

    public Signal<RepairShopItemId, bool> setToolPanelSignal = new Signal<RepairShopItemId, bool>();

    public Signal<RepairShopItemId, string> onToolFinishSignal = new Signal<RepairShopItemId, string>();
    
    public Signal hideItemTipSignal = new Signal ();

    public Signal playGuitarFuseAudio = new Signal ();

    public List<GameObject> tipList = new List<GameObject>();

    /// <summary>
    /// Only exclusiveAni loops; every other clip here plays once. Each clip is built from a name,
    /// an empty second string and a wrap mode.
    /// </summary>
    public CCAnimationData exclusiveAni = new CCAnimationData("exclusive_grumpy_1", string.Empty, WrapMode.Loop);

    public CCAnimationData comPose01Ani = new CCAnimationData("common_pose01", string.Empty, WrapMode.Once);

    public CCAnimationData comPose02Ani = new CCAnimationData("common_pose02", string.Empty, WrapMode.Once);

    public CCAnimationData comPose03Ani = new CCAnimationData("common_pose03", string.Empty, WrapMode.Once);

    public CCAnimationData enterIdleAni = new CCAnimationData("du_in0", string.Empty, WrapMode.Once);

    public CCAnimationData enterAni = new CCAnimationData("du_in", string.Empty, WrapMode.Once);

    public CCAnimationData outAni = new CCAnimationData("du_out", string.Empty, WrapMode.Once);
}
