/*
 * Tests camera code. One group covers level camera effect setups chosen through MagiManageLevels
 * and a level's WhichWorldManager. Another covers GlitchEffect's shader values and sound. The rest
 * cover MagiCamera following a target within board limits, and camera zones that pull and zoom the
 * view while the hero is inside them. Root builds the root managers with two effect setups.
 * LevelCamera builds a main camera whose effects start opposite to setup 1, so applying that setup
 * is visible on every component.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class CameraTests : GameTest
{
	Camera cam;
	Material sky0, sky1;

	/// <summary>
	/// Vignette is the opposite of noise, sun shafts follow bloom, ccc[1] is the opposite of
	/// ccc[0], and overlay 0 follows noise. With every flag true this gives the states AssertSetup1
	/// expects.
	/// </summary>
	static LevelCameraEffects Setup(Material sky, bool noise, bool bloom, bool ccc0, bool glitch)
	{
		var s = new LevelCameraEffects { item = sky, noiseAndG = noise, bloomOp = bloom, glitch = glitch, vandChromeAb = !noise, sunSh = bloom };
		s.ccc[0] = ccc0;
		s.ccc[1] = !ccc0;
		s.screenOvl[0] = noise;
		return s;
	}

	// The root's managers, with two setups for the camera effects manager under MagiManageLevels.
	void Root(MagiLevelState start)
	{
		sky0 = Placeholders.Material("sky0");
		sky1 = Placeholders.Material("sky1");
		// The true argument lets an inactive MagiCameraLevels be found. One is added only when
		// none exists. Setup 0 has every flag off with sky0, and setup 1 has every flag on with
		// sky1.
		MagiManageLevels levels = TestRoot.Build(start);
		MagiCameraLevels effects = levels.GetComponentInChildren<MagiCameraLevels>(true);
		if (effects == null) effects = Wiring.Child(levels.transform, "MagiCameraLevels").AddComponent<MagiCameraLevels>();
		effects.Set("levelsSetup", new[] { Setup(sky0, false, false, false, false), Setup(sky1, true, true, true, true) });
	}

	// A level's main camera with its image effects; the effects start as the opposite of setup 1.
	void LevelCamera()
	{
		var go = new GameObject("Main Camera") { tag = "MainCamera" };
		cam = go.AddComponent<Camera>();
		go.AddComponent<NoiseAndGrain>().enabled = false;
		go.AddComponent<VignetteAndChromaticAberration>();
		go.AddComponent<BloomOptimized>().enabled = false;
		go.AddComponent<SunShafts>().enabled = false;
		go.AddComponent<ScreenOverlay>().enabled = false;
		Wiring.Child(go.transform, "Curves").AddComponent<ColorCorrectionCurves>().enabled = false;
		Wiring.Child(go.transform, "Curves2").AddComponent<ColorCorrectionCurves>();
		go.AddComponent<GlitchEffect>().enabled = false;
	}

	/// <summary>
	/// Checks camera ID 1, the Level state, each effect in setup 1's state and sky1 as skybox.
	/// </summary>
	void AssertSetup1()
	{
		Assert.Equal(1, MagiManageLevels.Single.CurrentCameraID);
		Assert.Equal(MagiLevelState.Level, MagiManageLevels.Single.State);
		Assert.True(cam.GetComponent<NoiseAndGrain>().enabled);
		Assert.False(cam.GetComponent<VignetteAndChromaticAberration>().enabled);
		Assert.True(cam.GetComponent<BloomOptimized>().enabled);
		Assert.True(cam.GetComponent<SunShafts>().enabled);
		Assert.True(cam.GetComponent<ScreenOverlay>().enabled);
		Assert.True(cam.GetComponent<GlitchEffect>().enabled);
		Assert.True(cam.transform.Find("Curves").GetComponent<ColorCorrectionCurves>().enabled);
		Assert.False(cam.transform.Find("Curves2").GetComponent<ColorCorrectionCurves>().enabled);
		Assert.Same(sky1, RenderSettings.skybox);
	}

	[Fact]
	public void LevelCameraEffects_SetFromLevelsWhichWorldManager()
	{
		WhichWorldManager which = null;
		Host.RegisterScene("lvl", () =>
		{
			LevelCamera();
			which = new GameObject("WhichWorld").AddComponent<WhichWorldManager>();
			which.cameraNumber = 1;
		});
		LoadScene("root", () => Root(MagiLevelState.None));
		Frames(2);
		MagiManageLevels.Single.LoadLevel("lvl", 0, 0, TransitionCamera.ETransition.None);
		Frames(5);
		Assert.Equal("lvl", Active);
		AssertSetup1();
		Assert.True(which == null);
	}

	[Fact]
	public void WhichWorldManager_WaitsForLevelManager()
	{
		WhichWorldManager which = null;
		Host.RegisterScene("root", () => Root(MagiLevelState.WorldMap));
		LoadScene("lvl", () =>
		{
			new GameObject("AutoLoadRoot").AddComponent<AutoLoadRoot>();
			LevelCamera();
			which = new GameObject("WhichWorld").AddComponent<WhichWorldManager>();
			which.cameraNumber = 1;
		});
		Frames(3);
		Assert.False(which == null);
		Assert.False(cam.GetComponent<NoiseAndGrain>().enabled);

		SceneManager.LoadScene("root", LoadSceneMode.Additive);
		Frames(3);
		AssertSetup1();
		Assert.True(which == null);
	}

	[Fact]
	public void CameraEffects_OnlyInLevelStatesAndKnownSetups()
	{
		Host.RegisterScene("map", LevelCamera);
		LoadScene("root", () => Root(MagiLevelState.None));
		Frames(2);
		RenderSettings.skybox = null;
		MagiManageLevels.Single.m_WorldMapName = "map";
		MagiManageLevels.Single.SetCamera(1);
		// In the WorldMap state the chosen camera 1 is not applied, so effects stay off and the
		// skybox null.
		MagiManageLevels.Single.LoadScene(MagiLevelState.WorldMap, TransitionCamera.ETransition.None);
		Frames(5);
		Assert.Equal(MagiLevelState.WorldMap, MagiManageLevels.Single.State);
		Assert.False(cam.GetComponent<NoiseAndGrain>().enabled);
		Assert.Null(RenderSettings.skybox);

		MagiManageLevels.Single.SetCamera(1);
		AssertSetup1();
		// An ID with no setup is stored, but the effects and skybox of setup 1 stay.
		MagiManageLevels.Single.SetCamera(5);
		Assert.Equal(5, MagiManageLevels.Single.CurrentCameraID);
		Assert.True(cam.GetComponent<NoiseAndGrain>().enabled);
		Assert.Same(sky1, RenderSettings.skybox);
		// Setup 0 turns noise and glitch off and sets sky0.
		MagiManageLevels.Single.SetCamera(0);
		Assert.False(cam.GetComponent<NoiseAndGrain>().enabled);
		Assert.False(cam.GetComponent<GlitchEffect>().enabled);
		Assert.Same(sky0, RenderSettings.skybox);
	}

	/// <summary>
	/// Reads ImageEffectBase's non-public instance property "material" through reflection.
	/// </summary>
	static Material Mat(GlitchEffect g)
	{
		return (Material)typeof(ImageEffectBase).GetProperty("material", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g);
	}

	/// <summary>
	/// The effect gets two 4 by 4 displacement maps and two clips, a sound threshold of 0 and
	/// probabilities of 1. All six timing fields are set to 1, so a burst starts at once.
	/// </summary>
	GlitchEffect Glitch(float intensity, float color, float flip)
	{
		GlitchEffect g = null;
		LoadScene("lvl", () =>
		{
			g = new GameObject("Main Camera", typeof(Camera)).AddComponent<GlitchEffect>();
			g.displacementMap = new[] { new Texture2D(4, 4), new Texture2D(4, 4) };
			g.glitchSounds = new[] { Placeholders.Clip("glitchA"), Placeholders.Clip("glitchB") };
			g.glitchThresholdSound = 0f;
			g.intensity = intensity;
			g.colorIntensity = color;
			g.flipIntensity = flip;
			g.intensityProbability = g.colorProbability = g.flipProbability = 1f;
			foreach (string f in new[] { "intensityTimeMin", "intensityTimeMax", "glitchTimeMin", "glitchTimeMax", "flickerTimeMin", "flickerTimeMax" })
				g.Set(f, 1f);
		});
		return g;
	}

	[Fact]
	public void Glitch_ParametersDriveBurstsThenNeutral()
	{
		GlitchEffect g = Glitch(0.4f, 0.5f, 0.6f);
		Frames(1);
		Material m = Mat(g);
		Assert.Equal(0.4f, m.GetFloat("_Intensity"));
		Assert.Equal(0.5f, m.GetFloat("_ColorIntensity"));
		Assert.Contains(m.GetTexture("_DispTex"), g.displacementMap);
		// With intensity 0.4, colour 0.5 and flip 0.6 the ranges follow the inputs. The filter
		// radius is non-zero and within ±1.5. flip_up is at most 0.6, and flip_down at least 1 -
		// 0.6 = 0.4. displace is at most 0.4, and scale at least 1 - 0.4 = 0.6.
		Assert.InRange(m.GetFloat("filterRadius"), -1.5f, 1.5f);
		Assert.NotEqual(0f, m.GetFloat("filterRadius"));
		Assert.InRange(m.GetFloat("flip_up"), 0.0001f, 0.6f);
		Assert.InRange(m.GetFloat("flip_down"), 0.4f, 0.9999f);
		Assert.InRange(m.GetFloat("displace"), 0.0001f, 0.4f);
		Assert.InRange(m.GetFloat("scale"), 0.6f, 1f);
		AudioSource source = g.GetComponent<AudioSource>();
		Assert.True(source.isPlaying);
		Assert.Contains(source.clip, g.glitchSounds);

		// Six frames later the burst is over and the values are neutral: 0, 0, 1 and 0.
		Frames(6);
		Assert.Equal(0f, m.GetFloat("filterRadius"));
		Assert.Equal(0f, m.GetFloat("flip_up"));
		Assert.Equal(1f, m.GetFloat("flip_down"));
		Assert.Equal(0f, m.GetFloat("displace"));
	}

	[Fact]
	public void Glitch_ZeroIntensitiesStayNeutralAndSilent()
	{
		// All intensities zero: neutral values from the first frame, and no sound playing.
		GlitchEffect g = Glitch(0f, 0f, 0f);
		Frames(1);
		Material m = Mat(g);
		Assert.Equal(0f, m.GetFloat("filterRadius"));
		Assert.Equal(0f, m.GetFloat("flip_up"));
		Assert.Equal(1f, m.GetFloat("flip_down"));
		Assert.Equal(0f, m.GetFloat("displace"));
		AudioSource source = g.GetComponent<AudioSource>();
		Assert.True(source == null || !source.isPlaying);
	}

	// A main camera following a target, and a default board with camera limits at y -5 and x 10.
	MagiBoard FollowScene(out Transform target, out Camera main)
	{
		Transform t = null;
		Camera c = null;
		MagiBoard board = null;
		LoadScene("lvl", () =>
		{
			t = new GameObject("Target").transform;
			// The follower starts at z -10 with damping 0.3. The board locks the right edge, and
			// its PaintCamera sits at (1, 1, -10).
			var go = Wiring.Child(null, "Main Camera", new Vector3(0, 0, -10));
			go.tag = "MainCamera";
			c = go.AddComponent<Camera>();
			MagiCamera follow = go.AddComponent<MagiCamera>();
			follow.target = t;
			follow.damping = 0.3f;
			board = new GameObject("Board1").AddComponent<MagiBoard>();
			board.DefaultBoard = true;
			board.lockCameraRight = true;
			board.PaintCamera = Wiring.Child(board.transform, "PaintCamera", new Vector3(1, 1, -10)).AddComponent<Camera>();
			board.Set("_CameraLowerPosition", -5f).Set("_CameraRightPosition", 10f);
		});
		target = t;
		main = c;
		return board;
	}

	[Fact]
	public void Camera_FollowsWithinBoardLimits()
	{
		MagiBoard board = FollowScene(out Transform target, out Camera main);
		// The main camera starts at the board's paint camera position.
		Assert.Equal(new Vector3(1, 1, -10), main.transform.position);
		target.position = new Vector3(4, 2, 0);
		Frames(80);
		Assert.Equal(4f, main.transform.position.x, 2);
		Assert.Equal(2f, main.transform.position.y, 2);
		Assert.Equal(-10f, main.transform.position.z, 3);

		target.position = new Vector3(30, 2, 0);
		Frames(80);
		// With the right lock, a target at x 30 stops the camera between 8.5 and 10.
		Assert.InRange(main.transform.position.x, 8.5f, 10f);

		board.lockCameraRight = false;
		Frames(80);
		// Unlocking lets it reach 30.
		Assert.Equal(30f, main.transform.position.x, 1);

		target.position = new Vector3(30, -20, 0);
		Frames(80);
		// A target at y -20 holds the camera between -5 and -3.5, and a target back at 0 returns
		// it.
		Assert.InRange(main.transform.position.y, -5f, -3.5f);
		target.position = new Vector3(30, 0, 0);
		Frames(80);
		Assert.Equal(0f, main.transform.position.y, 1);
	}

	[Fact]
	public void Camera_WithoutTargetGoesOnToLastPosition()
	{
		FollowScene(out Transform target, out Camera main);
		target.position = new Vector3(4, 2, 0);
		Frames(1);
		// The target is removed after one frame, yet the camera still settles at (4, 2), the
		// target's last position.
		main.GetComponent<MagiCamera>().target = null;
		Frames(80);
		Assert.Equal(4f, main.transform.position.x, 2);
		Assert.Equal(2f, main.transform.position.y, 2);
	}

	[Fact]
	public void CameraZones_AttractAndZoomWhileHeroInside()
	{
		Transform focus = null;
		MagiHero hero = LevelRig.Build(() =>
		{
			// ZoneA, 4 by 8 at (10, 4), pulls toward a focus 4 above it. ZoneB, 10 by 8 at (20,
			// 4), zooms along a linear curve from 0.5 at 0 to 1.5 at 1.
			GameObject a = LevelRig.Trigger("ZoneA", new Vector3(10, 4), new Vector2(4, 8));
			focus = Wiring.Child(a.transform, "Focus", new Vector3(0, 4)).transform;
			a.AddComponent<MagiCameraZone>().m_target = focus.gameObject;
			MagiCameraZone b = LevelRig.Trigger("ZoneB", new Vector3(20, 4), new Vector2(10, 8)).AddComponent<MagiCameraZone>();
			b.m_UseZoom = true;
			b.m_Zoom = AnimationCurve.Linear(0, 0.5f, 1, 1.5f);
		});
		LevelRig.Play();
		Camera main = Camera.main;
		Frames(60);
		Assert.Null(MagiCameraZone.getCurrent());
		Assert.Equal(0f, main.transform.position.x, 1);

		hero.transform.position = new Vector3(10, 3.2f);
		Frames(60);
		Assert.Equal("ZoneA", MagiCameraZone.getCurrent().name);
		// Inside ZoneA the camera moves to the focus at (10, 8) and the field of view stays 60.
		Assert.Equal(10f, main.transform.position.x, 1);
		Assert.Equal(8f, main.transform.position.y, 1);
		Assert.Equal(60f, main.fieldOfView, 3);

		hero.transform.position = new Vector3(22.5f, 3.2f);
		Frames(60);
		Assert.Equal("ZoneB", MagiCameraZone.getCurrent().name);
		Assert.Equal(22.5f, main.transform.position.x, 1);
		// The expected 75 is 60 × 1.25. That is the curve's value at 0.75, and x 22.5 lies three
		// quarters of the way across ZoneB from 15 to 25.
		Assert.Equal(75f, main.fieldOfView, 2);

		hero.transform.position = new Vector3(35, 3.2f);
		Frames(5);
		// Outside both zones no zone is current and the field of view returns to 60 within five
		// frames.
		Assert.Null(MagiCameraZone.getCurrent());
		Assert.Equal(60f, main.fieldOfView, 3);
	}
}
