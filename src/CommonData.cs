using System.Collections.Generic;
using strange.extensions.signal.impl;
using Game;
using ZenmeNia;

/// <summary>
/// One button of a button list (a bear, a category): the group that handles it and its name.
/// </summary>
public class ComBtnData
{
	public string groupName;
	public string buttonName;
}

/// <summary>
/// The button lists and signals a scene with bear, category and item buttons shares with its
/// button views (Dressup, InstrumentShop, Bath). The bear buttons are the five roles, in button order.
/// </summary>
public class CommonData
{
	public List<ComBtnData> allBearBtnDataList = new List<ComBtnData> ();

	/// <summary>A bear or category button was chosen.</summary>
	public Signal<ComBtnData> comBtnSelectSignal = new Signal<ComBtnData> ();
	/// <summary>Gives its data to the category button just made.</summary>
	public Signal<ComBtnData> initComBtnDataSignal = new Signal<ComBtnData> ();
	/// <summary>Gives its item to the item button just made.</summary>
	public Signal<CocoRoleDressItemHolder> intItemBtnSignal = new Signal<CocoRoleDressItemHolder> ();
	/// <summary>The current bear changed: item buttons show what it wears.</summary>
	public Signal refresItemSignal = new Signal ();
	/// <summary>An item was put on, by item id.</summary>
	public Signal<string> playAnimByCategorySignal = new Signal<string> ();

	public CommonData ()
	{
		foreach (string pRoleId in new string[] { GameGlobalData.Cheer, GameGlobalData.Harmoney, GameGlobalData.Grumpy, GameGlobalData.Funshine, GameGlobalData.Share })
			allBearBtnDataList.Add (new ComBtnData { groupName = "Bear", buttonName = pRoleId });
	}
}
