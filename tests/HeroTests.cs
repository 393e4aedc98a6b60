/*
 * Drives the hero with held keys and power zones, then checks his position, velocity, state and
 * spawned objects after counted frames. Level builds the shared rig and starts play. The getters
 * read private hero fields by their string names, so renaming those fields breaks these tests only
 * at run time. Teleport, barrier and death tests also check that objects the hero made are
 * refused, placed or removed according to the surrounding ground and walls.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 7: the hero as LevelScene builds him, on a floor (x -20..20, top at y 0) of one board whose
/// spawn is where he stands; powers are used with Space ("Jump") inside a zone copied from the
/// painter's models.
/// </summary>
public class HeroTests : GameTest
{
	/// <summary>
	/// Tests compare the hero's x and y against this spawn.
	/// </summary>
	static readonly Vector3 Spawn = LevelRig.Spawn;
	MagiHero hero;

	Rigidbody2D Body { get { return hero.m_RigidBody; } }
	MagiHeroState State { get { return hero.Get<MagiHeroState>("m_PowerState"); } }
	bool Grounded { get { return hero.Get<bool>("m_Grounded"); } }
	GameObject Look { get { return hero.transform.Find("Hero").gameObject; } }

	void Level(System.Action props = null)
	{
		hero = LevelRig.Build(props, 0.05f, groundEnd: 20);
		LevelRig.Play();
		// Painting is off once play starts; the fall test checks it comes back after a death
		// reset.
		Assert.False(MagiPainter2.Single.IsPaintActive);
	}

	[Fact]
	public void FallsStandsWalksToWallAndFlips()
	{
		// The wall spans x 8..10 and is 6 tall, so walking right stops the hero near x 7.
		Level(() => LevelScene.Ground("Wall", new Vector2(9, 3), new Vector2(2, 6)));
		hero.transform.position = new Vector3(0, 8, 0);
		Frames(1);
		Assert.False(Grounded);
		Frames(60);
		Assert.True(Grounded);
		Assert.InRange(hero.transform.position.y, 3.15f, 3.3f);

		Host.HoldKey(KeyCode.RightArrow);
		Frames(10);
		// 8 is the walk speed; the crouch, demat and heavy tests check for it when walking
		// resumes.
		Assert.Equal(8f, Body.velocity.x, 3);
		Frames(80);
		Assert.InRange(hero.transform.position.x, 7.0f, 7.31f);
		Assert.Equal(0f, Body.velocity.x, 3);
		Assert.True(Grounded);
		Assert.True(hero.FacingRight);

		Host.HoldKey(KeyCode.RightArrow, false);
		Host.HoldKey(KeyCode.LeftArrow);
		Frames(20);
		Assert.False(hero.FacingRight);
		Assert.True(hero.transform.right.x < -0.99f);
		Assert.True(hero.transform.position.x < 5f);
	}

	[Fact]
	public void Dash_ThrowsHeroForwardForItsDuration()
	{
		Level();
		LevelRig.Zone(MagiPower.Dash, Spawn);
		Frames(2);
		Assert.Equal(MagiPower.Dash, hero.CurrentPowerAtPosition);
		float x = hero.transform.position.x;
		LevelRig.Key(KeyCode.Space);
		// The dash sets x velocity to 25 at once; after 30 frames it has carried the hero 4.5 to 6
		// units and stopped.
		Assert.Equal(25f, Body.velocity.x, 3);
		Frames(30);
		Assert.InRange(hero.transform.position.x - x, 4.5f, 6f);
		Assert.Equal(0f, Body.velocity.x, 3);
	}

	[Fact]
	public void Jet_RunsUpOnlyWithGroundUnderTheCheckLine()
	{
		Level();
		LevelRig.Zone(MagiPower.Jet, Spawn);
		// x 19 is one unit from the floor end at 20, so the jet's ground check finds nothing there
		// and the hero does not rise.
		LevelRig.Zone(MagiPower.Jet, new Vector3(19, 3.25f));
		hero.transform.position = new Vector3(19, 3.25f);
		Frames(2);
		LevelRig.Key(KeyCode.Space);
		Frames(10);
		Assert.InRange(hero.transform.position.y, 3.1f, 3.3f);

		hero.transform.position = Spawn;
		Frames(2);
		LevelRig.Key(KeyCode.Space);
		Frames(10);
		// Over the floor the jet lifts him more than 1.5 with no sideways motion, and he is
		// standing again 80 frames later.
		Assert.True(hero.transform.position.y > Spawn.y + 1.5f);
		Assert.Equal(0f, Body.velocity.x, 3);
		Frames(80);
		Assert.InRange(hero.transform.position.y, 3.1f, 3.3f);
	}

	[Fact]
	public void FireAndGrenade_ShootTowardsTheFacing()
	{
		Level();
		LevelRig.Zone(MagiPower.Fire, Spawn);
		LevelRig.Zone(MagiPower.Grenade, new Vector3(10, 3.25f));
		// Waits 30 frames before the shot.
		Frames(30);
		LevelRig.Key(KeyCode.Space);
		MagiBullet bullet = Assert.Single(Object.FindObjectsOfType<MagiBullet>());
		Assert.Equal("HeroBullet", bullet.name);
		Frames(5);
		Assert.True(bullet.transform.position.x > 2f);
		// The bullet leaves at the weapon's height and moves right.
		Assert.Equal(hero.Weapon.transform.position.y, bullet.transform.position.y, 3);

		hero.transform.position = new Vector3(10, 3.25f);
		// Flipped at the grenade zone, the grenade starts at GrenadeWeapon, then moves left and
		// falls.
		hero.Flip();
		Frames(2);
		Host.HoldKey(KeyCode.Space);
		Frames(1);
		MagiBullet grenade = Object.FindObjectsOfType<MagiBullet>().Single(b => b.name == "HeroGrenade");
		Vector3 from = grenade.transform.position;
		Assert.Equal(hero.GrenadeWeapon.transform.position, from);
		Frames(5);
		Assert.True(grenade.transform.position.x < from.x - 0.5f);
		Assert.True(grenade.transform.position.y < from.y);
	}

	[Fact]
	public void Barrier_RisesAheadOnTheGroundOrPulledBackToAWall()
	{
		Level(() => LevelScene.Ground("Wall", new Vector2(-7, 3), new Vector2(2, 6)));
		LevelRig.Zone(MagiPower.Bareer, Spawn);
		hero.transform.position = new Vector3(0, 5.5f);
		// Pressed while in the air, at y 5.5, no barrier appears.
		LevelRig.Key(KeyCode.Space);
		Assert.Empty(Object.FindObjectsOfType<MagiBareer>());

		Frames(30);
		LevelRig.Key(KeyCode.Space);
		MagiBareer ahead = Assert.Single(Object.FindObjectsOfType<MagiBareer>());
		// On the ground, the barrier rises 10.2 ahead at floor height, facing right.
		Assert.Equal(10.2f, ahead.transform.position.x, 2);
		Assert.Equal(0f, ahead.transform.position.y, 2);
		Assert.Equal(1f, ahead.transform.localScale.x);

		hero.Flip();
		Frames(2);
		LevelRig.Key(KeyCode.Space);
		MagiBareer back = Object.FindObjectsOfType<MagiBareer>().Single(b => b != ahead);
		// Facing left toward the wall whose right face is at -6, the barrier stands against that
		// face, mirrored. The hero ends at x 2.1.
		Assert.Equal(-6f, back.transform.position.x, 2);
		Assert.Equal(0f, back.transform.position.y, 2);
		Assert.Equal(-1f, back.transform.localScale.x);
		Assert.Equal(2.1f, hero.transform.position.x, 2);

		// Breaking it plays BarrierDestroy on the Sound_Destroy object.
		ahead.Damage(3f);
		AudioSource broken = GameObject.Find("Sound_Destroy").GetComponent<AudioSource>();
		Assert.True(broken.isPlaying);
		Assert.Equal("BarrierDestroy", broken.clip.name);
	}

	[Fact]
	public void Barrier_StopsAtAWallOnlyItsUpperRayMeets()
	{
		// The ledge spans x 4..6 and y 3..6, clear of the floor. Only an upper ray meets it, and
		// the barrier stops at its face at x 4.
		Level(() => LevelScene.Ground("Ledge", new Vector2(5, 4.5f), new Vector2(2, 3)));
		LevelRig.Zone(MagiPower.Bareer, Spawn);
		Frames(2);
		LevelRig.Key(KeyCode.Space);
		MagiBareer barrier = Assert.Single(Object.FindObjectsOfType<MagiBareer>());
		Assert.Equal(4f, barrier.transform.position.x, 2);
		Assert.Equal(0f, barrier.transform.position.y, 2);
	}

	[Fact]
	public void Barrier_PulledBackOverAPitStandsAtTheGroundsEdge()
	{
		Level(() =>
		{
			LevelScene.Ground("PitWall", new Vector2(22, 0), new Vector2(2, 12));
			// The floor ends at x 20, with a pit beyond between Deep and PitWall. Ten units ahead
			// of x 15 is over the pit, so the barrier stands at 19.95, just inside the edge.
			LevelScene.Ground("Deep", new Vector2(17, -3), new Vector2(6, 6));
		});
		Vector3 at = new Vector3(15, 3.25f);
		LevelRig.Zone(MagiPower.Bareer, at);
		hero.transform.position = at;
		Frames(5);
		LevelRig.Key(KeyCode.Space);
		MagiBareer barrier = Assert.Single(Object.FindObjectsOfType<MagiBareer>());
		Assert.Equal(19.95f, barrier.transform.position.x, 2);
		Assert.Equal(0f, barrier.transform.position.y, 2);
	}

	[Fact]
	public void Crouch_SlowsTheWalkWhileHeld()
	{
		Level();
		Host.HoldKey(KeyCode.LeftControl);
		Host.HoldKey(KeyCode.RightArrow);
		Frames(10);
		// The crouched walk is 8 × 0.36 = 2.88.
		Assert.Equal(8f * 0.36f, Body.velocity.x, 3);
	}

	[Fact]
	public void Teleport_MakesAGatePairUnlessTheOutputIsPainted()
	{
		Level();
		LevelRig.Zone(MagiPower.Teleport, Spawn);
		// The handle ends about 8 ahead, inside this Dash zone, so the first gate pair is refused.
		MagiPowerZone painted = LevelRig.Zone(MagiPower.Dash, new Vector3(8, 3.25f));
		Frames(2);
		LevelRig.Key(KeyCode.Space);
		Assert.Equal(MagiHeroState.SetupTeleport, State);
		Assert.True(hero.TeleportHandle.activeSelf);
		Frames(47);
		Vector3 handle = hero.TeleportHandle.transform.position;
		Assert.InRange(handle.x - hero.transform.position.x, 7.9f, 8f);
		LevelRig.Key(KeyCode.Space);
		Assert.Empty(MagiTeleportGate.All);
		Assert.Equal(MagiHeroState.None, State);
		Assert.False(hero.TeleportHandle.activeSelf);

		// With the zone gone the same handle position gives two gates. Holding Space at the entry
		// gate puts the hero on the output gate.
		Object.Destroy(painted.gameObject);
		LevelRig.Key(KeyCode.Space);
		Frames(47);
		handle = hero.TeleportHandle.transform.position;
		LevelRig.Key(KeyCode.Space);
		Assert.Equal(2, MagiTeleportGate.All.Count);
		Frames(2);
		MagiTeleportGate gate = hero.CurrentOverlappedTeleportGate;
		Assert.NotNull(gate);
		Host.HoldKey(KeyCode.Space);
		Frames(1);
		Assert.Equal(handle.x, hero.transform.position.x, 1);
		Assert.Equal(gate.OutputGate.transform.position, hero.transform.position);
	}

	[Fact]
	public void Teleport_RefusesAnOutputSweptIntoAWall()
	{
		Level(() => LevelScene.Ground("Wall", new Vector2(8, 4), new Vector2(2, 4)));
		LevelRig.Zone(MagiPower.Teleport, Spawn);
		Frames(30); // the hero stands still long enough for his body to sleep
		LevelRig.Key(KeyCode.Space);
		Frames(47);
		// The handle lands in the wall (x 7..9), so no gates are made and the hero stays at spawn.
		Assert.InRange(hero.TeleportHandle.transform.position.x, 7.9f, 8f);
		LevelRig.Key(KeyCode.Space);
		Assert.Empty(MagiTeleportGate.All);
		Assert.Equal(Spawn.x, hero.transform.position.x, 1);
	}

	[Fact]
	public void InstantStop_FreezesHeroInTheAirWhileHeld()
	{
		Level();
		Vector3 air = new Vector3(0, 12, 0);
		// Held in the air at y 12, the hero keeps his height for 25 frames; on release the body is
		// dynamic again and falls more than 0.5 within 10 frames.
		LevelRig.Zone(MagiPower.InstantStop, air);
		hero.transform.position = air;
		Host.HoldKey(KeyCode.Space);
		Frames(1);
		Assert.Equal(MagiHeroState.InstantStop, State);
		Assert.True(hero.CurrentStop);
		float y = hero.transform.position.y;
		Frames(25);
		Assert.Equal(y, hero.transform.position.y);

		Host.HoldKey(KeyCode.Space, false);
		Frames(1);
		Assert.Equal(MagiHeroState.None, State);
		Assert.False(Body.isKinematic);
		Frames(10);
		Assert.True(hero.transform.position.y < y - 0.5f);
	}

	[Fact]
	public void Demat_HidesShieldsAndDropsHeroThroughTheDematLayerWhileHeld()
	{
		Vector3 on = new Vector3(0, 10.25f, 0);
		// A demat-layer floor spans y 6..7, so the hero at 10.25 stands on it.
		Level(() => LevelRig.Box("DematFloor", new Vector2(0, 6.5f), new Vector2(6, 1), MagiUtils.LayerDemat));
		LevelRig.Zone(MagiPower.Demat, on);
		hero.transform.position = on;
		Frames(10);
		Assert.Equal(on.y, hero.transform.position.y, 1);
		Host.HoldKey(KeyCode.Space);
		Host.HoldKey(KeyCode.RightArrow);
		Frames(5);
		Assert.True(hero.CurrentDemat);
		// While dematerialised the hero keeps the Player layer yet sinks through the floor, has
		// his look hidden, cannot walk and ignores damage.
		Assert.Equal(LayerMask.NameToLayer("Player"), hero.gameObject.layer);
		Assert.True(hero.transform.position.y < on.y - 0.1f);
		Assert.False(Look.activeSelf);
		Assert.Equal(0f, Body.velocity.x, 3);
		hero.InflicDamage(5f);
		Assert.False(hero.Dying);

		Host.HoldKey(KeyCode.Space, false);
		Frames(2);
		Assert.False(hero.CurrentDemat);
		Assert.Equal(LayerMask.NameToLayer("Player"), hero.gameObject.layer);
		Assert.True(Look.activeSelf);
		// On release the look is shown again and walking resumes at 8.
		Assert.Equal(8f, Body.velocity.x, 3);
	}

	[Fact]
	public void Demat_RetryWhileDematerialisedLeavesTheDematLayerSolid()
	{
		Vector3 on = new Vector3(0, 10.25f, 0);
		Level(() => LevelRig.Box("DematFloor", new Vector2(0, 6.5f), new Vector2(6, 1), MagiUtils.LayerDemat));
		LevelRig.Zone(MagiPower.Demat, on);
		hero.transform.position = on;
		Frames(10);
		Host.HoldKey(KeyCode.Space);
		Frames(5);
		Assert.True(hero.CurrentDemat);
		// Restart while dematerialised; after the reset the demat floor must hold the hero again.
		LevelRig.Press("Restart");
		Host.HoldKey(KeyCode.Space, false);
		Frames(80);
		Assert.Equal(MagiHeroState.None, State);
		hero.transform.position = on;
		Frames(30);
		Assert.Equal(on.y, hero.transform.position.y, 1);
	}

	[Fact]
	public void Heavy_TriplesGravityAndPinsHeroWhileHeld()
	{
		Level();
		LevelRig.Zone(MagiPower.Heavy, Spawn);
		Frames(2);
		Host.HoldKey(KeyCode.Space);
		Frames(1);
		Host.HoldKey(KeyCode.RightArrow);
		Frames(5);
		Assert.True(hero.CurrentHeavy);
		// Gravity goes from 3 to 9 while held, and the hero cannot walk off x 0.
		Assert.Equal(9f, Body.gravityScale, 3);
		Assert.Equal(0f, hero.transform.position.x, 2);

		Host.HoldKey(KeyCode.Space, false);
		Frames(2);
		Assert.False(hero.CurrentHeavy);
		Assert.Equal(3f, Body.gravityScale, 3);
		Assert.Equal(8f, Body.velocity.x, 3);
	}

	[Fact]
	public void Damage_KillsAtZeroLifeUnlessInvincible()
	{
		Level();
		// Invincibility absorbs 5. After that the life of 1 takes two hits of 0.5, and the second
		// starts dying.
		hero.IsInvincible = true;
		hero.InflicDamage(5f);
		Assert.False(hero.Dying);
		hero.IsInvincible = false;
		hero.InflicDamage(0.5f);
		Assert.False(hero.Dying);
		hero.InflicDamage(0.5f);
		Assert.True(hero.Dying);
		// One frame later the hero is Dead: kinematic, foot collider off, death effect shown and
		// look hidden.
		Frames(1);
		Assert.Equal(MagiHeroState.Dead, State);
		Assert.True(Body.isKinematic);
		Assert.False(hero.m_FootCollider.enabled);
		Assert.True(hero.FxCharacterDead.activeSelf);
		Assert.False(Look.activeSelf);
	}

	[Fact]
	public void FallingBelowTheBoard_KillsAndResetsHeroToSpawn()
	{
		Level();
		LevelRig.Zone(MagiPower.Bareer, Spawn);
		Frames(2);
		LevelRig.Key(KeyCode.Space);
		Assert.Single(Object.FindObjectsOfType<MagiBareer>());

		// x 25 is past the floor end at 20, so the hero falls below the board and dies.
		hero.transform.position = new Vector3(25, 3.25f);
		Frames(60);
		Assert.True(hero.Dying);
		Assert.Equal(MagiHeroState.Dead, State);
		// After the reset he is back at spawn and alive, the barrier he made is removed, and
		// painting is active again.
		Frames(80);
		Assert.False(hero.Dying);
		Assert.Equal(MagiHeroState.None, State);
		Assert.Equal(Spawn.x, hero.transform.position.x, 2);
		Assert.InRange(hero.transform.position.y, 3.15f, 3.3f);
		Assert.True(hero.m_FootCollider.enabled);
		Assert.True(Look.activeSelf);
		Assert.False(hero.FxCharacterDead.activeSelf);
		Assert.Empty(Object.FindObjectsOfType<MagiBareer>());
		Assert.True(MagiPainter2.Single.IsPaintActive);
	}
}
