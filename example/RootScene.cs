using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

/// <summary>
/// The root scene ("root", MagiManageLevels.m_SceneRacine): the managers that stay loaded while the
/// world map and the levels come and go.
/// </summary>
public static class RootScene
{
	public const string Name = "root";

	public static void Register() { Host.RegisterScene(Name, Build); }

	/// <summary>
	/// Creation order is Awake order: the transition, save and music are up before MagiManageLevels,
	/// whose Awake starts the first transition (to the world map).
	/// </summary>
	public static void Build()
	{
		TransitionCamera(0.5f);
		new GameObject("MagiSave").AddComponent<MagiSave>();
		Music();
		new GameObject("MagiAchievement").AddComponent<MagiAchievement>();
		EventSystem();
		Levels(MagiLevelState.WorldMap);
	}

	/// <summary>The covering and revealing halves of the "dead" transition, each lasting the given time.</summary>
	public static TransitionCamera TransitionCamera(float halfSeconds)
	{
		var go = new GameObject("TransitionCamera");
		var animator = go.AddComponent<Animator>();
		animator.clips.Add(Placeholders.Animation("deadIn", halfSeconds));
		animator.clips.Add(Placeholders.Animation("deadOut", halfSeconds));
		var transition = go.AddComponent<TransitionCamera>();
		transition.animator = animator;
		return transition;
	}

	public static MagiManageMusic Music()
	{
		var go = new GameObject("MagiManageMusic");
		var music = go.AddComponent<MagiManageMusic>();
		music.m_MainMenuMusic = MusicGroup(go.transform, "MainMenuMusic");
		music.m_WorldMapMusic = MusicGroup(go.transform, "WorldMapMusic");
		music.m_Intro = MusicGroup(go.transform, "IntroMusic");
		music.m_WorldsMusic = new[] { MusicGroup(go.transform, "World01Music") };
		music.m_Cinematics = new GameObject[0];
		music.m_AutoScrolls = new GameObject[0];
		music.m_musicMixer = new AudioMixer { name = "Music" };
		music.m_sfxMixer = new AudioMixer { name = "SFX" };
		return music;
	}

	/// <summary>A group of two looping tracks that fade in and out together.</summary>
	static GameObject MusicGroup(Transform parent, string name)
	{
		GameObject group = Wiring.Child(parent, name);
		foreach (string track in new[] { "Melody", "Ambience" })
		{
			var source = Wiring.Child(group.transform, track).AddComponent<AudioSource>();
			source.clip = Placeholders.Clip(name + "_" + track, 60f);
			source.loop = true;
			source.volume = 0.8f;
			source.gameObject.AddComponent<FadeSound>();
		}
		return group;
	}

	public static EventSystem EventSystem()
	{
		var go = new GameObject("EventSystem");
		var system = go.AddComponent<EventSystem>();
		go.AddComponent<StandaloneInputModuleCustom>();
		return system;
	}

	public static MagiManageLevels Levels(MagiLevelState stateOnStart)
	{
		var levels = new GameObject("MagiManageLevels").AddComponent<MagiManageLevels>();
		Wiring.Child(levels.transform, "MagiCameraLevels").AddComponent<MagiCameraLevels>()
			.Set("levelsSetup", new[] { new LevelCameraEffects() });
		levels.Set("m_StateOnStart", stateOnStart);
		levels.m_SceneRacine = Name;
		levels.m_WorldMapName = WorldMapScene.Name;
		return levels;
	}

	/// <summary>
	/// What the main menu's slot button does (the main menu is not built here): loads the slot's file
	/// if there is one, else starts a new slot under that number.
	/// </summary>
	public static void ChooseSlot(int slot)
	{
		bool free = MagiSave.IsSlotFree(slot);
		if (free) MagiSave.Single.SetSlotNbr(slot);
		else MagiSave.Single.LoadSlot(slot);
		Debug.Log("[host] " + (free ? "new " : "loaded ") + SlotSummary());
	}

	/// <summary>The save slot in play, as its file holds it (or as it is in memory while it has no file).</summary>
	public static string SlotSummary()
	{
		MagiSave save = MagiSave.Single;
		string file = MagiUtils.GetGameSavesDirectory() + "/SaveSlot" + save.m_SaveSlotNbr + ".mbs";
		bool written = System.IO.File.Exists(file);
		MagiSave.SlotData data = written ? (MagiSave.SlotData)MagiUtils.ReadObjectFromFile(file) : save.GameData;
		MagiSave.WorldMapData map = data.WorldMapData;
		return "save slot " + save.m_SaveSlotNbr + (written ? ", file " + file : ", no file yet") + ": current waypoint "
			+ (map.CurrentWaypoint ?? "none") + ", completed [" + string.Join(", ", map.CompletWaypoints) + "], unlocked ["
			+ string.Join(", ", map.UnlockedWaypoints) + "], cubes " + data.CollectiblesData.NbrCollectiblesCubes;
	}
}
