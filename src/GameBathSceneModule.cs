/*
 * Binds a new CommonData and GameBathData when the bath scene module initialises its data, and
 * unbinds both before base cleanup, so each scene entry starts with new state.
 */
using UnityEngine;
using ZenmeNia;

public class GameBathSceneModule : CocoSceneModuleBase
{
	#region implemented abstract members of CocoModuleBase
	protected override void InitDatas ()
	{
		base.InitDatas ();
		var data = new CommonData ();
		this.Bind<CommonData>().ToValue(data);
		var bathData = new GameBathData ();
		this.Bind<GameBathData>().ToValue(bathData);
	}

	protected override void CleanDatas ()
	{
		this.Unbind<CommonData>();
		this.Unbind<GameBathData>();
		base.CleanDatas ();
	}
	#endregion
	
}
