/*
 * Tests enemy weapons and bullets. It covers burst firing on a cooldown with pooled bullets, which
 * bullets hit what, and auto-aim ignoring a dematerialised hero. It also covers a barrier that
 * breaks after taking hits, impact effects drawn from a pool, and camera shake on impact. Shooter
 * places a TypeC shooting enemy with a gun that fires copies of the given bullet, and the
 * assertions count bullets in flight through Live.
 */
using UnityEngine;
using Xunit;
using static EnemyRig;
using static LevelRig;

public class WeaponTests : GameTest
{
	static MagiWeapon Shooter(Vector2 pos, MagiBullet model, float cooldown, float gunX = 0.2f)
	{
		return Gun(Enemy<MagiEnemyShooter>("TypeC", pos), model, cooldown, gunX);
	}

	[Fact]
	public void WeaponFiresBurstsOnCooldown()
	{
		MagiWeapon gun = null;
		LoadScene("lvl", () =>
		{
			Box("Ground", new Vector2(0, 0), new Vector2(60, 1));
			var model = Bullet("Shot", true, 0.5f);
			gun = Shooter(new Vector2(0, 1), model, 1f);
			gun.BulletCount = 2;
			gun.BulletBurst = 3;
			gun.BulletBurstInterval = 0.1f;
		});
		// No bullet exists at frame 49 and two do by frame 51, so the first shot falls in between.
		// After the burst of 3 shots at 0.1 intervals, 3 × 2 = 6 bullets are live.
		Frames(49);
		Assert.Empty(Live());
		Frames(2);
		Assert.Equal(2, Live().Count);
		Frames(10);
		Assert.Equal(6, Live().Count);
		Assert.Equal(5f, Live()[0].GetComponent<Rigidbody2D>().velocity.x, 3);
		Assert.InRange(Live()[0].transform.position.x, 1.2f, 1.3f);
		Frames(30);
		Assert.Empty(Live());
		Frames(25);
		Assert.Equal(6, Live().Count);
		// After the second volley the pool still holds six children, so spent bullets were reused
		// rather than new ones added.
		Assert.Equal(6, MagiBulletPool.single.transform.childCount);
	}

	static MagiWeapon FacingLeft(MagiWeapon gun)
	{
		// Mirroring the enemy, which is the gun's parent, makes its gun fire to the left.
		gun.transform.parent.localScale = new Vector3(-1, 1, 1);
		return gun;
	}

	static float Life(MagiEnemy e) { return e.Get<float>("m_CurLifePoints"); }

	[Fact]
	public void BulletHitsEnemyThroughChildColliderButSparesItsFirer()
	{
		MagiEnemy target = null;
		MagiWeapon gun = null;
		LoadScene("lvl", () =>
		{
			Box("Ground", new Vector2(0, 0), new Vector2(60, 1));
			gun = Shooter(new Vector2(0, 1), Bullet("HeroShot", false), 0.5f);
			target = Enemy<MagiEnemy>("TypeA", new Vector2(2, 1), true);
		});
		// Firerer is the enemy that owns the gun, and its own bullet must not damage it.
		MagiEnemy firer = gun.Firerer.GetComponent<MagiEnemy>();
		Frames(30);
		Assert.Single(Live());
		Assert.True(target.gameObject.activeSelf);
		Frames(15);
		// The target is gone while the firer stays active with its single life point.
		Assert.False(target.gameObject.activeSelf);
		Assert.Empty(Live());
		Assert.True(firer.gameObject.activeSelf);
		Assert.Equal(1f, Life(firer));
	}

	[Fact]
	public void AimingWeaponIgnoresADematerialisedHero()
	{
		MagiWeapon gun = null;
		MagiHero hero = LevelRig.Build(() =>
		{
			var enemy = Enemy<MagiEnemyShooter>("TypeC", new Vector2(6, 1.5f), false, 3);
			enemy.transform.localScale = new Vector3(-1, 1, 1);
			gun = SightedGun(enemy, Bullet("EnemyShot", true));
			gun.AutoAim = true;
		});
		LevelRig.Play();
		// The hero takes the Demat power at spawn and holds Space to use it. The left-facing
		// shooter must then neither report the hero in range nor fire.
		Zone(MagiPower.Demat, LevelRig.Spawn);
		Host.HoldKey(KeyCode.Space);
		Frames(60);
		Assert.True(hero.CurrentDemat);
		Assert.False(gun.targetInRange);
		Assert.Empty(Live());
	}

	[Fact]
	public void EnemyBulletsPassEnemiesAndStopOnWallsAndOpposingBullets()
	{
		MagiEnemy between = null;
		LoadScene("lvl", () =>
		{
			Box("Ground", new Vector2(0, 0), new Vector2(60, 1));
			Shooter(new Vector2(0, 1), Bullet("EnemyShot", true), 1.5f);
			between = Enemy<MagiEnemy>("TypeA", new Vector2(3, 1));
			Box("Wall", new Vector2(6, 2), new Vector2(1, 3));
			Box("Ground2", new Vector2(0, 10), new Vector2(60, 1));
			Shooter(new Vector2(0, 11), Bullet("EnemyShot2", true), 1.5f);
			FacingLeft(Shooter(new Vector2(10, 11), Bullet("HeroShot", false), 1.5f));
		});
		// There are three shooters. The lower one fires right past an enemy at x 3 toward a wall.
		// The upper pair face each other and fire an enemy bullet and a hero bullet that meet.
		Frames(80);
		Assert.Equal(3, Live().Count);
		Frames(44);
		Assert.True(between.gameObject.activeSelf);
		Assert.Equal(1f, Life(between));
		// Only the lower enemy bullet remains, having passed the enemy at x 3 without hurting it.
		// It then stops at the wall face at x 5.5.
		MagiBullet left = Assert.Single(Live());
		Assert.Equal("EnemyShot", left.name);
		Assert.InRange(left.transform.position.x, 4f, 5.4f);
		Frames(6);
		Assert.Empty(Live());
	}

	[Fact]
	public void BarrierTakesBulletsAndBreaks()
	{
		MagiBareer barrier = null;
		var sprites = new SpriteRenderer[3];
		LoadScene("lvl", () =>
		{
			Box("Ground", new Vector2(0, 0), new Vector2(60, 1));
			Shooter(new Vector2(0, 1), Bullet("EnemyShot", true), 1f);
			GameObject go = Box("Barrier", new Vector2(3, 2), new Vector2(1, 3), MagiUtils.LayerGround);
			go.tag = MagiUtils.TagBarrier;
			go.AddComponent<Rigidbody2D>().isKinematic = true;
			go.AddComponent<AudioSource>();
			for (int i = 0; i < 3; i++) sprites[i] = Wiring.Child(go.transform, "State" + i).AddComponent<SpriteRenderer>();
			GameObject sound = Wiring.Child(go.transform, "Sound_Destroy");
			sound.AddComponent<AudioSource>();
			sound.AddComponent<PlayAudioSource>().enabled = false;
			sound.SetActive(false);
			GameObject fx = Wiring.Child(go.transform, "DestroyedFx");
			Wiring.Child(fx.transform, "Sparks").AddComponent<ParticleSystem>();
			barrier = go.AddComponent<MagiBareer>();
			barrier.LifePoints = 3;
			barrier.StateSprites = sprites;
			barrier.audioHit = Placeholders.Clip("hit");
			barrier.Set("destroyedParticle", fx).Set("timeParticle", 0.5f);
		});
		Transform soundDestroy = barrier.transform.Find("Sound_Destroy");
		ParticleSystem sparks = barrier.GetComponentInChildren<ParticleSystem>(true);
		Frames(1);
		// At full life only the first state sprite is shown; after the first hit the second one
		// is.
		Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(sprites, r => r.enabled));
		Frames(75);
		Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(sprites, r => r.enabled));
		Assert.Empty(Live());
		Assert.True(barrier.GetComponent<AudioSource>().isPlaying);
		Assert.False(sparks.isPlaying);
		Frames(100);
		// Once destroyed, Sound_Destroy is detached at the barrier's x 3, activated with its
		// PlayAudioSource enabled, the body stops simulating and the sparks play. The barrier
		// object is gone 25 frames later.
		Assert.Null(soundDestroy.parent);
		Assert.True(soundDestroy.gameObject.activeSelf);
		Assert.True(soundDestroy.GetComponent<PlayAudioSource>().enabled);
		Assert.Equal(3f, soundDestroy.position.x);
		Assert.False(barrier.GetComponent<Rigidbody2D>().simulated);
		Assert.True(sparks.isPlaying);
		Frames(25);
		// Unity's overloaded == detects the destroyed barrier.
		Assert.True(barrier == null);
	}

	/// <summary>An enemy at x 0 firing every second at a wall whose face is at x 2.5 (hits about 0.44 s after each shot).</summary>
	static MagiBullet Range()
	{
		MagiBullet model = Bullet("EnemyShot", true);
		Box("Ground", new Vector2(0, 0), new Vector2(60, 1));
		Box("Wall", new Vector2(3, 2), new Vector2(1, 3));
		Shooter(new Vector2(0, 1), model, 1f);
		return model;
	}

	[Fact]
	public void ImpactFxComesFromThePoolAndIsReused()
	{
		LoadScene("lvl", () =>
		{
			MagiBullet model = Range();
			GameObject fx = Host.NewPrefab("Impact");
			fx.AddComponent<AudioSource>();
			fx.AddComponent<MagiFxObject>().m_LifeTime = 0.3f;
			Wiring.Child(fx.transform, "Sparks").AddComponent<ParticleSystem>();
			model.FxImpact = fx;
			model.audioExplode = Placeholders.Clip("explode");
		});
		// By frame 76 the first bullet has hit the wall. One impact copy sits in the pool, active
		// near the wall face, with its particles and the explode clip playing.
		Frames(76);
		Transform pool = MagiFxPool.single.transform;
		Assert.Equal(1, pool.childCount);
		GameObject copy = pool.GetChild(0).gameObject;
		Assert.True(copy.activeSelf);
		Assert.InRange(copy.transform.position.x, 2.2f, 2.45f);
		Assert.True(copy.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.Equal("explode", copy.GetComponent<AudioSource>().clip.name);
		Assert.True(copy.GetComponent<AudioSource>().isPlaying);
		// After its 0.3 lifetime the copy is deactivated and its particles stop. The next impact
		// reactivates the same copy, so the pool stays at one child.
		Frames(20);
		Assert.False(copy.activeSelf);
		Assert.False(copy.GetComponentInChildren<ParticleSystem>(true).isPlaying);
		Frames(30);
		Assert.Equal(1, pool.childCount);
		Assert.True(copy.activeSelf);
	}

	[Fact]
	public void CameraShakesOnImpactThenSettles()
	{
		Transform cam = null;
		LoadScene("lvl", () =>
		{
			// A shakeCameraParam of 3 makes the wall impact shake the camera.
			Range().shakeCameraParam = 3;
			var go = new GameObject("Camera");
			go.transform.position = new Vector3(0, 1, -10);
			go.AddComponent<Camera>();
			go.AddComponent<ShakeCam>();
			cam = go.transform;
		});
		var home = new Vector3(0, 1, -10);
		Frames(70);
		Assert.Equal(home, cam.position);
		float most = 0;
		for (int i = 0; i < 10; i++) { Frames(1); most = Mathf.Max(most, (cam.position - home).magnitude); }
		// The peak offset in the ten frames after the impact must be nonzero and within the
		// asserted bound, and the shake has died out within 20 more frames.
		Assert.InRange(most, 0.01f, 0.46f * 1.42f);
		Frames(20);
		Assert.True((cam.position - home).magnitude < 1e-4f);

		Vector3 rest = cam.position;
		// A shake from x 40, far from the camera, leaves the camera untouched for ten frames.
		ShakeCam.Shake(3, new Vector3(40, 1, 0));
		for (int i = 0; i < 10; i++) { Frames(1); Assert.Equal(rest, cam.position); }
	}
}
