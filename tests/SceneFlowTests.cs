/*
 * Follows the level manager through scene loading. It starts from the root scene or inside a level
 * via AutoLoadRoot, and swaps scenes only once the transition has covered the screen. It also
 * loads without cameras, runs the transition callback and reloads levels that reset their boards.
 * Root registers the given scene names and builds a root scene whose manager uses splash, menu and
 * map as its scene names.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneFlowTests : GameTest
{
	static bool Loaded(string name) { return SceneManager.GetSceneByName(name).isLoaded; }

	static void Root(MagiLevelState start, params string[] scenes)
	{
		foreach (string s in scenes) TestRoot.Scene(s);
		LoadScene("root", () =>
		{
			MagiManageLevels levels = TestRoot.Build(start);
			levels.m_SplashScreen = "splash";
			levels.m_MainMenu = "menu";
			levels.m_WorldMapName = "map";
		});
	}

	[Fact]
	public void RootLoadsStartSceneThroughTransition()
	{
		RootScene.Register();
		WorldMapScene.Register();
		Host.LoadFirstScene(RootScene.Name);
		Frames(5);
		// The WorldMap start state makes the world map the active scene while root stays loaded
		// beside it.
		Assert.Equal(WorldMapScene.Name, Active);
		Assert.True(Loaded(RootScene.Name));
		Assert.Equal(MagiLevelState.WorldMap, MagiManageLevels.Single.State);
		Assert.Equal(WorldMapScene.Name, MagiManageLevels.Single.CurrentLevel.name);
		Assert.NotNull(MagiWorldManager.instance);
	}

	[Fact]
	public void AutoLoadRoot_StartsInLevelWithoutLoading()
	{
		int loads = 0;
		Host.RegisterScene("splash", () => loads++);
		LoadScene("level1", () =>
		{
			new GameObject("AutoLoadRoot").AddComponent<AutoLoadRoot>();
			TestRoot.Build(MagiLevelState.SplashScreen).m_SplashScreen = "splash";
		});
		Frames(5);
		// Starting directly in a level scene skips the splash load entirely and sets the state to
		// Level.
		Assert.Equal(0, loads);
		Assert.Equal(MagiLevelState.Level, MagiManageLevels.Single.State);
	}

	[Fact]
	public void LoadLevel_SwapsScenesOnceCovered()
	{
		Root(MagiLevelState.MainMenu, "menu", "lvl", "other");
		Frames(5);
		Assert.Equal("menu", Active);

		// Two loads are requested back to back. Only the first takes effect, and other is never
		// loaded.
		MagiManageLevels.Single.LoadLevel("lvl", 2, 1, TransitionCamera.ETransition.dead);
		MagiManageLevels.Single.LoadAutoScroll("other", 2, 1, TransitionCamera.ETransition.None);
		Frames(20);
		// Twenty frames in, the dead transition has not yet covered the screen, so the old scene
		// and state remain.
		Assert.False(Loaded("lvl"));
		Assert.Equal(MagiLevelState.MainMenu, MagiManageLevels.Single.State);

		Frames(15);
		// Once the screen is covered, the level replaces the menu while root stays loaded. The ID
		// and camera ID passed to LoadLevel are stored.
		Assert.Equal("lvl", Active);
		Assert.False(Loaded("menu"));
		Assert.False(Loaded("other"));
		Assert.True(Loaded("root"));
		Assert.Equal(MagiLevelState.Level, MagiManageLevels.Single.State);
		Assert.Equal(2, MagiManageLevels.Single.CurrentID);
		Assert.Equal(1, MagiManageLevels.Single.CurrentCameraID);
		Assert.Equal("lvl", MagiManageLevels.Single.CurrentLevel.name);

		MagiManageLevels.Single.LoadScene(MagiLevelState.WorldMap, TransitionCamera.ETransition.None);
		Frames(5);
		Assert.Equal(MagiLevelState.WorldMap, MagiManageLevels.Single.State);
		// Leaving a level for the world map unloads the level and resets CurrentID to -1.
		Assert.Equal(-1, MagiManageLevels.Single.CurrentID);
		Assert.False(Loaded("lvl"));

		MagiManageLevels.Single.LoadScene("other", TransitionCamera.ETransition.None);
		Frames(5);
		Assert.Equal("other", Active);
		// Loading by scene name sets the state to None.
		Assert.Equal(MagiLevelState.None, MagiManageLevels.Single.State);

		// Requesting the Level state on its own does not change the active scene.
		MagiManageLevels.Single.LoadScene(MagiLevelState.Level, TransitionCamera.ETransition.None);
		Frames(5);
		Assert.Equal("other", Active);
	}

	[Fact]
	public void LoadsWithoutTransitionCameraOrMainCamera()
	{
		Host.RegisterScene("map", () => { });
		Host.RegisterScene("menu", () => { });
		LoadScene("root", () =>
		{
			// Only the level manager is built here, with no transition camera or main camera, and
			// loads still complete within three frames.
			MagiManageLevels levels = RootScene.Levels(MagiLevelState.WorldMap);
			levels.m_WorldMapName = "map";
			levels.m_MainMenu = "menu";
		});
		Frames(3);
		Assert.Equal("map", Active);
		MagiManageLevels.Single.LoadScene(MagiLevelState.MainMenu, TransitionCamera.ETransition.dead);
		Frames(3);
		Assert.Equal("menu", Active);
		Assert.Equal("menu", MagiManageLevels.Single.CurrentLevel.name);
	}

	[Fact]
	public void TransitionCallback_CalledOnceWhenCovered()
	{
		Root(MagiLevelState.MainMenu, "menu");
		Frames(5);
		int calls = 0;
		// The callback fires once the transition covers the screen, between frames 20 and 30, and
		// only once.
		MagiManageLevels.Single.Transition_Callback(() => calls++, TransitionCamera.ETransition.dead);
		Frames(20);
		Assert.Equal(0, calls);
		Frames(10);
		Assert.Equal(1, calls);

		// The quick trigger shortens the transition so the callback comes within eight frames. It
		// must still run only once and change neither the scene nor the state.
		TransitionCamera.instance.animator.SetTrigger("quick");
		MagiManageLevels.Single.Transition_Callback(() => calls++, TransitionCamera.ETransition.dead);
		Frames(8);
		Assert.Equal(2, calls);
		Frames(40);
		Assert.Equal(2, calls);
		Assert.Equal("menu", Active);
		Assert.Equal(MagiLevelState.MainMenu, MagiManageLevels.Single.State);
		Assert.Equal(2, SceneManager.sceneCount);
	}

	[Fact]
	public void ReloadCurrentLevel_ResetsMagiMonoAndReactivatesBoard()
	{
		MagiBoard first = null, second = null;
		GameObject wall = null;
		LoadScene("level1", () =>
		{
			TestRoot.Build(MagiLevelState.None);
			wall = new GameObject("Wall");
			first = Wiring.Child(null, "Board1", new Vector3(0, 0, 0)).AddComponent<MagiBoard>();
			first.DefaultBoard = true;
			first.noGoBackWall = wall;
			second = Wiring.Child(null, "Board2", new Vector3(20, 0, 0)).AddComponent<MagiBoard>();
		});
		Frames(2);
		Assert.Same(first, MagiBoard.GetCurrent());
		wall.SetActive(false);
		first.transform.position = new Vector3(5, 5, 0);
		second.transform.position = new Vector3(0, -3, 0);

		// Reload puts each board back where it started and reactivates the default board's wall.
		// It also makes that board current again, all without stepping a frame.
		MagiManageLevels.Single.ReloadCurrentLevel();
		Assert.Equal(Vector3.zero, first.transform.position);
		Assert.Equal(new Vector3(20, 0, 0), second.transform.position);
		Assert.True(wall.activeSelf);
		Assert.Same(first, MagiBoard.GetCurrent());
	}

	[Fact]
	public void ReloadCurrentLevel_WithoutBoardOnlyResets()
	{
		MagiBoard board = null;
		LoadScene("level1", () =>
		{
			TestRoot.Build(MagiLevelState.None);
			board = Wiring.Child(null, "Board1", new Vector3(3, 0, 0)).AddComponent<MagiBoard>();
		});
		Frames(2);
		board.transform.position = Vector3.zero;
		MagiManageLevels.Single.ReloadCurrentLevel();
		Assert.Equal(new Vector3(3, 0, 0), board.transform.position);
		// With no board marked DefaultBoard, reload still restores positions but leaves no current
		// board.
		Assert.True(MagiBoard.GetCurrent() == null);
	}
}
