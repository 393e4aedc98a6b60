/*
 * Tests cube collectibles and clues. Cubes are picked up by walking into them and fill a HUD slot.
 * A reload gives a cube back until the hero has moved on to another board. Save entries keyed by
 * scene and cube name start a cube collected. Clue tests share the fields set by the Clues scene
 * builder; each sets the save's clue count and runs frames before calling the manager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CollectibleTests : GameTest
{
	/// <summary>
	/// Reads the sprite of the i-th child under the painter's collectibleRoot. Tests compare it by
	/// reference with CollectibleSilouette (not yet collected) or CollectibleImage (collected).
	/// </summary>
	static Sprite Slot(int i)
	{
		return MagiPainter2.Single.collectibleRoot.transform.GetChild(i).GetComponent<Image>().sprite;
	}

	/// <summary>
	/// Runs two frames after reloading, before the caller asserts on the rebuilt level.
	/// </summary>
	static void Reload()
	{
		MagiManageLevels.Single.ReloadCurrentLevel();
		Frames(2);
	}

	[Fact]
	public void Cube_CollectedFillsSlot_ReturnsOnResetUnlessLocked()
	{
		MagiCollectibles cube = null;
		MagiBoard board2 = null;
		// The cube at x 4 lies before the board end at x 10, so walking right to Board02 passes
		// through it.
		MagiHero hero = LevelRig.Build(() =>
		{
			cube = LevelScene.BuildCube("Cube01", new Vector3(4, 2, 0));
			board2 = LevelRig.Board("Board02", 30, new MagiAvailablePowerSetup(), false);
			LevelScene.BuildBoardEnd(LevelRig.First, board2, new Vector3(10, 3), new Vector2(1, 6));
		});
		MagiPainter2 painter = MagiPainter2.Single;
		LevelRig.Play();
		Assert.Same(painter.CollectibleSilouette, Slot(0));

		LevelRig.WalkUntil(KeyCode.RightArrow, () => cube.Collected);
		Frames(2);
		Assert.True(cube.Collected);
		Assert.False(cube.gameObject.activeSelf);
		Assert.Same(painter.CollectibleImage, Slot(0));

		// First reload while still on the first board: the cube comes back and its slot shows the
		// silhouette again.
		Reload();
		Assert.False(cube.Collected);
		Assert.True(cube.gameObject.activeSelf);
		Assert.Same(painter.CollectibleSilouette, Slot(0));

		LevelRig.Play();
		// This walk collects the cube again on the way to the board end, which is why Collected is
		// true again here.
		LevelRig.WalkUntil(KeyCode.RightArrow, () => MagiBoard.GetCurrent() == board2);
		Assert.Same(board2, MagiBoard.GetCurrent());
		Assert.True(cube.Collected);
		// Once Board02 is current, a reload keeps the cube collected and its slot filled.
		Reload();
		Assert.True(cube.Collected);
		Assert.False(cube.gameObject.activeSelf);
		Assert.Same(painter.CollectibleImage, Slot(0));
	}

	[Fact]
	public void Cube_InSaveStartsCollected()
	{
		MagiCollectibles saved = null, other = null;
		// The save is filled before "lvl" loads, so the cubes read it when the scene builds.
		LoadScene("root", () => TestRoot.Build(MagiLevelState.None));
		MagiSave.Single.SetSlotNbr(0);
		var data = new MagiCollectibles.CollectiblesData(MagiCollectibles.MagiCollectiblesType.Cube, "lvl", "Cube01");
		MagiSave.Single.AddCollectibles(data);
		// Keyed to scene "other", so Cube02 in "lvl" must stay active even though the names would
		// match a Cube02 there.
		MagiSave.Single.AddCollectibles(new MagiCollectibles.CollectiblesData(MagiCollectibles.MagiCollectiblesType.Cube, "other", "Cube02"));

		Host.RegisterScene("lvl", () =>
		{
			MagiCamera cam = LevelScene.BuildCamera(new Vector3(0, 5, -20));
			LevelScene.BuildHud(LevelScene.PowerZonePrefabs());
			cam.target = LevelScene.BuildHero(LevelRig.Spawn).transform;
			LevelScene.Ground("Ground", new Vector2(0, -1), new Vector2(80, 2));
			LevelRig.Board("Board01", 0, new MagiAvailablePowerSetup(), true);
			saved = LevelScene.BuildCube("Cube01", new Vector3(4, 2, 0));
			other = LevelScene.BuildCube("Cube02", new Vector3(8, 2, 0));
		});
		SceneManager.LoadScene("lvl", LoadSceneMode.Additive);
		Frames(2);
		Assert.True(saved.Datas.Equals(data));
		Assert.True(saved.Collected);
		Assert.False(saved.gameObject.activeSelf);
		Assert.True(other.gameObject.activeSelf);
		// With two cubes in the level, slot 0 shows the saved cube as collected and slot 1 keeps
		// the silhouette.
		Assert.Same(MagiPainter2.Single.CollectibleImage, Slot(0));
		Assert.Same(MagiPainter2.Single.CollectibleSilouette, Slot(1));

		Reload();
		Assert.False(saved.gameObject.activeSelf);
		Assert.True(other.gameObject.activeSelf);
		Assert.Same(MagiPainter2.Single.CollectibleImage, Slot(0));
	}

	/// <summary>
	/// Set by the Clues scene builder; a later LoadFirstScene rebuilds the scene and reassigns
	/// them.
	/// </summary>
	SpriteRenderer first, second;
	MagiCluesManager manager;

	// Registers and loads "lvl": a board with two hidden clues, a clue manager with its menu, and a save
	// (with music, which it needs).
	void Clues()
	{
		Host.RegisterScene("lvl", () =>
		{
			MagiBoard.WipeBoards();
			new GameObject("MagiSave").AddComponent<MagiSave>();
			RootScene.Music();
			MagiBoard board = LevelRig.Board("Board01", 0, new MagiAvailablePowerSetup(), true);
			first = Wiring.Child(board.transform, "Clue1", new Vector3(3, 2)).AddComponent<SpriteRenderer>();
			second = Wiring.Child(board.transform, "Clue2", new Vector3(6, 2)).AddComponent<SpriteRenderer>();
			board.Clues = new[] { first.gameObject, second.gameObject };
			// Clues start hidden; a revealed clue is one whose renderer is enabled.
			first.enabled = second.enabled = false;
			first.gameObject.AddComponent<MagiClue>();
			second.gameObject.AddComponent<MagiClue>();
			manager = new GameObject("CluesManager").AddComponent<MagiCluesManager>();
			manager.m_MenuUseClue = new GameObject("MenuUseClue");
			// The menu starts inactive, so its activeSelf tells whether UseClue opened it.
			manager.m_MenuUseClue.SetActive(false);
		});
		Host.LoadFirstScene("lvl");
	}

	[Fact]
	public void Clue_UsedRevealsAndIsSaved()
	{
		Clues();
		MagiSave.Single.SetSlotNbr(0);
		// Gives exactly one clue: UseClue opens the menu and sets timeScale to 0, and Yes closes
		// it, restores 1 and reveals Clue1, the first entry of board.Clues.
		MagiSave.Single.GameData.CollectiblesData.NbrCollectiblesClues = 1;
		Frames(2);
		manager.UseClue();
		Assert.True(manager.m_MenuUseClue.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		manager.Btn_YesPressed();
		Assert.False(manager.m_MenuUseClue.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(first.enabled);
		Assert.False(second.enabled);
		MagiSave.CollectiblesSaveData saved = MagiSave.Single.GameData.CollectiblesData;
		Assert.Equal(0, saved.NbrCollectiblesClues);
		// Spending the clue takes the count from 1 to 0 and records the clue by scene, board and
		// object name.
		Assert.True(saved.ClueDiscovered[0].Equals(new MagiClue.ClueData("lvl", "Board01", "Clue1")));

		// With no clues left, Yes reveals nothing and ClueDiscovered stays at one entry.
		manager.UseClue();
		manager.Btn_YesPressed();
		Assert.False(second.enabled);
		Assert.Single(saved.ClueDiscovered);
		MagiSave.Single.SaveSlot();

		// The rebuilt scene has both clues hidden again, so Clue1 showing after LoadSlot must come
		// from the saved ClueDiscovered list.
		Host.LoadFirstScene("lvl");
		MagiSave.Single.LoadSlot(0);
		Frames(1);
		Assert.True(first.enabled);
		Assert.False(second.enabled);
	}

	[Fact]
	public void Clue_DeclinedAllShownOrNoneLeftSpendsNothing()
	{
		Clues();
		MagiSave.Single.SetSlotNbr(0);
		MagiSave.CollectiblesSaveData saved = MagiSave.Single.GameData.CollectiblesData;
		// Two clues, so each no-spend branch below can be seen as the count staying at 2.
		saved.NbrCollectiblesClues = 2;
		Frames(2);
		manager.UseClue();
		manager.Btn_NoPressed();
		Assert.False(manager.m_MenuUseClue.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(first.enabled);
		Assert.Equal(2, saved.NbrCollectiblesClues);

		// With every clue already shown, Yes spends nothing and records nothing.
		first.enabled = second.enabled = true;
		manager.UseClue();
		manager.Btn_YesPressed();
		Assert.Equal(2, saved.NbrCollectiblesClues);
		Assert.Empty(saved.ClueDiscovered);

		// One clue hidden but a count of 0: Yes still reveals nothing.
		first.enabled = false;
		saved.NbrCollectiblesClues = 0;
		manager.UseClue();
		manager.Btn_YesPressed();
		Assert.False(first.enabled);
		Assert.Empty(saved.ClueDiscovered);
	}
}
