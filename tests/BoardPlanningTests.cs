using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A level opened on its own (AutoLoadRoot) with the root's managers, LevelScene's camera, HUD and hero, and
/// ground; boards are added by the tests. Input goes through the mouse as the player gives it.
/// </summary>
internal static class BoardLevel
{
	internal const string Scene = "level";

	internal static void ResetStatics()
	{
		MagiBoard.WipeBoards();
		MagiPowerZone.Painted.Clear();
		MagiCollectibles.All.Clear();
		MagiPainter2.NewBoardActivated = null;
		UIManager.lastDevice = InputDevice.Keyboard;
		StandaloneInputModuleCustom.ActivateMouseProcess = true;
	}

	internal static MagiPainter2 Build(float heroX = -8)
	{
		new GameObject("AutoLoadRoot").AddComponent<AutoLoadRoot>();
		RootScene.TransitionCamera(0.5f);
		new GameObject("MagiSave").AddComponent<MagiSave>();
		RootScene.Music();
		RootScene.EventSystem();
		RootScene.Levels(MagiLevelState.Level);
		MagiCamera cam = LevelScene.BuildCamera(new Vector3(0, 5, -10));
		MagiPainter2 painter = LevelScene.BuildHud(LevelScene.PowerZonePrefabs());
		cam.target = LevelScene.BuildHero(new Vector3(heroX, 3.25f, 0)).transform;
		LevelScene.Ground("Ground", new Vector2(20, -1), new Vector2(80, 2));
		return painter;
	}

	/// <summary>A board whose paint camera looks at (x, 5) from 10 units back; spawn 8 units left of x.</summary>
	internal static MagiBoard Board(string name, float x, MagiAvailablePowerSetup powers, bool first)
	{
		return LevelScene.BuildBoard(name, new Vector3(x, 0, 0), new Vector3(x, 5, -10), new Vector3(x - 8, 3.25f, 0), null, powers, first);
	}

	internal static MagiPowerZone Zone(MagiPower power, Vector3 at, bool locked = false)
	{
		var go = new GameObject("Placed" + power);
		go.transform.position = at;
		go.AddComponent<SpriteRenderer>();
		var zone = go.AddComponent<MagiPowerZone>();
		zone.Power = power;
		zone.Radius = 1.5f;
		zone.m_preventDelete = locked;
		return zone;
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

	internal static void Drag(Vector2 from, Vector2 to)
	{
		Press(from);
		Host.SetMouse(to.x, to.y);
		Host.RunFrames(1);
		Release(to);
	}

	internal static void Key(KeyCode key) { Host.HoldKey(key); Host.RunFrames(1); Host.HoldKey(key, false); Host.RunFrames(1); }

	internal static Transform PowerButton(MagiPower power) { return MagiPainter2.Single.PowerUIRoot.transform.Find(power.ToString()); }

	internal static string Count(MagiPower power) { return PowerButton(power).GetComponentInChildren<Text>().text; }

	internal static void Pick(MagiPower power) { Click(ScreenOf(PowerButton(power))); }

	internal static void Paint(Vector3 world) { Click(ScreenOf(world)); }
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

public class BoardPlanningTests : GameTest
{
	static readonly Vector3 A = new Vector3(2, 3, 0);

	public BoardPlanningTests() { BoardLevel.ResetStatics(); }

	static MagiPainter2 Level(MagiAvailablePowerSetup powers, Action before = null)
	{
		MagiPainter2 painter = null;
		LoadScene(BoardLevel.Scene, () =>
		{
			if (before != null) before();
			painter = BoardLevel.Build();
			BoardLevel.Board("Board01", 0, powers, true);
		});
		Frames(3);
		return painter;
	}

	static string Save { get { return MagiUtils.GetGameSavePath(SceneManager.GetActiveScene()); } }

	[Fact]
	public void BoardPlanning_BarCountsAndPaintingConsumes()
	{
		using (var log = new ConsoleLog())
		{
			MagiPainter2 painter = Level(new MagiAvailablePowerSetup { Dash = 1, Jet = 2 });
			Assert.True(painter.IsPaintActive);
			Assert.Equal("1", BoardLevel.Count(MagiPower.Dash));
			Assert.Equal("2", BoardLevel.Count(MagiPower.Jet));
			Assert.False(BoardLevel.PowerButton(MagiPower.Fire).gameObject.activeSelf);

			BoardLevel.Pick(MagiPower.Jet);
			BoardLevel.Paint(A);
			MagiPowerZone zone = Assert.Single(MagiPowerZone.Painted);
			Assert.Equal(MagiPower.Jet, zone.Power);
			Assert.True(Vector2.Distance(A, zone.transform.position) < 0.01f);
			Assert.Equal("Painted", zone.transform.parent.name);
			Assert.Equal("1", BoardLevel.Count(MagiPower.Jet));
			Assert.Equal("1", BoardLevel.Count(MagiPower.Dash));
			Assert.False(log.Text.Contains("Exception"), log.Text);
		}
	}

	[Fact]
	public void InvalidDropsAndErase_Refund()
	{
		Level(new MagiAvailablePowerSetup { Jet = 3 });
		BoardLevel.Pick(MagiPower.Jet);
		BoardLevel.Paint(A);
		Assert.Single(MagiPowerZone.Painted);
		Assert.Equal("2", BoardLevel.Count(MagiPower.Jet));

		BoardLevel.Paint(A + new Vector3(1, 0, 0));
		Assert.Single(MagiPowerZone.Painted);
		Assert.Equal("2", BoardLevel.Count(MagiPower.Jet));

		BoardLevel.Drag(BoardLevel.ScreenOf(new Vector3(7, 3, 0)), BoardLevel.ScreenOf(BoardLevel.PowerButton(MagiPower.Jet)));
		Assert.Single(MagiPowerZone.Painted);
		Assert.Equal("2", BoardLevel.Count(MagiPower.Jet));

		BoardLevel.Click(new Vector2(20, 540));
		Assert.Single(MagiPowerZone.Painted);
		Assert.Equal("2", BoardLevel.Count(MagiPower.Jet));

		BoardLevel.Click(BoardLevel.ScreenOf(MagiPainter2.Single.PowerUIRoot.transform.Find("Eraser")));
		Assert.True(MagiPainter2.Single.isErasing);
		BoardLevel.Paint(A + new Vector3(0.1f, 0, 0));
		Assert.Empty(MagiPowerZone.Painted);
		Assert.Equal("3", BoardLevel.Count(MagiPower.Jet));
	}

	[Fact]
	public void PlacedZone_GrabbedAndMovedWithoutCost()
	{
		Level(new MagiAvailablePowerSetup { Jet = 1 });
		BoardLevel.Pick(MagiPower.Jet);
		BoardLevel.Paint(A);
		MagiPowerZone zone = Assert.Single(MagiPowerZone.Painted);

		BoardLevel.Drag(BoardLevel.ScreenOf(A + new Vector3(0.5f, 0.5f, 0)), BoardLevel.ScreenOf(new Vector3(6.5f, 2.5f, 0)));
		Assert.Same(zone, Assert.Single(MagiPowerZone.Painted));
		Assert.True(Vector2.Distance(new Vector2(6, 2), zone.transform.position) < 0.01f);
		Assert.Equal("0", BoardLevel.Count(MagiPower.Jet));
	}

	[Fact]
	public void PowerBar_LessPlacedZones_LockedZonesStay()
	{
		MagiPowerZone placed = null, locked = null;
		Level(new MagiAvailablePowerSetup { Jet = 2 }, () =>
		{
			placed = BoardLevel.Zone(MagiPower.Jet, new Vector3(-3, 3, 0));
			locked = BoardLevel.Zone(MagiPower.Jet, new Vector3(5, 3, 0), true);
		});
		Assert.Equal("1", BoardLevel.Count(MagiPower.Jet));

		BoardLevel.Pick(MagiPower.Jet);
		BoardLevel.Drag(BoardLevel.ScreenOf(locked.transform.position), BoardLevel.ScreenOf(new Vector3(1, 6, 0)));
		Assert.Equal(new Vector3(5, 3, 0), locked.transform.position);
		Assert.Equal(3, MagiPowerZone.Painted.Count);
		Assert.Equal("0", BoardLevel.Count(MagiPower.Jet));

		BoardLevel.Click(BoardLevel.ScreenOf(MagiPainter2.Single.PowerUIRoot.transform.Find("Eraser")));
		BoardLevel.Paint(locked.transform.position);
		BoardLevel.Paint(placed.transform.position);
		Assert.True(locked);
		Assert.False(placed);
		Assert.Equal(2, MagiPowerZone.Painted.Count);
		Assert.Equal("1", BoardLevel.Count(MagiPower.Jet));
	}

	[Fact]
	public void CubeSlots_OnePerCubeOfTheLevel()
	{
		MagiPainter2 painter = Level(new MagiAvailablePowerSetup { Jet = 1 }, () =>
		{
			LevelScene.BuildCube("Cube01", new Vector3(3, 6, 0));
			LevelScene.BuildCube("Cube02", new Vector3(6, 6, 0));
			LevelScene.BuildCube("Clue01", new Vector3(9, 6, 0)).m_Type = MagiCollectibles.MagiCollectiblesType.Clue;
		});
		Transform slots = painter.collectibleRoot.transform;
		Assert.Equal(2, slots.childCount);
		foreach (Transform slot in slots) Assert.Same(painter.CollectibleSilouette, slot.GetComponent<Image>().sprite);
	}

	[Fact]
	public void F2SavesAndF3LoadsLayout()
	{
		Level(new MagiAvailablePowerSetup { Jet = 2 });
		BoardLevel.Pick(MagiPower.Jet);
		BoardLevel.Paint(A);
		BoardLevel.Key(KeyCode.F3);
		Assert.Single(MagiPowerZone.Painted);
		Assert.False(File.Exists(Save));

		BoardLevel.Key(KeyCode.F2);
		Assert.True(File.Exists(Save));
		BoardLevel.Paint(new Vector3(7, 3, 0));
		Assert.Equal(2, MagiPowerZone.Painted.Count);
		Assert.Equal("0", BoardLevel.Count(MagiPower.Jet));

		BoardLevel.Key(KeyCode.F3);
		MagiPowerZone zone = Assert.Single(MagiPowerZone.Painted);
		Assert.True(Vector2.Distance(A, zone.transform.position) < 0.01f);
		Assert.Equal(MagiPower.Jet, zone.Power);
		Assert.Equal("1", BoardLevel.Count(MagiPower.Jet));
	}

	[Fact]
	public void RestartDialog_NoKeepsYesDeletesSaveAndReloads()
	{
		MagiPainter2 painter = Level(new MagiAvailablePowerSetup { Jet = 1 });
		BoardLevel.Pick(MagiPower.Jet);
		BoardLevel.Paint(A);
		BoardLevel.Key(KeyCode.F2);
		BoardLevel.Click(BoardLevel.ScreenOf(painter.BtnPlay.transform));
		Assert.False(painter.IsPaintActive);
		Assert.True(painter.BtnRestart.activeSelf);

		Transform dialog = painter.m_RestartDialog.transform;
		BoardLevel.Click(BoardLevel.ScreenOf(painter.BtnRestart.transform));
		Assert.True(dialog.gameObject.activeSelf);
		BoardLevel.Click(BoardLevel.ScreenOf(dialog.Find("No")));
		Assert.False(dialog.gameObject.activeSelf);
		Assert.True(File.Exists(Save));

		MagiHero.Single.transform.position = new Vector3(6, 3.25f, 0);
		BoardLevel.Click(BoardLevel.ScreenOf(painter.BtnRestart.transform));
		BoardLevel.Click(BoardLevel.ScreenOf(dialog.Find("Yes")));
		Assert.False(dialog.gameObject.activeSelf);
		Assert.False(File.Exists(Save));
		Frames(40);
		Assert.True(painter.IsPaintActive);
		Assert.Equal(-8, MagiHero.Single.transform.position.x, 2);
	}
}
