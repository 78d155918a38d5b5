/*
 * Instrument invitation popup: on start it shows the icon of a random dress item from one of five
 * instrument categories of the "Cheer" role's common scene. It closes through ClosePopupView or
 * the close button, which also logs an event.
 */
using UnityEngine;
using ZenmeNia;
using Game;
using TabTale;
using UnityEngine.UI;
using System;


public class MapLimitShowPopup : CocoGenericPopupBase
{
    public Image insImage;

    [Inject]
    public CocoAssetControl cocoAssetControl { get; set;}

    protected override void Start()
    {
        base.Start();

        string[] types = { "drums", "guitar", "piano", "singing", "trumpet" };
        var holder = cocoAssetControl.ConfigHolder.GetRoleDressHolder("Cheer").GetSceneHolder("common").CategoryItemHolderDic;
        string keyTypeName = types[UnityEngine.Random.Range(0, types.Length)];
        var holderList = holder[keyTypeName];
        // Integer Range excludes its upper bound, so both picks, first a category and then an item
        // in it, index inside the array and list.
        ZenmeNia.CocoRoleDressItemHolder randomHolder = holderList[UnityEngine.Random.Range(0, holderList.Count)];
        randomHolder.LinkedDressItemHolder.LoadIconImage(insImage, true);
    }

    public void ClosePopupView()
    {
        CloseBtnClick();
    }

    protected override void OnButtonClickWithButtonId(Game.CocoUIButtonID buttonID)
    {
        switch (buttonID)
        {
            case CocoUIButtonID.Popup_Close:
                // Only the close button logs this event; ClosePopupView closes without it.
                CocoFlurry.LogEvent("Instrument_Invite_PopUp_Closed");
                CloseBtnClick();
                break;
        }
    }
}
