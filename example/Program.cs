using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game from the root scene on save slot 0, then plays standard input: each line is
/// "frames [key or button names...] [mouse x y]", held for that many frames (see README). Besides
/// the game's log it prints "[host]" lines when the scene, the world map's progress, the painter's
/// mode, the painted zones or the hero's power change.
/// </summary>
static class Program
{
	static void Main()
	{
		RootScene.Register();
		WorldMapScene.Register();
		LevelScene.Register();
		Host.LoadFirstScene(RootScene.Name);
		RootScene.ChooseSlot(0);

		string line;
		bool quit = false;
		while (!quit && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			Host.ReleaseAll();
			for (int i = 1; i < words.Length; i++)
			{
				if (words[i] == "mouse") { Host.SetMouse(Number(words[++i]), Number(words[++i])); continue; }
				KeyCode key;
				if (char.IsLetter(words[i][0]) && Enum.TryParse(words[i], out key)) Host.HoldKey(key);
				else Host.HoldButton(words[i]);
			}
			for (int n = int.Parse(words[0]); n > 0 && !quit; n--)
			{
				Host.RunFrames(1);
				quit = Host.QuitRequested;
				Watch();
			}
		}
		Debug.Log("[host] frame " + Time.frameCount + ": " + (quit ? "the game quit" : "end of input, quitting"));
		Host.Quit();
		Debug.Log("[host] " + RootScene.SlotSummary());
	}

	static readonly Dictionary<string, string> s_Seen = new Dictionary<string, string>();

	static void Watch()
	{
		Watch("scene", SceneManager.GetActiveScene().name);
		MagiSave.WorldMapData map = MagiSave.Single ? MagiSave.Single.GameData.WorldMapData : null;
		Watch("world map save", map == null ? null : "completed [" + string.Join(", ", map.CompletWaypoints) + "], unlocked [" + string.Join(", ", map.UnlockedWaypoints) + "]");
		MagiPainter2 painter = MagiPainter2.Single;
		Watch("mode", painter ? (painter.IsPaintActive ? "paint: the player places power zones" : "action: the hero runs") : null);
		Watch("painted zones", painter ? MagiPowerZone.Painted.Count + " [" + string.Join(", ", MagiPowerZone.Painted.Select(z => z.Power + " at " + (Vector2)z.transform.position)) + "]" : null);
		MagiHero hero = MagiHero.Single;
		Watch("hero in zone", hero && hero.CurrentPowerAtPosition != MagiPower.None ? hero.CurrentPowerAtPosition.ToString() : null);
		Watch("hero power sound", hero && hero.audioPower2d && hero.audioPower2d.isPlaying ? hero.audioPower2d.clip.name : null);
	}

	static void Watch(string what, string value)
	{
		string old;
		if (s_Seen.TryGetValue(what, out old) && old == value) return;
		s_Seen[what] = value;
		if (value != null) Debug.Log("[host] frame " + Time.frameCount + ": " + what + " " + value);
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
