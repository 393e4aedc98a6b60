/*
 * Tests achievement tracking. Each test loads a root scene with the save managers and a
 * MagiAchievement object, fills a save slot if the test needs one, and runs one frame. It then
 * sends trigger notifications through Observer and checks two things: the ordered list of
 * completed achievement names in the save, and how many watchers each trigger still holds.
 * Completed watchers leave their trigger's list. A reload starts from the completed names already
 * in the save.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Trigger = Observer.AchievementTrigger;

public class AchievementTests : GameTest
{
	/// <summary>
	/// The tests compare whole arrays, so the order in which achievements complete matters.
	/// </summary>
	static List<string> Done => MagiSave.Single.Achievement.AchievementDone;

	/// <summary>
	/// Reads Observer's non-public "watchers" list of lists, indexed by the trigger's integer
	/// value.
	/// </summary>
	static int Watching(Trigger t) => Observer.single.Get<List<List<Achievement>>>("watchers")[(int)t].Count;

	/// <summary>
	/// The slot is chosen and filled after the scene loads but before the single frame runs.
	/// </summary>
	static void Root(System.Action<MagiSave.SlotData> save = null)
	{
		LevelRig.Reset();
		LoadScene("root", () =>
		{
			SaveRig.Managers();
			new GameObject("Achievements").AddComponent<MagiAchievement>();
		});
		if (save != null)
		{
			MagiSave.Single.SetSlotNbr(0);
			save(MagiSave.Single.GameData);
		}
		Frames(1);
	}

	[Fact]
	public void Achievements()
	{
		Root();
		Assert.Equal(1, Watching(Trigger.PlayerDeath));
		Observer.Notify(Trigger.PlayerDeath, null);
		Assert.Equal(new[] { "FIRST_DEATH" }, Done);
		Assert.Equal(0, Watching(Trigger.PlayerDeath));
		// Completing an achievement writes Tmp.mbs into the data path.
		Assert.True(File.Exists(Path.Combine(DataPath, "Tmp.mbs")));

		// A reset and reload act as a restart: FIRST_DEATH comes back from the save, its watcher
		// is not added again, and the five enemy-kill watchers are.
		Host.Reset();
		Root();
		Assert.Equal(new[] { "FIRST_DEATH" }, Done);
		Assert.Equal(0, Watching(Trigger.PlayerDeath));
		Assert.Equal(5, Watching(Trigger.ennemyKill));
	}

	[Fact]
	public void WatcherRules()
	{
		Root();
		// The infos 0, 2, 4, 6 and 8 are two apart and complete only DESTROY_1_ENEMY. The next
		// five, 20 to 23.6, are 0.9 apart; with the tenth kill they complete DESTROY_10_ENEMY and
		// DESTROY_5_IN_A_ROW.
		for (int i = 0; i < 5; i++) Observer.Notify(Trigger.ennemyKill, i * 2f);
		Assert.Equal(new[] { "DESTROY_1_ENEMY" }, Done);
		for (int i = 0; i < 5; i++) Observer.Notify(Trigger.ennemyKill, 20f + i * 0.9f);
		Assert.Equal(new[] { "DESTROY_1_ENEMY", "DESTROY_10_ENEMY", "DESTROY_5_IN_A_ROW" }, Done);
		Done.Clear();

		Observer.Notify(Trigger.LevelFinish, "W02_Waypoint_04-1");
		Observer.Notify(Trigger.LevelFinish, "Ending");
		Observer.Notify(Trigger.OpenDoor, "BlockWall_W00-01");
		Assert.Equal(new[] { "FIRST_BONUS", "FINISH_GAME", "FIRST_DOOR", "DOOR_UNDERWOOD" }, Done);
	}

	[Fact]
	public void SaveCompletesAtRegistration()
	{
		Root(slot =>
		{
			for (int i = 0; i < 25; i++)
				MagiSave.Single.AddCollectibles(new MagiCollectibles.CollectiblesData(MagiCollectibles.MagiCollectiblesType.Cube, "L", "C" + i));
			slot.WorldMapData.CompletWaypoints.AddRange(new[] { "W01_Waypoint_03-1", "W01_Waypoint_05-1", "W02_Waypoint_04-1", "W02_Waypoint_06-1",
				"W03_Waypoint_03-1", "W03_Waypoint_04-1", "W04_Waypoint_01-1" });
			slot.WorldMapData.UnlockedWorldBlock.Add("BlockWall_W01-02");
		});
		// The pre-filled save (25 cubes, seven finished waypoints and one unlocked wall block)
		// completes these five achievements as soon as the watchers are registered.
		Assert.Equal(new[] { "GET_1_KEYCUBE", "GET_20_KEYCUBE", "COMPLET_25", "FIRST_BONUS", "DOOR_DESERT" }, Done);
		Assert.Equal(7, Watching(Trigger.LevelFinish));
		Assert.Equal(3, Watching(Trigger.OpenDoor));

		// An eighth finished level gives LEVELS_FINISH_ALL but neither completion percentage named
		// here.
		Observer.Notify(Trigger.LevelFinish, "W04_Waypoint_02-1");
		Assert.Contains("LEVELS_FINISH_ALL", Done);
		Assert.DoesNotContain("COMPLET_50", Done);
		Observer.Notify(Trigger.LevelFinish, "Ending");
		Assert.DoesNotContain("COMPLET_100", Done);
	}
}
