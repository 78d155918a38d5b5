/*
 * Registers the game's sound table by overriding InitAudioDatas, which maps each audio ID to an
 * array of clip names for the base audio data class to use. The IDs cover button clicks, the popup
 * sound and the cover, map and activity scene music.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using CocoPlay;
using strange.extensions.signal.impl;
using LitJson;
using TabTale;

namespace Game
{ 
	public class GameAudioData : CocoAudioBaseData
	{
		public override void InitAudioDatas()
		{
			// Button_Normal and Button_Click_01 map to the same clip, so either ID plays the same
			// sound.
			AddAudioData(CocoAudioID.Button_Normal, new string[] { "button_click_01" });
			AddAudioData(CocoAudioID.Button_Click_01, new string[] { "button_click_01" });
			AddAudioData(CocoAudioID.Button_Click_02, new string[] { "button_click_02" });
			AddAudioData(CocoAudioID.Button_Click_03, new string[] { "button_click_03" });
			AddAudioData(CocoAudioID.Button_Click_06, new string[] { "button_click_06" });
			AddAudioData(CocoAudioID.ShowPopup, new string[] { "button_click_12_popupshow" });
			AddAudioData(CocoAudioID.CoverPage, new string[] { "care_bears_cover_music" });
			AddAudioData(CocoAudioID.Map, new string[] { "care_bears_map_music_shorter" });
			AddAudioData(CocoAudioID.NormalScene, new string[] { "care_bear_activities_music" });
			
		}
	}
}
