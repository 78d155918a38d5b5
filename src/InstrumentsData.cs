using System.Collections.Generic;
using strange.extensions.signal.impl;
using ZenmeNia;

/// <summary>
/// The instrument shop's data: one category button per instrument kind, and the signals of its
/// item buttons. The animator paths of an instrument are GameShowData's.
/// </summary>
public class InstrumentsData
{
	public List<ComBtnData> allInstrumentDataList = new List<ComBtnData> ();

	/// <summary>An item button gave its instrument to the current bear.</summary>
	public Signal<CocoDressItemHolder> addInstrumentSignal = new Signal<CocoDressItemHolder> ();
	/// <summary>An item button was clicked, by item id.</summary>
	public Signal<string> itemClickedSignal = new Signal<string> ();

	public InstrumentsData ()
	{
		foreach (string pCategory in new string[] { "guitar", "piano", "drums", "singing", "trumpet" })
			allInstrumentDataList.Add (new ComBtnData { groupName = "Instruments", buttonName = pCategory });
	}
}
