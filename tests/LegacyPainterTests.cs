/*
 * Drives the legacy MagiPainter through simulated mouse and key input on a scene built in code.
 * Level builds the painter with its zone models and a board, then resets the power budget and
 * enters paint mode. Each test then picks a power with an IMGUI button or a number key, paints at
 * world points through LevelRig, and checks MagiPowerZone.Painted and the remaining counts. The
 * static painter and board are set inside Level's scene callback, so every test calls Level before
 * anything else.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LegacyPainterTests : GameTest
{
	// IMGUI buttons: 96 px squares 10 px below the top; power p sits at (0.2 + 0.05 p) of the width.
	static Vector2 GuiButton(float widthFraction) { return new Vector2(1920 * widthFraction + 48, 1080 - 58); }
	static Vector2 PowerButton(MagiPower p) { return GuiButton(0.2f + 0.05f * (int)p); }
	static readonly Vector2 Reset = GuiButton(0.85f), Start = GuiButton(0.9f);
	/// <summary>
	/// World point for the first painted zone in each test; later points are offsets from it.
	/// </summary>
	static readonly Vector3 A = new Vector3(2, 3, 0);

	static MagiPainter painter;
	static MagiBoard board;

	/// <summary>
	/// The painter with its zone models (children named after the powers, in an inactive folder), the folder
	/// for painted zones and its restart dialog; a board with the hero, put in paint mode with a budget.
	/// </summary>
	static void Level(MagiAvailablePowerSetup powers)
	{
		LoadScene("legacy", () =>
		{
			LevelScene.BuildCamera(new Vector3(0, 5, -10)).target = LevelScene.BuildHero(new Vector3(-8, 3.25f, 0)).transform;
			LevelScene.Ground("Ground", new Vector2(0, -1), new Vector2(40, 2));
			board = LevelRig.Board("Board01", 0, new MagiAvailablePowerSetup(), true, -8);

			var go = new GameObject("Painter");
			GameObject models = Wiring.Child(go.transform, MagiPainter.m_ModelsFolderName);
			foreach (MagiPower p in new[] { MagiPower.Dash, MagiPower.Jet })
			{
				GameObject model = Wiring.Child(models.transform, p.ToString());
				model.AddComponent<SpriteRenderer>();
				var zone = model.AddComponent<MagiPowerZone>();
				zone.Power = p;
				zone.Radius = 1.5f;
			}
			models.SetActive(false);
			Wiring.Child(go.transform, MagiPainter.m_PaintedFolderName);
			Wiring.Child(Wiring.Child(go.transform, "UI").transform, "UI__RestartDialog").AddComponent<Canvas>();
			painter = go.AddComponent<MagiPainter>();
			painter.WrongPlaceModel = Wiring.Child(go.transform, "WrongPlace");
		});
		// Runs after LoadScene has returned, because painter and board are only assigned inside
		// the scene callback.
		painter.ResetPaintLevel(powers);
		painter.EnterPaintMode(board.PaintCamera);
		Frames(2);
	}

	/// <summary>
	/// Reads the painter's non-public count field by name, so renaming that field breaks every
	/// count assertion.
	/// </summary>
	static int Left(MagiPower p) { return painter.Get<MagiAvailablePowerSetup>("mCurrentPowersCount").GetPower(p); }

	[Fact]
	public void LegacyPainter_PicksPowerAndPlacesZoneWithMouse()
	{
		using (var log = new ConsoleLog())
		{
			Level(new MagiAvailablePowerSetup { Dash = 1, Jet = 1 });
			LevelRig.Click(PowerButton(MagiPower.Jet));
			LevelRig.Paint(A);
			MagiPowerZone zone = Assert.Single(MagiPowerZone.Painted);
			Assert.Equal(MagiPower.Jet, zone.Power);
			Assert.True(Vector2.Distance(A, zone.transform.position) < 0.01f);
			Assert.Equal(0, Left(MagiPower.Jet));
			Assert.Equal(1, Left(MagiPower.Dash));

			// Jet's budget is now 0, so a paint far from the first zone must place nothing. The
			// log check catches exceptions that the player loop logs without failing the test.
			LevelRig.Paint(new Vector3(7, 3, 0));
			Assert.Single(MagiPowerZone.Painted);
			Assert.False(log.Text.Contains("Exception"), log.Text);
		}
	}

	[Fact]
	public void LegacyPainter_OverlapAndEraseRefund()
	{
		Level(new MagiAvailablePowerSetup { Jet = 2 });
		LevelRig.Key(KeyCode.Alpha5);
		LevelRig.Paint(A);
		// One unit right of A lies within the 1.5 radius of the first zone, so the painter rejects
		// it and the Jet count stays at 1.
		LevelRig.Paint(A + new Vector3(1, 0, 0));
		Assert.Single(MagiPowerZone.Painted);
		Assert.Equal(1, Left(MagiPower.Jet));

		LevelRig.Key(KeyCode.Alpha1);
		// Key 1 acts as the eraser here: a click 0.1 above A falls inside the zone, removes it and
		// refunds its Jet, bringing the count back to 2.
		LevelRig.Paint(A + new Vector3(0, 0.1f, 0));
		Assert.Empty(MagiPowerZone.Painted);
		Assert.Equal(2, Left(MagiPower.Jet));
	}

	[Fact]
	public void LegacyPainter_ReleaseInButtonBand_DropsOverlappingZone()
	{
		Level(new MagiAvailablePowerSetup { Jet = 2 });
		LevelRig.Key(KeyCode.Alpha5);
		LevelRig.Paint(A);
		Vector2 near = LevelRig.ScreenOf(A + new Vector3(1, 0, 0));
		// The press starts on empty ground and the mouse moves over a spot that overlaps the zone.
		// The release lands at y 1050, inside the button band (1022 ± 48), and the test checks
		// that no second zone appears and no Jet is spent.
		LevelRig.Press(LevelRig.ScreenOf(new Vector3(7, 3, 0)));
		Host.SetMouse(near.x, near.y);
		Frames(1);
		LevelRig.Release(new Vector2(near.x, 1050));
		Assert.Single(MagiPowerZone.Painted);
		Assert.Equal(1, Left(MagiPower.Jet));
	}

	[Fact]
	public void LegacyPainter_ResetShowsDialog_StartSavesAndReentryLoads()
	{
		Level(new MagiAvailablePowerSetup { Jet = 1 });
		GameObject dialog = painter.transform.Find("UI/UI__RestartDialog").gameObject;
		Assert.False(dialog.activeSelf);
		LevelRig.Click(PowerButton(MagiPower.Jet));
		LevelRig.Paint(A);

		LevelRig.Click(Reset);
		Assert.True(dialog.activeSelf);
		// Start leaves paint mode and writes the scene's save file, which the next steps reload.
		LevelRig.Click(Start);
		Assert.False(painter.IsPaintActive);
		Assert.True(File.Exists(MagiUtils.GetGameSavePath(SceneManager.GetActiveScene())));

		painter.DeleteAllPaintZones();
		Frames(1);
		Assert.Empty(MagiPowerZone.Painted);
		// Re-entering paint mode rebuilds the zone saved by Start at A and restores the spent Jet
		// count.
		painter.EnterPaintMode(board.PaintCamera);
		MagiPowerZone zone = Assert.Single(MagiPowerZone.Painted);
		Assert.True(Vector2.Distance(A, zone.transform.position) < 0.01f);
		Assert.Equal(0, Left(MagiPower.Jet));
	}
}
