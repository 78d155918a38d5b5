/*
 * Shared coloring state: a flag for swapping the cursor to the current sprite, plus StrangeIoC
 * signals for resetting, undoing, drag and line modes, and button refresh.
 */
using strange.extensions.signal.impl;
using UnityEngine;

public class GameColoringData
{
    public bool isChangeCursorToCurrentSprite = true; 
    public Signal resetRrawStateSignal = new Signal();
    public Signal resetRrawStateTweenTimeSignal = new Signal();
    public Signal undoDrawStateSignal = new Signal();
    /// <summary>
    /// Carries a bool, so one signal can switch drag mode on or off.
    /// </summary>
    public Signal<bool> setDragStateSignal = new Signal<bool>();
    public Signal<bool> setLineStateSignal = new Signal<bool>();
    public Signal refreshBtnSignal = new  Signal();
    
}
