using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A one-board level opened on its own (AutoLoadRoot) from the start program's pieces: the root's transition,
/// save, music, event system and level manager; LevelScene's camera (no look-ahead), HUD, hero at the board's
/// spawn and ground with its top at y 0 from x -20. The level starts in paint mode: Play leaves it.
/// </summary>
internal static class LevelRig
{
	internal const string Scene = "lvl";
	internal static readonly Vector3 Spawn = new Vector3(0, 3.25f, 0);
	internal static MagiBoard First;

	/// <summary>The game's static state that outlives a scene, as a fresh start has it.</summary>
	internal static void Reset()
	{
		Static(typeof(Observer), "_single", null);
		MagiWorldManager.SetDatas(string.Empty);
		MagiWorldManager.SetCubeToRegister(null);
		Static(typeof(MagiWorldManager), "datas", null);
		Static(typeof(InputManager), "device", InputDevice.Keyboard);
		Static(typeof(InputManager), "frame", -1);
		MagiBoard.WipeBoards();
		MagiPowerZone.Painted.Clear();
		MagiCollectibles.All.Clear();
		MagiPainter2.NewBoardActivated = null;
		UIManager.lastDevice = InputDevice.Keyboard;
		StandaloneInputModuleCustom.ActivateMouseProcess = true;
		Cursor.visible = true;
	}

	static void Static(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	/// <summary>
	/// Loads the scene <see cref="Scene"/> built so: transition halves of <paramref name="half"/> s, hero and first
	/// board's spawn at x <paramref name="heroX"/>, ground to x <paramref name="groundEnd"/> (none if 0), the
	/// first board's <paramref name="powers"/>; the test's objects come before all that (<paramref name="before"/>) or after.
	/// </summary>
	internal static MagiHero Build(Action props = null, float half = 0.5f, float heroX = 0, float groundEnd = 60,
		MagiAvailablePowerSetup powers = null, Action before = null)
	{
		MagiHero hero = null;
		Host.RegisterScene(Scene, () =>
		{
			MagiBoard.WipeBoards();
			if (before != null) before();
			new GameObject("AutoLoadRoot").AddComponent<AutoLoadRoot>();
			TestRoot.Build(MagiLevelState.Level, half);
			RootScene.EventSystem();
			MagiCamera cam = LevelScene.BuildCamera(new Vector3(0, 5, -20));
			cam.damping = 0.1f;
			cam.lookAheadFactor = 0f;
			LevelScene.BuildHud(LevelScene.PowerZonePrefabs());
			hero = LevelScene.BuildHero(new Vector3(heroX, 3.25f, 0));
			cam.target = hero.transform;
			if (groundEnd != 0) LevelScene.Ground("Ground", new Vector2((groundEnd - 20) / 2, -1), new Vector2(groundEnd + 20, 2));
			First = Board("Board01", 0, powers ?? new MagiAvailablePowerSetup(), true, heroX);
			if (props != null) props();
		});
		Host.LoadFirstScene(Scene);
		return hero;
	}

	/// <summary>A board at x whose paint camera looks at (x, 5) from 10 units back; spawn <paramref name="spawnDx"/> right of x.</summary>
	internal static MagiBoard Board(string name, float x, MagiAvailablePowerSetup powers, bool first, float spawnDx = 0)
	{
		return LevelScene.BuildBoard(name, new Vector3(x, 0, 0), new Vector3(x, 5, -10), new Vector3(x + spawnDx, 3.25f, 0), null, powers, first);
	}

	internal static void Play()
	{
		Host.RunFrames(2);
		MagiPainter2.Single.OnStartClick();
		Host.RunFrames(10);
	}

	/// <summary>A zone of that power painted at a point (a copy of the painter's model).</summary>
	internal static MagiPowerZone Zone(MagiPower power, Vector3 at)
	{
		return UnityEngine.Object.Instantiate(MagiPainter2.Single.m_PowerZoneModels[(int)power], at, Quaternion.identity).GetComponent<MagiPowerZone>();
	}

	internal static GameObject Box(string name, Vector3 at, Vector2 size, string layer = MagiUtils.LayerGround, bool trigger = false)
	{
		GameObject go = Wiring.Child(null, name, at);
		go.layer = LayerMask.NameToLayer(layer);
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	internal static GameObject Trigger(string name, Vector3 at, Vector2 size) { return Box(name, at, size, "Default", true); }

	/// <summary>A body tagged as an enemy, floating (no gravity), as the props see enemies.</summary>
	internal static Rigidbody2D Crate(Vector3 at)
	{
		GameObject go = Box("Crate", at, new Vector2(0.5f, 0.5f), "Default");
		go.tag = MagiUtils.TagEnemy;
		Rigidbody2D body = go.AddComponent<Rigidbody2D>();
		body.gravityScale = 0f;
		return body;
	}

	internal static GameObject FxGroup(string name)
	{
		GameObject go = new GameObject(name);
		Wiring.Child(go.transform, "Particles").AddComponent<ParticleSystem>();
		go.SetActive(false);
		return go;
	}

	internal static void Key(KeyCode key, int frames = 1) { Host.HoldKey(key); Host.RunFrames(1); Host.HoldKey(key, false); Host.RunFrames(frames); }

	internal static void Press(string button) { Host.HoldButton(button); Host.RunFrames(1); Host.HoldButton(button, false); Host.RunFrames(1); }

	/// <summary>Runs frames holding a key until the condition holds (at most <paramref name="max"/>).</summary>
	internal static void WalkUntil(KeyCode key, Func<bool> done, int max = 300)
	{
		Host.HoldKey(key);
		for (int i = 0; i < max && !done(); i++) Host.RunFrames(1);
		Host.HoldKey(key, false);
	}

	internal static Vector2 ScreenOf(Vector3 world)
	{
		Camera cam = MagiManageCamera.Single.GetMainCamera();
		Vector3 v = cam.WorldToViewportPoint(world);
		return new Vector2(v.x * cam.pixelWidth, v.y * cam.pixelHeight);
	}

	internal static Vector2 ScreenOf(Transform ui) { return ui.position; }

	internal static void Press(Vector2 at) { Host.SetMouse(at.x, at.y); Host.HoldMouse(0); Host.RunFrames(1); }

	internal static void Release(Vector2 at) { Host.SetMouse(at.x, at.y); Host.HoldMouse(0, false); Host.RunFrames(2); }

	internal static void Click(Vector2 at) { Press(at); Release(at); }

	internal static void Click(Transform ui) { Click(ScreenOf(ui)); }

	internal static void Drag(Vector2 from, Vector2 to)
	{
		Press(from);
		Host.SetMouse(to.x, to.y);
		Host.RunFrames(1);
		Release(to);
	}

	internal static Transform PowerButton(MagiPower power) { return MagiPainter2.Single.PowerUIRoot.transform.Find(power.ToString()); }

	internal static Transform Eraser { get { return MagiPainter2.Single.PowerUIRoot.transform.Find("Eraser"); } }

	internal static string Count(MagiPower power) { return PowerButton(power).GetComponentInChildren<Text>().text; }

	internal static void Pick(MagiPower power) { Click(PowerButton(power)); }

	internal static void Paint(Vector3 world) { Click(ScreenOf(world)); }
}

/// <summary>The root scene's managers (RootScene's pieces) with a chosen start state; "dead" halves last <c>half</c> s.</summary>
internal static class TestRoot
{
	internal static MagiManageLevels Build(MagiLevelState start, float half = 0.5f)
	{
		RootScene.TransitionCamera(half);
		new GameObject("MagiSave").AddComponent<MagiSave>();
		RootScene.Music();
		return RootScene.Levels(start);
	}

	/// <summary>Registers a scene holding a main camera (as every scene of the game has) and what <paramref name="more"/> adds.</summary>
	internal static void Scene(string name, System.Action more = null)
	{
		Host.RegisterScene(name, () =>
		{
			new GameObject(name + "Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			if (more != null) more();
		});
	}
}

/// <summary>Collects the console's lines while alive, to find errors the player loop logs and swallows.</summary>
internal sealed class ConsoleLog : IDisposable
{
	readonly TextWriter m_Old = Console.Out;
	readonly StringWriter m_Log = new StringWriter();

	internal ConsoleLog() { Console.SetOut(m_Log); }

	internal string Text { get { return m_Log.ToString(); } }

	public void Dispose() { Console.SetOut(m_Old); }
}
