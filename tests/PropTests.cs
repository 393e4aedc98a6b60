/*
 * Exercises level props built in test scenes. These are a moving pillar's layout, back-and-forth
 * travel and reset on retry, and a shadow placed and sized by the ground found below it. They also
 * include wind zones that push the hero and bodies in cycles, a two-pan balance that tips only
 * under a heavy hero, damage zones, linked teleport gates and a wall opened by a breaker trigger.
 * Each test builds its objects inside LoadScene or LevelRig.Build, then steps frames and asserts
 * positions, states and counts.
 */
using UnityEngine;
using Xunit;

public class PropTests : GameTest
{
	/// <summary>
	/// Passes when actual lies within tolerance of expected on either side; it is used for
	/// positions that depend on frame timing.
	/// </summary>
	static void Near(float expected, float actual, float tolerance = 0.3f) { Assert.InRange(actual, expected - tolerance, expected + tolerance); }

	[Fact]
	public void Pillar_TravelsBetweenEndsAndBack()
	{
		MagiPillars pillar = null;
		LoadScene("lvl", () =>
		{
			GameObject go = new GameObject("Pillar");
			GameObject top = Wiring.Child(go.transform, "Top");
			top.AddComponent<SpriteRenderer>().sprite = Placeholders.Sprite("top");
			GameObject spikes = Host.NewPrefab("Spikes");
			// Start at y 0, end at y 4 and startAt 0.5 place the pillar half way, at y 2, when the
			// scene starts. Two tile iterations with top and tile offsets of 1 give the stack that
			// the collider and child checks below expect.
			pillar = go.AddComponent<MagiPillars>()
				.Set("top", top).Set("tile", Placeholders.Sprite("tile")).Set("iterations", 2)
				.Set("offsetTop", 1f).Set("offsetTiles", 1f)
				.Set("spikesPrefabBottom", spikes).Set("onBottom", true).Set("offsetSpikeBottom", 1f)
				.Set("start", new Vector3(0, 0, 0)).Set("end", new Vector3(0, 4, 0)).Set("time", 1f).Set("startAt", 0.5f);
		});
		// The collider is expected to be 1 × 3 and centred one unit below the pivot. The second
		// tile, Tile_1, sits at -2, and the bottom spikes one unit further down at -3.
		BoxCollider2D coll = pillar.GetComponent<BoxCollider2D>();
		Assert.Equal(new Vector2(1, 3), coll.size);
		Assert.Equal(new Vector2(0, -1), coll.offset);
		Assert.Equal(-2f, pillar.transform.Find("Tile_1").localPosition.y, 4);
		Assert.Equal(-3f, pillar.transform.Find("Spikes_Bottom").localPosition.y, 4);

		// From startAt, half way, up to the end, down to the start and up again.
		foreach (float y in new[] { 2f, 4f, 2f, 0f, 2f, 4f })
		{
			// Each 26-frame step covers about half of one leg of the path, so the samples
			// alternate between the mid point and an end within the default 0.3 tolerance.
			Near(y, pillar.transform.position.y);
			Frames(26);
		}
		// A retry on its way down puts it back half way, going up.
		Frames(5);
		MagiMono.LevelReset();
		Frames(1);
		// One frame after the reset the pillar is back at y 2, and 25 frames later it is at the
		// top, so the reset also restores the upward direction.
		Near(2f, pillar.transform.position.y);
		Frames(25);
		Near(4f, pillar.transform.position.y);
	}

	[Fact]
	public void Pillar_OrientTurnsTopBackAlongALeftwardPath()
	{
		MagiPillars pillar = null;
		LoadScene("lvl", () =>
		{
			GameObject top = Wiring.Child(null, "Top");
			top.AddComponent<SpriteRenderer>().sprite = Placeholders.Sprite("top");
			pillar = new GameObject("Pillar").AddComponent<MagiPillars>().Set("top", top).Set("tile", Placeholders.Sprite("tile"))
				.Set("orient", true).Set("end", new Vector3(-4, 0, 0));
		});
		// With orient set and a path pointing along -x, the pillar's up axis is expected to end
		// along +x.
		Assert.Equal(1f, pillar.transform.up.x, 3);
	}

	[Fact]
	public void Shadow_FollowsGroundBelow()
	{
		MagiShadow shadow = null;
		SpriteRenderer sprite = null;
		GameObject ground = null;
		LoadScene("lvl", () =>
		{
			shadow = new GameObject("Shadow").AddComponent<MagiShadow>();
			shadow.m_OffsetY = 0.1f;
			sprite = Wiring.Child(shadow.transform, "ShadowSprite").AddComponent<SpriteRenderer>();
			sprite.transform.localScale = new Vector3(2, 1, 1);
			Wiring.Child(shadow.transform, "ShadowCheckStart");
			Wiring.Child(shadow.transform, "ShadowCheckEnd", new Vector3(0, -4, 0));
			// The ground's top face is at y -1. A thin box on the Default layer sits between it
			// and the shadow at y -0.5, inside the four-unit check span that runs from the shadow
			// down to y -4.
			ground = LevelRig.Box("Ground", new Vector3(0, -2, 0), new Vector2(10, 2));
			LevelRig.Box("Wall", new Vector3(0, -0.5f, 0), new Vector2(10, 0.2f), "Default");
		});
		Frames(2);
		Assert.Equal(0.75f, sprite.color.a, 3);
		Assert.Equal(new Vector3(1.5f, 0.75f, 1), sprite.transform.localScale);
		// -0.9 is the ground face at -1 raised by m_OffsetY 0.1, so the Default-layer box is not
		// taken as ground. With the hit one unit down the four-unit span, the sprite's (2,1) scale
		// is expected at (1.5,0.75) and its alpha at 0.75.
		Assert.Equal(-0.9f, sprite.transform.position.y, 3);

		// A zero alpha multiplier hides the sprite but leaves its distance-based scaling in place.
		shadow.SetAlphaMultiplier(0f);
		Frames(1);
		Assert.Equal(0f, sprite.color.a);
		Assert.Equal(1.5f, sprite.transform.localScale.x, 3);

		shadow.SetAlphaMultiplier(1f);
		// With no ground within the check span, the shadow is both hidden and collapsed to zero
		// width.
		ground.SetActive(false);
		Frames(1);
		Assert.Equal(0f, sprite.color.a);
		Assert.Equal(0f, sprite.transform.localScale.x);
	}

	/// <summary>
	/// Builds a trigger wind zone with a particle child named FX__Wind and a 2-unit cycle duration;
	/// the amplitude curve scales the push across each cycle.
	/// </summary>
	static MagiWind Wind(Vector3 at, Vector2 size, float magnitude, AnimationCurve cycle)
	{
		GameObject go = LevelRig.Trigger("Wind", at, size);
		Wiring.Child(go.transform, "FX__Wind").AddComponent<ParticleSystem>();
		MagiWind wind = go.AddComponent<MagiWind>();
		wind.m_Magnitude = magnitude;
		wind.m_CycleDuration = 2f;
		wind.m_CycleAmplitudeRatio = cycle;
		return wind;
	}

	[Fact]
	public void Wind_PushesHeroAndBodiesWhileInside()
	{
		Rigidbody2D crate = null;
		MagiHero hero = LevelRig.Build(() =>
		{
			// A flat curve of 1 keeps the wind at full strength throughout, so the hero drifts
			// steadily right and the crate placed inside the zone is pushed as well.
			Wind(new Vector3(0, 4, 0), new Vector2(10, 8), 5f, AnimationCurve.Linear(0, 1, 1, 1));
			crate = LevelRig.Crate(new Vector3(0, 7, 0));
		});
		LevelRig.Play();
		Frames(150);
		Assert.InRange(hero.transform.position.x, 5.5f, 6.5f);
		Assert.True(crate.velocity.x > 0f);
	}

	[Fact]
	public void Wind_CalmPhaseOfCycleStopsPushing()
	{
		MagiWind wind = null;
		// This curve runs from 1 down to -1 across the cycle. The test expects the push and the
		// particles to stop during the calm part and then resume.
		MagiHero hero = LevelRig.Build(() => wind = Wind(new Vector3(0, 4, 0), new Vector2(40, 8), 5f, AnimationCurve.Linear(0, 1, 1, -1)));
		ParticleSystem fx = wind.GetComponentInChildren<ParticleSystem>();
		LevelRig.Play();
		Frames(30);
		float windy = hero.transform.position.x;
		Assert.True(windy > 0.5f);
		Assert.True(fx.isPlaying);
		Frames(10);
		float calm = hero.transform.position.x;
		Frames(40);
		// Over these 40 frames the hero must not move at all, and the effect must be stopped.
		Assert.Equal(calm, hero.transform.position.x, 3);
		Assert.False(fx.isPlaying);
		Frames(30);
		Assert.True(hero.transform.position.x > calm + 0.1f);
		Assert.True(fx.isPlaying);
	}

	[Fact]
	public void Wind_WithoutFxPushesBodies_AndLeavesTheListWhenUnloaded()
	{
		// GetAll returns a shared static list, so it is cleared first to keep zones from earlier
		// tests out of the final empty check.
		MagiWind.GetAll().Clear();
		Rigidbody2D crate = null;
		LevelRig.Build(() =>
		{
			// This zone has no FX__Wind child and keeps the default magnitude, so it checks that
			// the push works without particles.
			LevelRig.Trigger("Wind", new Vector3(0, 7, 0), new Vector2(10, 4)).AddComponent<MagiWind>().m_CycleAmplitudeRatio = AnimationCurve.Linear(0, 1, 1, 1);
			crate = LevelRig.Crate(new Vector3(0, 7, 0));
		});
		LevelRig.Play();
		// The push is checked right after Play, with no extra frames stepped here.
		Assert.True(crate.velocity.x > 0f);

		// Reloading the level and then loading an unrelated scene unloads the zone, which must
		// then remove itself from the static list.
		MagiManageLevels.Single.ReloadCurrentLevel();
		TestRoot.Scene("Other");
		UnityEngine.SceneManagement.SceneManager.LoadScene("Other");
		Frames(2);
		Assert.Empty(MagiWind.GetAll());
	}

	/// <summary>
	/// Builds a ground-tagged pan at x with a magnet trigger 0.75 above it. It also adds Up and
	/// Down marker children at the pan's level and two units below, which match the ends the pans
	/// travel between in the test.
	/// </summary>
	static Transform Pan(Transform balance, string name, float x)
	{
		GameObject pan = Wiring.Child(balance, name, new Vector3(x, 0));
		pan.layer = LayerMask.NameToLayer(MagiUtils.LayerGround);
		pan.tag = "ground";
		pan.AddComponent<BoxCollider2D>().size = new Vector2(3, 0.5f);
		GameObject magnet = LevelRig.Trigger("Magnet", Vector3.zero, new Vector2(3, 1));
		magnet.transform.SetParent(pan.transform, false);
		magnet.transform.localPosition = new Vector3(0, 0.75f);
		magnet.AddComponent<MagiBalanceMagnet>();
		Wiring.Child(balance, name + "Up", new Vector3(x, 0));
		Wiring.Child(balance, name + "Down", new Vector3(x, -2));
		return pan.transform;
	}

	[Fact]
	public void Balance_TipsOnlyUnderHeavyHero()
	{
		Transform pan1 = null, pan2 = null;
		AudioSource creak = null;
		MagiHero hero = LevelRig.Build(() =>
		{
			MagiBalance balance = new GameObject("Balance").AddComponent<MagiBalance>();
			creak = balance.gameObject.AddComponent<AudioSource>();
			creak.clip = Placeholders.Clip("Creak", 5f);
			balance.audioSources = new[] { creak };
			pan1 = Pan(balance.transform, "BalancePan1", -6);
			pan2 = Pan(balance.transform, "BalancePan2", 0);
		}, groundEnd: 0);
		// The Heavy zone is placed where the hero stands on pan2, 3.45 above the pan.
		LevelRig.Zone(MagiPower.Heavy, new Vector3(0, 3.45f));
		LevelRig.Play();
		Frames(20);
		// At rest, pan2 is at its Up level and pan1 at its Down level.
		Assert.Equal(0f, pan2.position.y, 3);
		Assert.Equal(-2f, pan1.position.y, 3);
		Near(3.45f, hero.transform.position.y, 0.05f);

		// Holding Jump turns on Heavy here. While the hero is heavy, pan2 sinks and pan1 rises by
		// the same amount, so the two pans stay mirrored around y -1.
		Host.HoldButton("Jump");
		Frames(25);
		Assert.True(hero.CurrentHeavy);
		Assert.InRange(pan2.position.y, -1.3f, -0.7f);
		Assert.Equal(-2f - pan2.position.y, pan1.position.y, 3);
		Assert.True(creak.isPlaying);
		Near(pan2.position.y + 3.45f, hero.transform.position.y, 0.1f);

		// Releasing Jump drops Heavy, and the balance holds where it is instead of returning.
		Host.HoldButton("Jump", false);
		float held = pan2.position.y;
		Frames(10);
		Assert.False(hero.CurrentHeavy);
		Assert.Equal(held, pan2.position.y, 3);

		// A longer heavy hold swaps the pans fully, and the creak stops once they reach their
		// ends.
		Host.HoldButton("Jump");
		Frames(40);
		Assert.Equal(-2f, pan2.position.y, 3);
		Assert.Equal(0f, pan1.position.y, 3);
		Assert.False(creak.isPlaying);
	}

	[Fact]
	public void DamageZone_KillsHeroWhoIsResetToSpawn()
	{
		// The hero walks right through the zone at x 4, which has DamagesPlayer off, and dies in
		// the one at x 10.
		MagiHero hero = LevelRig.Build(() =>
		{
			LevelRig.Trigger("Safe", new Vector3(4, 2), new Vector2(2, 4)).AddComponent<MagiDamageZone>().DamagesPlayer = false;
			LevelRig.Trigger("Spikes", new Vector3(10, 2), new Vector2(2, 4)).AddComponent<MagiDamageZone>();
		});
		LevelRig.Play();
		LevelRig.WalkUntil(KeyCode.RightArrow, () => hero.Dying);
		Assert.True(hero.Dying);
		Assert.InRange(hero.transform.position.x, 8f, 11f);
		Assert.Equal(0f, hero.Get<float>("m_CurLifePoints"));
		Assert.True(hero.FxCharacterDead.activeSelf);

		// After the death sequence the hero is back at spawn x 0 with one life point and the death
		// effect hidden.
		Frames(100);
		Assert.False(hero.Dying);
		Assert.Equal(0f, hero.transform.position.x, 2);
		Assert.Equal(1f, hero.Get<float>("m_CurLifePoints"));
		Assert.False(hero.FxCharacterDead.activeSelf);
	}

	/// <summary>
	/// Creates an unparented gate with a trigger circle of radius 1.
	/// </summary>
	static MagiTeleportGate Gate(string name, Vector3 at)
	{
		GameObject go = Wiring.Child(null, name, at);
		CircleCollider2D c = go.AddComponent<CircleCollider2D>();
		c.isTrigger = true;
		c.radius = 1f;
		return go.AddComponent<MagiTeleportGate>();
	}

	[Fact]
	public void TeleportGates_MoveHeroBetweenLinkedGates()
	{
		MagiTeleportGate a = null, b = null;
		MagiHero hero = LevelRig.Build(() =>
		{
			a = Gate("GateA", new Vector3(0, 3.2f));
			b = Gate("GateB", new Vector3(15, 3.2f));
			// The gates are linked both ways, so pressing Jump inside either one moves the hero to
			// the other.
			a.SetOutputGate(b);
			b.SetOutputGate(a);
		});
		LevelRig.Play();
		Assert.Same(a, hero.CurrentOverlappedTeleportGate);
		LevelRig.Press("Jump");
		// The Jump press moves the hero at once; three frames are stepped before checking that the
		// overlap now reports gate B.
		Assert.Equal(15f, hero.transform.position.x, 2);
		Frames(3);
		Assert.Same(b, hero.CurrentOverlappedTeleportGate);
		LevelRig.Press("Jump");
		Assert.Equal(0f, hero.transform.position.x, 2);

		LevelRig.WalkUntil(KeyCode.RightArrow, () => hero.transform.position.x > 3f);
		Frames(3);
		Assert.Null(hero.CurrentOverlappedTeleportGate);
		float x = hero.transform.position.x;
		LevelRig.Press("Jump");
		// Outside any gate, the Jump press must not move the hero horizontally.
		Assert.Equal(x, hero.transform.position.x, 2);

		MagiManageLevels.Single.ReloadCurrentLevel();
		Frames(1);
		// After a reload the static All list is empty and both gate objects have been destroyed.
		Assert.Empty(MagiTeleportGate.All);
		Assert.True(a == null && b == null);
	}

	[Fact]
	public void BreakCollider_OpensForHeroOnlyAndCloses()
	{
		GameObject wall = null, fx = null;
		MagiHero hero = LevelRig.Build(() =>
		{
			// The wall is a ground block at x 6 across the hero's path, and the breaker trigger
			// covers x 2 to 4 just before it. A crate also lands inside the breaker.
			wall = LevelScene.Ground("Wall", new Vector2(6, 5), new Vector2(1, 10));
			fx = LevelRig.FxGroup("FxExplosion");
			BreakCollider breaker = LevelRig.Trigger("Breaker", new Vector3(3, 5), new Vector2(2, 10)).AddComponent<BreakCollider>();
			breaker.other = wall;
			breaker.FxExplosion = fx;
			LevelRig.Crate(new Vector3(3, 8));
		});
		LevelRig.Play();
		// The crate is inside the breaker by now, yet the wall is still active, so only the hero
		// opens it.
		Assert.True(wall.activeSelf);
		Assert.False(fx.activeSelf);

		// The walk is capped at 120 frames, and reaching x 8 shows the hero passed the place where
		// the wall stood.
		LevelRig.WalkUntil(KeyCode.RightArrow, () => hero.transform.position.x > 8f, 120);
		Assert.True(hero.transform.position.x > 8f);
		Assert.False(wall.activeSelf);
		Assert.True(fx.activeSelf);
		Assert.True(fx.GetComponentInChildren<ParticleSystem>().isPlaying);

		// Reloading the level restores the wall at once, without stepping a frame.
		MagiManageLevels.Single.ReloadCurrentLevel();
		Assert.True(wall.activeSelf);
	}
}
