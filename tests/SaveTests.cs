/*
 * Covers the save manager. It tests slot files written under DataPath, loading and deleting slots,
 * and the config and achievement files that are written on quit and read back on the next start.
 * It also covers the play timer, counting of collectibles and clues, and the refusal of slot files
 * that hold foreign types. SaveRig.Managers puts the level, music and save components on one
 * Managers object, and SaveTests.Root loads it and steps a frame before each test uses
 * MagiSave.Single.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Collected = MagiCollectibles.CollectiblesData;

/// <summary>The root scene's managers as the save, achievement and music jobs need them.</summary>
static class SaveRig
{
	/// <summary>
	/// Groups left null are replaced by empty objects so the music manager has one for each
	/// reference. The world, cinematic and auto-scroll lists start empty.
	/// </summary>
	public static GameObject Managers(MagiLevelState onStart = MagiLevelState.None, GameObject mainMenu = null, GameObject worldMap = null)
	{
		new GameObject("TransitionCamera").AddComponent<TransitionCamera>();
		var go = new GameObject("Managers");
		go.AddComponent<MagiManageLevels>().Set("m_StateOnStart", onStart).Set("m_MainMenu", "MainMenu").Set("m_WorldMapName", "WorldMap");
		var music = go.AddComponent<MagiManageMusic>();
		music.m_musicMixer = new AudioMixer();
		music.m_sfxMixer = new AudioMixer();
		music.m_MainMenuMusic = mainMenu ?? new GameObject("MainMenuMusic");
		music.m_WorldMapMusic = worldMap ?? new GameObject("WorldMapMusic");
		music.m_WorldsMusic = new GameObject[0];
		music.m_Cinematics = new GameObject[0];
		music.m_AutoScrolls = new GameObject[0];
		go.AddComponent<MagiSave>();
		return go;
	}
}

[Serializable]
public class ForeignSave { public int X = 1; }

public class SaveTests : GameTest
{
	static MagiSave Save => MagiSave.Single;

	static void Root(Action more = null)
	{
		LoadScene("root", () => { SaveRig.Managers(); more?.Invoke(); });
		Frames(1);
	}

	[Fact]
	public void Saves()
	{
		Root();
		Assert.True(MagiSave.IsSlotFree(2));
		// With no slot selected yet, SaveSlot writes no slot file.
		Save.SaveSlot();
		Assert.Empty(Directory.GetFiles(DataPath, "SaveSlot*"));

		Save.SetSlotNbr(2);
		Save.AddCollectibles(new Collected(MagiCollectibles.MagiCollectiblesType.Cube, "W01", "Cube1"));
		Save.GameData.WorldMapData.CompletWaypoints.Add("W01_Waypoint_03-1");
		Save.SaveSlot();
		Assert.False(MagiSave.IsSlotFree(2));
		Assert.True(MagiSave.IsSlotFree(3));

		Save.SetSlotNbr(3);
		Assert.Empty(Save.GameData.WorldMapData.CompletWaypoints);
		// Loading slot 2 while slot 3 is selected switches the selected slot to 2 and restores its
		// cube and waypoint.
		Save.LoadSlot(2);
		Assert.Equal(2, Save.m_SaveSlotNbr);
		Assert.Equal(1, Save.GameData.CollectiblesData.NbrCollectiblesCubes);
		Assert.Equal("Cube1", Save.GameData.CollectiblesData.CollectiblesGathered[0].CubeName);
		Assert.Equal(new[] { "W01_Waypoint_03-1" }, Save.GameData.WorldMapData.CompletWaypoints);

		// Deleting the save frees slot 2. A later load of the freed slot keeps the selected slot
		// at 4 and leaves the data empty.
		Save.DeleteSave();
		Assert.True(MagiSave.IsSlotFree(2));
		Save.SetSlotNbr(4);
		Save.LoadSlot(2);
		Assert.Equal(4, Save.m_SaveSlotNbr);
		Assert.Empty(Save.GameData.WorldMapData.CompletWaypoints);
	}

	[Fact]
	public void ConfigAndAchievementFiles()
	{
		Root();
		Assert.Equal(1f, MagiManageMusic.Single.MusicVolume);
		MagiManageMusic.Single.ChangeVolume(0.5f, 0.25f);
		Save.Achievement.AchievementDone.Add("FIRST_DEATH");
		Screen.SetResolution(1600, 900, false);
		// Quitting writes Config.mbs. Host.Reset and a new Root then read back the volumes,
		// achievements and window resolution.
		Host.Quit();
		Assert.True(File.Exists(Path.Combine(DataPath, "Config.mbs")));

		Host.Reset();
		Screen.SetResolution(1920, 1080, true);
		Root();
		Assert.Equal(0.5f, MagiManageMusic.Single.MusicVolume);
		Assert.Equal(0.25f, MagiManageMusic.Single.SFXVolume);
		MagiManageMusic.Single.m_musicMixer.GetFloat("Volume", out float db);
		Assert.Equal(20 * Mathf.Log10(0.5f), db, 3);
		Assert.Equal(new[] { "FIRST_DEATH" }, Save.Achievement.AchievementDone);
		Assert.Equal(1600, Save.OptionsData.GraphicData.ResolutionWidth);
		Assert.Equal(1600, Screen.currentResolution.width);
		Assert.False(Screen.fullScreen);
		// The resolution is set back to full-screen 1920 × 1080 for the tests that follow.
		Screen.SetResolution(1920, 1080, true);
	}

	[Fact]
	public void PlayTimer()
	{
		Root();
		Save.StartTimerPlay();
		// A second start call must not double the count. Time stops adding while timeScale is 0,
		// and again after StopTimerPlay.
		Save.StartTimerPlay();
		Frames(10);
		Assert.Equal(0.22f, Save.GameData.TimePlayed, 4);
		Time.timeScale = 0f;
		Frames(10);
		Assert.Equal(0.22f, Save.GameData.TimePlayed, 4);
		Time.timeScale = 1f;
		Save.StopTimerPlay();
		Frames(10);
		Assert.Equal(0.22f, Save.GameData.TimePlayed, 4);
	}

	[Fact]
	public void AddCollectiblesAndClues()
	{
		Root();
		Save.SetSlotNbr(0);
		var data = Save.GameData.CollectiblesData;
		Save.AddCollectibles(new Collected(MagiCollectibles.MagiCollectiblesType.Cube, "L1", "A"));
		Save.AddCollectibles(new Collected(MagiCollectibles.MagiCollectiblesType.Cube, "L1", "A"));
		Save.AddCollectibles(new Collected(MagiCollectibles.MagiCollectiblesType.Cube, "L2", "A"));
		Save.AddCollectibles(new Collected(MagiCollectibles.MagiCollectiblesType.Clue, "L1", "A"));
		// The duplicate cube L1/A counts once and the same name in L2 counts separately, while the
		// clue-type collectible counts as a clue. All three entries are kept in the gathered list.
		Assert.Equal(2, data.NbrCollectiblesCubes);
		Assert.Equal(1, data.NbrCollectiblesClues);
		Assert.Equal(3, data.CollectiblesGathered.Count);

		var clue = new MagiClue.ClueData("L1", "Board1", "Clue1");
		Save.AddClue(clue);
		// AddClue stores a copy rather than the object passed in, and both repeated adds stay in
		// the list.
		Save.AddClue(clue);
		Assert.Equal(2, data.ClueDiscovered.Count);
		Assert.NotSame(clue, data.ClueDiscovered[0]);
		Assert.True(clue.Equals(data.ClueDiscovered[0]));
	}

	[Fact]
	public void SaveGameBinderRefusesForeignTypes()
	{
		Root();
		Save.SetSlotNbr(1);
		Save.GameData.WorldMapData.CurrentWaypoint = "W01";
		// A custom serializable class, a framework type and a generic list of that type are each
		// written as a slot file. Loading each one must throw and leave the current game data
		// unchanged.
		object[] foreign = { new ForeignSave(), new StringBuilder("x"), new List<StringBuilder>() };
		for (int i = 0; i < foreign.Length; i++)
		{
			Write(5 + i, foreign[i]);
			Assert.Throws<SerializationException>(() => Save.LoadSlot(5 + i));
			Assert.Equal("W01", Save.GameData.WorldMapData.CurrentWaypoint);
		}
	}

	/// <summary>
	/// Writes any object with BinaryFormatter under the slot file name that the save manager reads.
	/// </summary>
	void Write(int slot, object o)
	{
#pragma warning disable SYSLIB0011
		using (var s = File.Create(Path.Combine(DataPath, "SaveSlot" + slot + ".mbs")))
			new BinaryFormatter().Serialize(s, o);
#pragma warning restore SYSLIB0011
	}
}
