/*
 * Creates a fresh DressupDatas and CommonData when data is initialised and binds each as a value.
 * Cleanup unbinds both before calling the base cleanup.
 */
using strange.extensions.command.impl;
using strange.extensions.mediation.impl;
using SplashTheme;
using DG.Tweening;
using TabTale;
using Game;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

public class DressupSceneModule : CocoSceneModuleBase
{
	protected override void InitDatas ()
	{
		base.InitDatas ();
		DressupDatas pDesspupDatas = new DressupDatas ();
		Bind<DressupDatas> ().ToValue (pDesspupDatas);

		CommonData pCommonData = new CommonData ();
		Bind<CommonData> ().ToValue (pCommonData);

	}

	protected override void CleanDatas ()
	{
		Unbind<DressupDatas> ();
		Unbind<CommonData> ();
		base.CleanDatas ();
	}
}
