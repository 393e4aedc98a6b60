/*
 * Drives the world map with held keys, clicks and stepped frames, then checks the hero, waypoints,
 * door, save data and camera. StartMap loads the root and world map scenes on save slot 0 and
 * registers each level name as a scene holding only a MagiEndLevel. Save edits run before any
 * frame, so the map reads them when it builds. Map edits run right after the map scene is built.
 * FinishLevel launches the current waypoint's level and ends it, bringing the map back; the tests
 * read state through the Hero, Save and Wp lookups.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldMapTests : GameTest
{
	/// <summary>
	/// These are the names of waypoint objects. The save stores level names instead, such as
	/// LevelScene.Name for First and WorldMapScene.SecondLevel for Second.
	/// </summary>
	const string First = "W01_Waypoint_01", Second = "W01_Waypoint_02";

	static MagiWorldMapCharacter Hero { get { return MagiWorldMapCharacter.single; } }
	static MagiSave.WorldMapData Save { get { return MagiSave.Single.GameData.WorldMapData; } }
	/// <summary>
	/// GameObject.Find runs on every call, so after the map reloads this returns the new objects,
	/// not stale ones.
	/// </summary>
	static T Wp<T>(string name) where T : MagiWaypointScript { return GameObject.Find(name).GetComponent<T>(); }
	static MagiWaypointScript Wp(string name) { return Wp<MagiWaypointScript>(name); }
	/// <summary>
	/// The shared material's name is how the tests check a waypoint's visible state, such as
	/// locked, unlocked or complete.
	/// </summary>
	static string Material(string name) { return GameObject.Find(name).GetComponent<Renderer>().sharedMaterial.name; }

	/// <summary>Root and world map on save slot 0; the save is edited before the map reads it, the map's objects after it is built. Each level ends with a MagiEndLevel.</summary>
	static void StartMap(Action<MagiSave.SlotData> save = null, Action map = null)
	{
		RootScene.Register();
		// The map action runs inside the scene's builder, right after Build, so it can rewire
		// links before the hero starts using them.
		if (map != null) Host.RegisterScene(WorldMapScene.Name, () => { WorldMapScene.Build(); map(); });
		WorldMapScene.Register();
		foreach (string level in new[] { LevelScene.Name, WorldMapScene.SecondLevel, WorldMapScene.Door })
			TestRoot.Scene(level, () => new GameObject("End").AddComponent<MagiEndLevel>());
		Host.LoadFirstScene(RootScene.Name);
		RootScene.ChooseSlot(0);
		// This edit lands after the slot is chosen but before any frame runs, so the map sees it
		// on first load.
		if (save != null) save(MagiSave.Single.GameData);
		Frames(10);
		Assert.Equal(WorldMapScene.Name, Active);
	}

	static void FinishLevel(string level)
	{
		// Holding Return for 40 frames launches the level of the hero's current waypoint.
		LevelRig.Key(KeyCode.Return, 40);
		Assert.Equal(level, Active);
		UnityEngine.Object.FindObjectOfType<MagiEndLevel>().FinishLevel();
		// The 120 frames leave time to unload the level and rebuild the map.
		Frames(120);
		Assert.Equal(WorldMapScene.Name, Active);
	}

	[Fact]
	public void Character_WalksToWaypointAndLaunchesItsLevel()
	{
		// Unlocking the second waypoint is what lets the right arrow move the hero at all.
		StartMap(d => { d.WorldMapData.UnlockedWaypoints.Add(WorldMapScene.SecondLevel); });
		Vector3 from = Hero.transform.position, to = Wp(Second).transform.position + Hero.offsetPosition;

		Host.HoldKey(KeyCode.RightArrow);
		Frames(25);
		Assert.True(Hero.IsMoving);
		// After 25 frames the hero is still on the way, at least one unit past the start and one
		// short of the target.
		Assert.InRange(Hero.transform.position.x, from.x + 1, to.x - 1);
		Host.HoldKey(KeyCode.RightArrow, false);
		Frames(60);
		Assert.False(Hero.IsMoving);
		// The hero ends exactly on the waypoint plus its offset, with no drift.
		Assert.Equal(to, Hero.transform.position);
		Assert.Same(Wp(Second), Hero.CurrentWaypoint);
		Assert.Equal(WorldMapScene.SecondLevel, Save.CurrentWaypoint);

		// The second waypoint is the last unlocked one, so pressing right again leaves the hero in
		// place.
		LevelRig.Key(KeyCode.RightArrow, 60);
		Assert.Same(Wp(Second), Hero.CurrentWaypoint);

		LevelRig.Key(KeyCode.Return, 40);
		Assert.Equal(WorldMapScene.SecondLevel, Active);
		Assert.Equal(MagiLevelState.Level, MagiManageLevels.Single.State);
		Assert.False(SceneManager.GetSceneByName(WorldMapScene.Name).isLoaded);
	}

	[Fact]
	public void FinishedLevel_CompletesWaypointAndUnlocksNext()
	{
		StartMap();
		Assert.Equal(LevelScene.Name, Save.CurrentWaypoint);
		Assert.True(Wp(Second).IsLocked);
		// The second waypoint is still locked, so the right arrow does not move the hero off the
		// first.
		LevelRig.Key(KeyCode.RightArrow, 60);
		Assert.Same(Wp(First), Hero.CurrentWaypoint);

		FinishLevel(LevelScene.Name);
		Assert.True(Wp(First).IsComplet);
		Assert.Equal("WaypointComplete", Material(First));
		Assert.False(Wp(Second).IsLocked);
		Assert.Equal("WaypointUnlocked", Material(Second));
		Assert.False(Hero.IsInputLocked);
		Assert.Equal(new[] { LevelScene.Name }, Save.CompletWaypoints);
		Assert.Equal(new[] { WorldMapScene.SecondLevel }, Save.UnlockedWaypoints);

		// Finishing the same level again adds no duplicate entries to either list.
		FinishLevel(LevelScene.Name);
		Assert.Single(Save.CompletWaypoints);
		Assert.Single(Save.UnlockedWaypoints);

		// Switching to slot 1 and reloading slot 0 shows that the progress was written to the
		// slot, not only held in memory.
		MagiSave.Single.SetSlotNbr(1);
		MagiSave.Single.LoadSlot(0);
		Assert.Equal(new[] { LevelScene.Name }, Save.CompletWaypoints);
		Assert.Equal(new[] { WorldMapScene.SecondLevel }, Save.UnlockedWaypoints);
	}

	[Fact]
	public void Save_AppliedToWaypointsAndDoors()
	{
		StartMap(d =>
		{
			d.WorldMapData.CurrentWaypoint = WorldMapScene.SecondLevel;
			d.WorldMapData.UnlockedWaypoints.AddRange(new[] { WorldMapScene.SecondLevel, WorldMapScene.Door });
			d.WorldMapData.CompletWaypoints.AddRange(new[] { LevelScene.Name, WorldMapScene.SecondLevel });
			d.WorldMapData.UnlockedWorldBlock.Add(WorldMapScene.Door);
		});
		Assert.Same(Wp(Second), Hero.CurrentWaypoint);
		Assert.Equal(Wp(Second).transform.position + Hero.offsetPosition, Hero.transform.position);
		Assert.True(Wp(First).IsComplet && Wp(Second).IsComplet);
		Assert.Equal("WaypointComplete", Material(First));
		MagiWaypointScriptDoor door = Wp<MagiWaypointScriptDoor>(WorldMapScene.Door);
		Assert.True(door.isOpen);
		Assert.False(door.IsLocked);
		Assert.False(door.textCoast.gameObject.activeSelf);
		Assert.Equal("WaypointUnlocked", Material(WorldMapScene.Door));
		// The completed first waypoint has one child link, and its _transition value reads 1.
		Assert.Equal(1, Wp(First).transform.childCount);
		Assert.Equal(1f, Wp(First).transform.GetChild(0).GetComponent<LineRenderer>().material.GetFloat("_transition"));
	}

	[Fact]
	public void Door_OpensForCubes()
	{
		StartMap(d =>
		{
			d.WorldMapData.CurrentWaypoint = WorldMapScene.Door;
			d.WorldMapData.UnlockedWaypoints.AddRange(new[] { WorldMapScene.SecondLevel, WorldMapScene.Door });
			d.WorldMapData.CompletWaypoints.AddRange(new[] { LevelScene.Name, WorldMapScene.SecondLevel });
			// With two cubes the door stays shut, and the hero shows the info block instead of the
			// loading UI.
			d.CollectiblesData.NbrCollectiblesCubes = 2;
		});
		MagiWaypointScriptDoor door = Wp<MagiWaypointScriptDoor>(WorldMapScene.Door);
		Assert.Same(door, Hero.CurrentWaypoint);
		Assert.True(Hero.m_MenuAffInfoBlock.activeSelf);
		Assert.False(Hero.m_LoadingLevelUI.activeSelf);
		LevelRig.Key(KeyCode.Return, 40);
		Assert.Equal(WorldMapScene.Name, Active);

		MagiSave.Single.AddCollectibles(new MagiCollectibles.CollectiblesData(MagiCollectibles.MagiCollectiblesType.Cube, WorldMapScene.SecondLevel, "Cube1"));
		MagiSave.Single.AddCollectibles(new MagiCollectibles.CollectiblesData(MagiCollectibles.MagiCollectiblesType.Cube, WorldMapScene.SecondLevel, "Cube2"));
		// One frame after the two cubes are added, the UI switches and Return can open the door.
		Frames(1);
		Assert.False(Hero.m_MenuAffInfoBlock.activeSelf);
		Assert.True(Hero.m_LoadingLevelUI.activeSelf);
		Assert.False(door.isOpen);

		FinishLevel(WorldMapScene.Door);
		// The map was rebuilt when the level ended, so the door is looked up again.
		door = Wp<MagiWaypointScriptDoor>(WorldMapScene.Door);
		Assert.True(door.isOpen);
		Assert.True(door.animator.GetBool(door.openingTrigger));
		Assert.Contains(WorldMapScene.Door, Save.UnlockedWorldBlock);
		Assert.Equal(1, MagiSave.Single.GameData.CollectiblesData.NbrCollectiblesCubes);
	}

	[Fact]
	public void Click_FindsPathOutOfALoopOfLinks()
	{
		MagiWaypointScript fourth = null;
		StartMap(d => d.WorldMapData.UnlockedWaypoints.AddRange(new[] { WorldMapScene.SecondLevel, WorldMapScene.Door }), () =>
		{
			// A bonus link from the first waypoint to the door closes a loop; the door leads on to a fourth waypoint.
			Transform manager = Array.Find(SceneManager.GetSceneByName(WorldMapScene.Name).GetRootGameObjects(), g => g.name == "WorldManager").transform;
			GameObject door = manager.Find(WorldMapScene.Door).gameObject;
			fourth = WorldMapScene.Waypoint<MagiWaypointScript>("W02_Waypoint_01", new Vector3(12, 0, 6), "W02_Level01", "Level 4", false);
			manager.Find(First).GetComponent<MagiWaypointScript>().m_WaypointBonus = door;
			door.GetComponent<MagiWaypointScript>().m_WaypointUnlockedWhenLevelOver = fourth.gameObject;
		});
		// The hero must reach the fourth waypoint through the door, despite the loop made by the
		// bonus link, within 100 frames.
		LevelRig.Click(LevelRig.ScreenOf(fourth.transform.position));
		Frames(100);
		Assert.Same(fourth, Hero.CurrentWaypoint);
		Assert.Equal(fourth.transform.position + Hero.offsetPosition, Hero.transform.position);
		Assert.Equal("W02_Level01", Save.CurrentWaypoint);
	}

	[Fact]
	public void Camera_OutsideLimitsIsPushedBackInside()
	{
		StartMap();
		MagiCameraWorldMap cam = Camera.main.GetComponent<MagiCameraWorldMap>();
		cam.m_DragSpeed = new Vector2(10, 10);
		// The camera is placed at z = -15. Within 60 frames the limits move it back to between -20
		// and -19.
		cam.TeleportCamera(new Vector3(0, 0, -15));
		Frames(60);
		Assert.InRange(cam.transform.position.z, -20f, -19f);
	}
}
