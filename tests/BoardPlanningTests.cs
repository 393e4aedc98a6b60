/*
 * Tests the planning phase of a level. A power bar shows how many zones of each power remain.
 * Painting places a MagiPowerZone and lowers its power's count, while invalid drops cost nothing
 * and erasing refunds. Placed zones can be dragged, and locked zones resist both dragging and
 * erasing. Each test builds the level with the hero at x -8 and the given powers, runs three
 * frames, and then drives mouse, pad and key input through LevelRig. It checks
 * MagiPowerZone.Painted and the counts shown as text.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BoardPlanningTests : GameTest
{
	/// <summary>
	/// World point used as the main painting spot.
	/// </summary>
	static readonly Vector3 A = new Vector3(2, 3, 0);

	/// <summary>
	/// The before callback runs while the level is built, so pre-placed objects exist when it
	/// starts. Three frames let the painter set up before its singleton is returned.
	/// </summary>
	static MagiPainter2 Level(MagiAvailablePowerSetup powers, Action before = null)
	{
		LevelRig.Build(heroX: -8, powers: powers, before: before);
		Frames(3);
		return MagiPainter2.Single;
	}

	/// <summary>
	/// Builds a zone as level data would hold it, with a radius of 1.5. The locked flag sets
	/// m_preventDelete.
	/// </summary>
	static MagiPowerZone Placed(MagiPower power, Vector3 at, bool locked = false)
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

	static string Save { get { return MagiUtils.GetGameSavePath(SceneManager.GetActiveScene()); } }

	[Fact]
	public void BoardPlanning_BarCountsAndPaintingConsumes()
	{
		using (var log = new ConsoleLog())
		{
			MagiPainter2 painter = Level(new MagiAvailablePowerSetup { Dash = 1, Jet = 2 });
			Assert.True(painter.IsPaintActive);
			Assert.Equal("1", LevelRig.Count(MagiPower.Dash));
			Assert.Equal("2", LevelRig.Count(MagiPower.Jet));
			// Fire was given no count, so its button is hidden.
			Assert.False(LevelRig.PowerButton(MagiPower.Fire).gameObject.activeSelf);

			LevelRig.Pick(MagiPower.Jet);
			LevelRig.Paint(A);
			// Only Jet's count drops, from 2 to 1, and the new zone sits at A under a parent named
			// "Painted".
			MagiPowerZone zone = Assert.Single(MagiPowerZone.Painted);
			Assert.Equal(MagiPower.Jet, zone.Power);
			Assert.True(Vector2.Distance(A, zone.transform.position) < 0.01f);
			Assert.Equal("Painted", zone.transform.parent.name);
			Assert.Equal("1", LevelRig.Count(MagiPower.Jet));
			Assert.Equal("1", LevelRig.Count(MagiPower.Dash));
			Assert.False(log.Text.Contains("Exception"), log.Text);
		}
	}

	[Fact]
	public void InvalidDropsAndErase_Refund()
	{
		Level(new MagiAvailablePowerSetup { Jet = 3 });
		LevelRig.Pick(MagiPower.Jet);
		LevelRig.Paint(A);
		Assert.Single(MagiPowerZone.Painted);
		Assert.Equal("2", LevelRig.Count(MagiPower.Jet));

		// A second paint one unit from the first zone leaves one zone and the count at 2.
		LevelRig.Paint(A + new Vector3(1, 0, 0));
		Assert.Single(MagiPowerZone.Painted);
		Assert.Equal("2", LevelRig.Count(MagiPower.Jet));

		// A drag from empty board onto the Jet button itself places nothing.
		LevelRig.Drag(LevelRig.ScreenOf(new Vector3(7, 3, 0)), LevelRig.ScreenOf(LevelRig.PowerButton(MagiPower.Jet)));
		Assert.Single(MagiPowerZone.Painted);
		Assert.Equal("2", LevelRig.Count(MagiPower.Jet));

		// A click at screen point (20, 540) places nothing.
		LevelRig.Click(new Vector2(20, 540));
		Assert.Single(MagiPowerZone.Painted);
		Assert.Equal("2", LevelRig.Count(MagiPower.Jet));

		LevelRig.Click(LevelRig.Eraser);
		Assert.True(MagiPainter2.Single.isErasing);
		// Erasing 0.1 away from the zone's centre still removes it and refunds Jet to 3.
		LevelRig.Paint(A + new Vector3(0.1f, 0, 0));
		Assert.Empty(MagiPowerZone.Painted);
		Assert.Equal("3", LevelRig.Count(MagiPower.Jet));
	}

	[Fact]
	public void PadCursor_ShowsWherePadPaints()
	{
		MagiPainter2 painter = Level(new MagiAvailablePowerSetup { Jet = 1 });
		// Pad: the right bumper picks the next power (Jet), A paints it at the pad cursor.
		LevelRig.Key(KeyCode.JoystickButton5);
		LevelRig.Key(KeyCode.JoystickButton0);
		MagiPowerZone zone = Assert.Single(MagiPowerZone.Painted);
		// The pad cursor must be shown and lie within one pixel of the zone's screen position.
		Transform cursor = painter.transform.Find("Canvas/Cursor");
		Assert.True(cursor.gameObject.activeSelf);
		Assert.True(Vector2.Distance(LevelRig.ScreenOf(zone.transform.position), cursor.position) < 1, cursor.position.ToString());
	}

	[Fact]
	public void PlacedZone_GrabbedAndMovedWithoutCost()
	{
		Level(new MagiAvailablePowerSetup { Jet = 1 });
		LevelRig.Pick(MagiPower.Jet);
		LevelRig.Paint(A);
		MagiPowerZone zone = Assert.Single(MagiPowerZone.Painted);

		// The grab starts 0.5 off the zone's centre and ends at (6.5, 2.5). The zone lands at (6,
		// 2), so the offset is kept and the zone moves by the drag's delta of (4, -1). Moving
		// costs nothing, so the count stays 0.
		LevelRig.Drag(LevelRig.ScreenOf(A + new Vector3(0.5f, 0.5f, 0)), LevelRig.ScreenOf(new Vector3(6.5f, 2.5f, 0)));
		Assert.Same(zone, Assert.Single(MagiPowerZone.Painted));
		Assert.True(Vector2.Distance(new Vector2(6, 2), zone.transform.position) < 0.01f);
		Assert.Equal("0", LevelRig.Count(MagiPower.Jet));
	}

	[Fact]
	public void PowerBar_LessPlacedZones_LockedZonesStay()
	{
		MagiPowerZone placed = null, locked = null;
		Level(new MagiAvailablePowerSetup { Jet = 2 }, () =>
		{
			placed = Placed(MagiPower.Jet, new Vector3(-3, 3, 0));
			locked = Placed(MagiPower.Jet, new Vector3(5, 3, 0), true);
		});
		// With Jet 2, the one unlocked pre-placed zone leaves a count of 1.
		Assert.Equal("1", LevelRig.Count(MagiPower.Jet));

		LevelRig.Pick(MagiPower.Jet);
		// The locked zone does not move. Instead a new zone is painted, giving three zones and a
		// count of 0.
		LevelRig.Drag(LevelRig.ScreenOf(locked.transform.position), LevelRig.ScreenOf(new Vector3(1, 6, 0)));
		Assert.Equal(new Vector3(5, 3, 0), locked.transform.position);
		Assert.Equal(3, MagiPowerZone.Painted.Count);
		Assert.Equal("0", LevelRig.Count(MagiPower.Jet));

		LevelRig.Click(LevelRig.Eraser);
		LevelRig.Paint(locked.transform.position);
		LevelRig.Paint(placed.transform.position);
		// The eraser leaves the locked zone alive and destroys the unlocked one, refunding one
		// Jet.
		Assert.True(locked);
		Assert.False(placed);
		Assert.Equal(2, MagiPowerZone.Painted.Count);
		Assert.Equal("1", LevelRig.Count(MagiPower.Jet));
	}

	[Fact]
	public void CubeSlots_OnePerCubeOfTheLevel()
	{
		// Two cubes and one clue are built, but only the two cubes get a slot, each showing the
		// silhouette sprite.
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
		LevelRig.Pick(MagiPower.Jet);
		LevelRig.Paint(A);
		// F3 with no save file yet changes nothing and creates no file.
		LevelRig.Key(KeyCode.F3);
		Assert.Single(MagiPowerZone.Painted);
		Assert.False(File.Exists(Save));

		// F2 writes the save. A second zone then uses the last Jet, and F3 restores the saved
		// layout: one zone at A and the count back to 1.
		LevelRig.Key(KeyCode.F2);
		Assert.True(File.Exists(Save));
		LevelRig.Paint(new Vector3(7, 3, 0));
		Assert.Equal(2, MagiPowerZone.Painted.Count);
		Assert.Equal("0", LevelRig.Count(MagiPower.Jet));

		LevelRig.Key(KeyCode.F3);
		MagiPowerZone zone = Assert.Single(MagiPowerZone.Painted);
		Assert.True(Vector2.Distance(A, zone.transform.position) < 0.01f);
		Assert.Equal(MagiPower.Jet, zone.Power);
		Assert.Equal("1", LevelRig.Count(MagiPower.Jet));
	}

	[Fact]
	public void RestartDialog_NoKeepsYesDeletesSaveAndReloads()
	{
		MagiPainter2 painter = Level(new MagiAvailablePowerSetup { Jet = 1 });
		LevelRig.Pick(MagiPower.Jet);
		LevelRig.Paint(A);
		LevelRig.Key(KeyCode.F2);
		// Play ends painting mode and shows the restart button.
		LevelRig.Click(painter.BtnPlay.transform);
		Assert.False(painter.IsPaintActive);
		Assert.True(painter.BtnRestart.activeSelf);

		Transform dialog = painter.m_RestartDialog.transform;
		LevelRig.Click(painter.BtnRestart.transform);
		Assert.True(dialog.gameObject.activeSelf);
		// "No" closes the dialog and keeps the save file.
		LevelRig.Click(dialog.Find("No"));
		Assert.False(dialog.gameObject.activeSelf);
		Assert.True(File.Exists(Save));

		// The hero is moved away first, so the reload shows by its return to x -8.
		MagiHero.Single.transform.position = new Vector3(6, 3.25f, 0);
		LevelRig.Click(painter.BtnRestart.transform);
		LevelRig.Click(dialog.Find("Yes"));
		Assert.False(dialog.gameObject.activeSelf);
		// "Yes" deletes the save file. After 40 frames painting is active again and the hero is
		// back at its start.
		Assert.False(File.Exists(Save));
		Frames(40);
		Assert.True(painter.IsPaintActive);
		Assert.Equal(-8, MagiHero.Single.transform.position.x, 2);
	}
}
