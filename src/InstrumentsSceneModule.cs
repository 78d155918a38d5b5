/*
 * Scene module that binds new CommonData and InstrumentsData values on init and unbinds both
 * before the base cleanup.
 */
using ZenmeNia;

public class InstrumentsSceneModule : CocoSceneModuleBase
{
	protected override void InitDatas ()
	{
		base.InitDatas ();
		CommonData _common = new CommonData ();
		Bind<CommonData> ().ToValue (_common);

		InstrumentsData _instrament = new InstrumentsData ();
		Bind<InstrumentsData> ().ToValue (_instrament);

	}
				
	protected override void CleanDatas ()
	{
		Unbind<CommonData> ();
		Unbind<InstrumentsData> ();
		base.CleanDatas ();
	}
}
