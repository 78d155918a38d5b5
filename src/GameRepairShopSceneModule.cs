/*
 * Binds GameRepairShopData for injection on init and unbinds it on cleanup.
 */
using ZenmeNia;

public class GameRepairShopSceneModule : CocoSceneModuleBase
{
	protected override void InitDatas()
	{
		base.InitDatas();
		Bind<GameRepairShopData>();
	}

	protected override void CleanDatas()
	{
		Unbind<GameRepairShopData>();
		base.CleanDatas();
	}
}
