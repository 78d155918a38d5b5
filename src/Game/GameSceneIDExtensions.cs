/*
 * Converts TallenorSceneID values to strings in two ways and converts a name back to an ID.
 * GetSceneName knows only CoverPage and Map, while GetFlurrySceneName labels many more scenes.
 * GetSceneID reverses GetSceneName, so only those two scenes round-trip by name.
 */
using UnityEngine;
using System;

namespace Game
{
	public static class GameSceneIDExtensions
	{
		public static string GetSceneName(this TallenorSceneID ID)
		{
			switch (ID)
			{
			case TallenorSceneID.CoverPage:
				return "CoverPage";
			case TallenorSceneID.Map:
				return "Map";
			default:
				// Every other ID gets the literal text "null", not a null reference.
				return "null";
			}
		}

		public static string GetFlurrySceneName(this TallenorSceneID ID)
		{
			// IDs without a case below, such as None, keep this "Map" label.
			string name = "Map";
			switch (ID)
			{
			case TallenorSceneID.Show:
				name = "Music show";
				break;
			case TallenorSceneID.CoverPage:
				name = "Cover";
				break;
			case TallenorSceneID.Photo:
				name = "Photobooth";
				break;
			case TallenorSceneID.Dressup:
				name = "Dressing room";
				break;
			case TallenorSceneID.RecordingStudio:
				name = "Recording studio";
				break;
			case TallenorSceneID.Coloring:
				name = "Coloring pages";
				break;
			case TallenorSceneID.Learn:
				name = "Learn to play";
				break;
			case TallenorSceneID.Map:
				name = "Map";
				break;
			case TallenorSceneID.FixInstrument:
				name = "Fix instrument";
				break;	
			case TallenorSceneID.Bath:
				name = "Bath";
				break;
			case TallenorSceneID.Collection:
				name = "Collection";
				break;
			case TallenorSceneID.InstrumentShop:
				name = "Instrument shop";
				break;
			}
			return name;
		}

		public static TallenorSceneID GetSceneID(string sceneName)
		{
			foreach (TallenorSceneID ID in Enum.GetValues(typeof(TallenorSceneID)))
			{
				// The comparison ignores case, so "map" matches Map. The input "null" matches the
				// first unmapped ID in enum value order.
				if (ID.GetSceneName().ToLower() == sceneName.ToLower())
				{
					return ID;
				}
			}
			// Reached only when no ID's name matches.
			return TallenorSceneID.None;
		}
	}
}
