/*
 * Holds shared bath-scene state: progress flags, the animation clip definitions for the character
 * and tools, and the signals through which the scene's parts notify one another.
 * GameBathAnimationData takes its standby, pose and sing clips from an instance fetched through
 * CocoRoot.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using Game;

public class GameBathData
{
    public int SoapCount = 0;
    public bool isSoap = false;
    public bool isShowerComplete = false;
    /// <summary>
    /// Each tool has a start, loop and end clip; the start and end clips play once, while the loop
    /// clip repeats.
    /// </summary>
    public CCAnimationData soapStartAni = new CCAnimationData("bathroom_soap_start", string.Empty, WrapMode.Once);
    public CCAnimationData soapLoopAni = new CCAnimationData("bathroom_soap_loop", string.Empty, WrapMode.Loop);
    public CCAnimationData soapEndAni = new CCAnimationData("bathroom_soap_end", string.Empty, WrapMode.Once);

    public CCAnimationData showerStartAni = new CCAnimationData("bathroom_shower_start", string.Empty, WrapMode.Once);
    public CCAnimationData showerLoopAni = new CCAnimationData("bathroom_shower_loop", string.Empty, WrapMode.Loop);
    public CCAnimationData showerEndAni = new CCAnimationData("bathroom_shower_end", string.Empty, WrapMode.Once);

    public CCAnimationData brushStartAni = new CCAnimationData("bathroom_brush_start", string.Empty, WrapMode.Once);
    public CCAnimationData brushLoopAni = new CCAnimationData("bathroom_brush_loop", string.Empty, WrapMode.Loop);
    public CCAnimationData brushEndAni = new CCAnimationData("bathroom_brush_end", string.Empty, WrapMode.Once);

    public CCAnimationData towelStartAni = new CCAnimationData("bathroom_towel_start", string.Empty, WrapMode.Once);
    public CCAnimationData towelLoopAni = new CCAnimationData("bathroom_towel_loop", string.Empty, WrapMode.Loop);
    public CCAnimationData towelEndAni = new CCAnimationData("bathroom_towel_end", string.Empty, WrapMode.Once);

    public CCAnimationData enterAni = new CCAnimationData("bathroom_enter", string.Empty, WrapMode.Once);

    /// <summary>
    /// du_standby is the only clip in GameBathAnimationData's standby list; the grumpy variants are
    /// not used there.
    /// </summary>
    public CCAnimationData standByAni = new CCAnimationData("du_standby", string.Empty, WrapMode.Once);
    public CCAnimationData standByInGrumpyAni = new CCAnimationData("du_grumpy_standby_in", string.Empty, WrapMode.Once);
    public CCAnimationData standByOutGrumpyAni = new CCAnimationData("du_grumpy_standby_out", string.Empty, WrapMode.Once);
    public CCAnimationData standByGrumpyAni = new CCAnimationData("du_grumpy_standby", string.Empty, WrapMode.Once);

    /// <summary>
    /// Returned in place of a pose when GameBathAnimationData.isPlaySing is set, which that class
    /// then clears.
    /// </summary>
    public CCAnimationData singAni = new CCAnimationData("bathroom_sing", string.Empty, WrapMode.Once);

    /// <summary>
    /// These four clips form GameBathAnimationData's pose pool in this order, so their indices 0 to
    /// 3 are what its no-repeat check compares.
    /// </summary>
    public CCAnimationData comPose01Ani = new CCAnimationData("du_pose01", string.Empty, WrapMode.Once);
    public CCAnimationData comPose02Ani = new CCAnimationData("du_pose02", string.Empty, WrapMode.Once);
    public CCAnimationData comPose03Ani = new CCAnimationData("du_pose03", string.Empty, WrapMode.Once);
    public CCAnimationData bathPoseAni = new CCAnimationData("bathroom_pose", string.Empty, WrapMode.Once);

    #region Signal
    /// <summary>
    /// Parameterless signals only announce that something happened; the typed ones below carry a
    /// BathItemId, GameObject, bool or string to their listeners.
    /// </summary>
    public Signal addWaterMatSignal = new Signal();
    public Signal addWaterAlphaSignal = new Signal();
    public Signal reduceWaterAlphaSignal=new Signal();
    public Signal addStainMatSignal = new Signal();
    public Signal addLeafSignal = new Signal();
    /// <summary>
    /// itemOnCompleteSignal and playToolAnimationSignal both carry a BathItemId, while
    /// stopToolAnimationSignal takes no argument.
    /// </summary>
    public Signal<BathItemId> itemOnCompleteSignal = new Signal<BathItemId>();
    public Signal<BathItemId> playToolAnimationSignal = new Signal<BathItemId>();
    public Signal stopToolAnimationSignal = new Signal();
    /// <summary>
    /// This list and the dictionary below start empty and sit alongside the signals rather than
    /// being sent through them.
    /// </summary>
    public List<string> washBearList = new List<string>();
    public Signal resetBubbleStateSignal = new Signal();
    public Signal<GameObject> playGlassAnimationSignal = new Signal<GameObject>();
    public Dictionary<string, List<BathItemId>> bearToUseBathItems = new Dictionary<string, List<BathItemId>>();
    public Signal setCompleteStateSignal = new Signal();
    public Signal<bool> countDownHandTipAfterFiveSecondsSignal = new Signal<bool>();
    public Signal showHandTipAfterFiveSecondsSignal = new Signal();
    public Signal<string> setRoleCompleteSignal = new Signal<string>();
    #endregion
}
