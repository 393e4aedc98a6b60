/*
 * Tests for boards and level ends. Heard is a test watcher that records every info sent for one
 * trigger. TwoBoards builds a level whose first board ends in a board end leading to a second
 * board. Crate gives a non-hero physics object so the tests can show that only the hero sets off
 * board ends and level ends. The other tests follow a finished level back to the world map, check
 * the order in which the HUD and game layer are shown, and check the end of a prototype scene.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Trigger = Observer.AchievementTrigger;

/// <summary>Records every notification of its trigger.</summary>
internal sealed class Heard : Achievement
{
	/// <summary>
	/// Infos passed to OnNotify, in the order received.
	/// </summary>
	internal readonly List<object> Infos = new List<object>();

	/// <summary>
	/// The constructor is private, so instances come only from Watch, which registers each one with
	/// Observer.
	/// </summary>
	Heard(Trigger trigger) : base("TEST_HEARD", trigger) { }

	/// <summary>
	/// Records the info without calling the base method.
	/// </summary>
	public override void OnNotify(object infos) { Infos.Add(infos); }

	internal static Heard Watch(Trigger trigger)
	{
		var heard = new Heard(trigger);
		Observer.AddWatcher(heard);
		return heard;
	}
}

public class BoardTests : GameTest
{
	/// <summary>
	/// The first board comes from LevelRig with one Jet. Board02 gets the given powers, and a 2 by
	/// 6 board end at (9, 3) links it to the first board.
	/// </summary>
	static (MagiBoard, MagiBoard) TwoBoards(MagiAvailablePowerSetup second)
	{
		MagiBoard b2 = null;
		LevelRig.Build(() =>
		{
			b2 = LevelRig.Board("Board02", 30, second, false, -8);
			LevelScene.BuildBoardEnd(LevelRig.First, b2, new Vector3(9, 3, 0), new Vector2(2, 6));
		}, heroX: -8, powers: new MagiAvailablePowerSetup { Jet = 1 });
		Frames(3);
		return (LevelRig.First, b2);
	}

	/// <summary>
	/// A plain physics body, not the hero, for checking that triggers ignore other objects.
	/// </summary>
	static GameObject Crate(Vector3 at)
	{
		GameObject go = Wiring.Child(null, "Crate", at);
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<BoxCollider2D>();
		return go;
	}

	/// <summary>
	/// Moves the object and runs three frames so triggers can react.
	/// </summary>
	static void Enter(GameObject who, Vector3 at) { who.transform.position = at; Frames(3); }

	[Fact]
	public void BoardEnd_ActivatesNextBoard()
	{
		var (b1, b2) = TwoBoards(new MagiAvailablePowerSetup { Dash = 2 });
		LevelRig.Pick(MagiPower.Jet);
		LevelRig.Paint(new Vector3(2, 3, 0));
		Assert.Single(MagiPowerZone.Painted);
		LevelRig.Click(MagiPainter2.Single.BtnPlay.transform);
		Assert.False(MagiPainter2.Single.IsPaintActive);

		// Entering the board end switches to b2 and moves the hero to x 22. It clears the painted
		// zones, reopens painting, shows b2's Dash count with Jet hidden, and plays the board
		// end's sound.
		Enter(MagiHero.Single.gameObject, new Vector3(9, 3.25f, 0));
		Assert.Same(b2, MagiBoard.GetCurrent());
		Assert.Equal(22, MagiHero.Single.transform.position.x, 2);
		Assert.Empty(MagiPowerZone.Painted);
		Assert.True(MagiPainter2.Single.IsPaintActive);
		Assert.Equal("2", LevelRig.Count(MagiPower.Dash));
		Assert.False(LevelRig.PowerButton(MagiPower.Jet).gameObject.activeSelf);
		Assert.True(b1.GetComponentInChildren<MagiBoardEnd>().GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void BoardEnd_OnlyHeroOnItsBoard_EmptyBarKeepsEraser()
	{
		var (b1, b2) = TwoBoards(new MagiAvailablePowerSetup());
		GameObject box = Crate(Vector3.zero);
		// The crate leaves the first board current.
		Enter(box, new Vector3(9, 3, 0));
		Assert.Same(b1, MagiBoard.GetCurrent());
		Object.DestroyImmediate(box);

		using (var log = new ConsoleLog())
		{
			Enter(MagiHero.Single.gameObject, new Vector3(9, 3.25f, 0));
			Assert.Same(b2, MagiBoard.GetCurrent());
			// Entering the same spot again while on b2 changes nothing, and the hero stays at x 9.
			Enter(MagiHero.Single.gameObject, new Vector3(9, 3.25f, 0));
			Assert.Same(b2, MagiBoard.GetCurrent());
			Assert.Equal(9, MagiHero.Single.transform.position.x, 2);

			// With an empty power setup the eraser still works and nothing throws.
			LevelRig.Click(LevelRig.Eraser);
			Assert.True(MagiPainter2.Single.isErasing);
			Assert.False(log.Text.Contains("Exception"), log.Text);
		}
	}

	[Fact]
	public void GameLayerShownBeforePainter_NextBoardPowerPicked()
	{
		// The game layer is first shown while the HUD (painter and power bar) is hidden.
		TwoBoards(new MagiAvailablePowerSetup { Dash = 1, Jet = 1 });
		GameObject hud = MagiPainter2.Single.gameObject;
		UILayer_Game first = hud.GetComponentInChildren<UILayer_Game>();
		// The original game layer is disabled. A second one, sharing its cursor and with no touch
		// interface, is built inactive and activated before the HUD. The next board's Jet must
		// still be pickable and paintable at (30, 4).
		first.enabled = false;
		hud.SetActive(false);
		var ui = new GameObject("GameUI");
		ui.SetActive(false);
		ui.AddComponent<UILayer_Game>().Set("cursor", first.Get<GameObject>("cursor")).Set("touchInterface", new GameObject[0]);
		ui.SetActive(true);
		hud.SetActive(true);

		Enter(MagiHero.Single.gameObject, new Vector3(9, 3.25f, 0));
		LevelRig.Pick(MagiPower.Jet);
		LevelRig.Paint(new Vector3(30, 4, 0));
		Assert.Equal(MagiPower.Jet, Assert.Single(MagiPowerZone.Painted).Power);
	}

	[Fact]
	public void EndLevel_HandsResultsToWorldMap()
	{
		// Full run: root scene, slot 0, then the world map after 60 frames. A level-finish
		// achievement is registered for the test level so its completion can be checked at the
		// end.
		WorldMapScene.Register();
		LevelScene.Register();
		LoadScene(RootScene.Name, RootScene.Build);
		RootScene.ChooseSlot(0);
		Frames(60);
		Assert.Equal(WorldMapScene.Name, Active);
		Achievement finish = new Achievement_LevelFinish("TEST_L1", LevelScene.Name);
		Observer.AddWatcher(finish);

		MagiManageLevels.Single.LoadLevel(LevelScene.Name, 1, 0, TransitionCamera.ETransition.None);
		Frames(60);
		Assert.Equal(LevelScene.Name, Active);
		GameObject hero = MagiHero.Single.gameObject;
		// Standing 1.5 above Cube01 collects it, and the cube object is gone.
		Enter(hero, GameObject.Find("Cube01").transform.position + new Vector3(0, 1.5f, 0));
		Assert.Null(GameObject.Find("Cube01"));
		Enter(hero, Object.FindObjectOfType<MagiEndLevel>().transform.position);
		Frames(120);

		// Back on the world map the waypoint is complete, the second level is unlocked, one cube
		// is recorded with its level name, and the achievement is done.
		Assert.Equal(WorldMapScene.Name, Active);
		MagiSave.WorldMapData map = MagiSave.Single.GameData.WorldMapData;
		Assert.Contains(LevelScene.Name, map.CompletWaypoints);
		Assert.Contains(WorldMapScene.SecondLevel, map.UnlockedWaypoints);
		MagiCollectibles.CollectiblesData cube = Assert.Single(MagiSave.Single.GameData.CollectiblesData.CollectiblesGathered);
		Assert.Equal("Cube01", cube.CubeName);
		Assert.Equal(LevelScene.Name, cube.LevelName);
		Assert.True(finish.isComplet);
	}

	[Fact]
	public void EndLevel_OnlyHeroFinishes_Once()
	{
		// A marker object shows that the world map scene was loaded.
		Host.RegisterScene(WorldMapScene.Name, () => new GameObject("MapMarker"));
		MagiEndLevel end = null;
		LevelRig.Build(() => end = LevelScene.BuildEndLevel(new Vector3(6, 3, 0), new Vector2(2, 6)), heroX: -8);
		Frames(3);
		Heard heard = Heard.Watch(Trigger.LevelFinish);
		GameObject box = Crate(Vector3.zero);
		Enter(box, end.transform.position);
		// A crate at the level end sends no LevelFinish.
		Assert.Empty(heard.Infos);
		Object.DestroyImmediate(box);

		Enter(MagiHero.Single.gameObject, end.transform.position);
		// The cheat finish after the hero's own finish adds no second notification, so only the
		// scene name is heard once.
		MagiPainter2.Single.OnCheat_FinishLevel();
		Assert.Equal(new object[] { LevelRig.Scene }, heard.Infos);
		Frames(120);
		Assert.Equal(WorldMapScene.Name, Active);
		Assert.NotNull(GameObject.Find("MapMarker"));
	}

	[Fact]
	public void EndOfPrototype_LoadsNextSceneAndDeletesSave()
	{
		// The portal at the origin carries EndOfPrototype with "next" as its target, and a crate
		// starts at (0, 4).
		Host.RegisterScene("next", () => new GameObject("NextMarker"));
		LoadScene("proto", () =>
		{
			new GameObject("Board").AddComponent<MagiBoard>().DefaultBoard = true;
			var portal = new GameObject("Portal");
			portal.AddComponent<BoxCollider2D>().isTrigger = true;
			portal.AddComponent<EndOfPrototype>().NextSceneName = "next";
			Crate(new Vector3(0, 4, 0));
		});
		Frames(1);
		string save = MagiUtils.GetGameSavePath(SceneManager.GetActiveScene());
		// A save file is written after the first frame so its deletion can be checked.
		Directory.CreateDirectory(DataPath);
		File.WriteAllText(save, "layout");
		Frames(10);
		// Still on "proto" after 10 frames and on "next" after 50 more, with the save file gone.
		Assert.Equal("proto", Active);
		Frames(50);
		Assert.Equal("next", Active);
		Assert.NotNull(GameObject.Find("NextMarker"));
		Assert.False(File.Exists(save));
	}
}
