using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The world map (MagiManageLevels.m_WorldMapName): three waypoints on the ground plane (x, z) in a
/// row, the first leading to the level, the second unlocked by finishing it, then a door; the
/// character, the camera looking down on them, and the HUD the character drives.
/// </summary>
public static class WorldMapScene
{
	public const string Name = "WorldMap";
	public const string SecondLevel = "W01_Level02";
	public const string Door = "BlockWall_W01-02";

	public static void Register() { Host.RegisterScene(Name, Build); }

	/// <summary>
	/// The waypoints are created before the manager that adopts them, so their Start (which links
	/// them) runs before the manager's Start applies the save to them.
	/// </summary>
	public static void Build()
	{
		MagiWaypointScript first = Waypoint<MagiWaypointScript>("W01_Waypoint_01", new Vector3(0, 0, 0), LevelScene.Name, "Level 1", false);
		MagiWaypointScript second = Waypoint<MagiWaypointScript>("W01_Waypoint_02", new Vector3(6, 0, 0), SecondLevel, "Level 2", true);
		MagiWaypointScriptDoor door = DoorWaypoint(new Vector3(12, 0, 0), 3);
		first.m_WaypointUnlockedWhenLevelOver = second.gameObject;
		second.m_WaypointUnlockedWhenLevelOver = door.gameObject;

		var manager = new GameObject("WorldManager").AddComponent<MagiWorldManager>();
		foreach (MagiWaypointScript w in new[] { first, second, door }) w.transform.SetParent(manager.transform, true);

		MagiWorldMapCharacter character = Character(manager, first);
		Camera(character, new Vector3(0, 10, -10), new Vector3(-20, 0, -20), new Vector3(40, 0, 20));
	}

	/// <summary>A waypoint: a renderer for its state, a box for the camera's click ray, its two sound sources.</summary>
	public static T Waypoint<T>(string name, Vector3 position, string scene, string levelName, bool locked, string tag = "Waypoint") where T : MagiWaypointScript
	{
		var go = new GameObject(name) { tag = tag };
		go.transform.position = position;
		go.AddComponent<Renderer>();
		go.AddComponent<BoxCollider>();
		var w = go.AddComponent<T>();
		w.Set("m_IsLocked", locked);
		w.m_SceneToLoad = scene;
		w.m_LevelName = levelName;
		w.m_worldNbr = 1;
		w.transitionStyle = TransitionCamera.ETransition.dead;
		w.m_MaterialWhenLocked = Placeholders.Material("WaypointLocked");
		w.m_MaterialWhenUnlocked = Placeholders.Material("WaypointUnlocked");
		w.m_MaterialWhenComplet = Placeholders.Material("WaypointComplete");
		w.m_MaterialLine = Placeholders.Material("WaypointLine");
		w.audioLevelUnlock = Placeholders.Clip("LevelUnlock");
		w.audioLineComplet = Placeholders.Clip("LineComplete");
		w.lineCompletPitchOverTime = AnimationCurve.Linear(0, 1, 1, 1.5f);
		w.audioSourceWaypoint = go.AddComponent<AudioSource>();
		w.audioSourceLine = go.AddComponent<AudioSource>();
		return w;
	}

	/// <summary>The door to the next world, opened by finishing the level before it, at a price in cubes.</summary>
	public static MagiWaypointScriptDoor DoorWaypoint(Vector3 position, int cubes)
	{
		var door = Waypoint<MagiWaypointScriptDoor>(Door, position, Door, "Door", true, "BlockWorldMap");
		door.animator = door.gameObject.AddComponent<Animator>();
		door.openingTrigger = "Open";
		door.m_NbrOfCubesToUnlock = cubes;
		door.textCoast = Wiring.Child(door.transform, "Cost", new Vector3(0, 1, 0)).AddComponent<TextMesh>();
		return door;
	}

	public static MagiWorldMapCharacter Character(MagiWorldManager manager, MagiWaypointScript start)
	{
		var go = new GameObject("WorldMapCharacter") { tag = "Player" };
		go.AddComponent<Animator>();
		var character = go.AddComponent<MagiWorldMapCharacter>();
		character.Set("m_StartingWaypoint", start);
		character.m_WorldMapManager = manager.gameObject;
		manager.m_Player = character;
		Hud(character);
		return character;
	}

	/// <summary>
	/// UI_WorldMap: the level's name (its frame's parent is hidden while the camera travels), the
	/// "load level" and door panels, and the three cube slots.
	/// </summary>
	static void Hud(MagiWorldMapCharacter character)
	{
		var root = Ui(null, "UI_WorldMap", new Vector2(960, 540), new Vector2(1920, 1080));
		root.AddComponent<Canvas>();
		root.AddComponent<UI_WorldMap>();
		var info = Ui(root.transform, "LevelInfo", new Vector2(960, 980), new Vector2(600, 160));
		var frame = Ui(info.transform, "LevelNameFrame", new Vector2(960, 1000), new Vector2(600, 80));
		character.textUiLevelName = Ui(frame.transform, "LevelName", new Vector2(960, 1000), new Vector2(560, 60)).AddComponent<Text>();
		character.uiMagiCubCollectAndLevelInfo = Ui(info.transform, "Cubes", new Vector2(960, 930), new Vector2(300, 60));
		character.m_magiCubes = new Image[3];
		for (int i = 0; i < 3; i++)
			character.m_magiCubes[i] = Ui(character.uiMagiCubCollectAndLevelInfo.transform, "Cube" + i, new Vector2(880 + 80 * i, 930), new Vector2(60, 60)).AddComponent<Image>();
		character.m_magiCubesOn = Placeholders.Sprite("CubeOn");
		character.m_magiCubesOff = Placeholders.Sprite("CubeOff");
		character.m_LoadingLevelUI = Ui(root.transform, "LoadLevel", new Vector2(960, 120), new Vector2(400, 80));
		character.m_MenuAffInfoBlock = Ui(root.transform, "DoorInfo", new Vector2(960, 540), new Vector2(600, 300));
		character.m_OpenDoorUI = Ui(root.transform, "OpenDoor", new Vector2(960, 120), new Vector2(400, 80));
	}

	static GameObject Ui(Transform parent, string name, Vector2 screen, Vector2 size)
	{
		var go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.position = screen;
		((RectTransform)go.transform).sizeDelta = size;
		return go;
	}

	/// <summary>The main camera, at an offset from the character and looking down at 45 degrees, with its drag limits.</summary>
	public static MagiCameraWorldMap Camera(MagiWorldMapCharacter player, Vector3 offset, Vector3 limitSW, Vector3 limitNE)
	{
		var go = new GameObject("Main Camera") { tag = "MainCamera" };
		go.transform.rotation = Quaternion.Euler(45, 0, 0);
		go.AddComponent<Camera>().fieldOfView = 60;
		var cam = go.AddComponent<MagiCameraWorldMap>();
		cam.m_player = player;
		cam.m_DistanceObjetCamera = offset;
		cam.limitSW = Wiring.Child(null, "LimitSW", limitSW).transform;
		cam.limitNE = Wiring.Child(null, "LimitNE", limitNE).transform;
		return cam;
	}
}
