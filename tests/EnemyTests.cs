/*
 * Builds enemies, their movement parts, bullets and guns in the shape a level holds them, then
 * steps frames and checks where enemies move, when they turn, charge, shoot, take damage and die.
 * EnemyRig's builders are meant to run inside a LevelRig.Build or LoadScene callback. Enemy makes
 * the body, and Walk, Rush, Jump or a gun are added onto it. Movement parts sense the world
 * through probe children placed at fixed local offsets, so their positions decide where an enemy
 * turns. Live reads the bullet pool, letting tests count shots in flight.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Level pieces built as a scene holds them: solid boxes and enemies with their probes.</summary>
static class EnemyRig
{
	/// <summary>A 1x1 enemy body ("enm_" + type name) with its sound, animator and sprite.</summary>
	public static T Enemy<T>(string name, Vector2 pos, bool hurtbox = false, float height = 1) where T : MagiEnemy
	{
		// height only changes the box's y size; the body stays one unit wide.
		var size = new Vector2(1, height);
		GameObject go = hurtbox ? new GameObject(MagiDbConstant.enm_prefix + name) : LevelRig.Box(MagiDbConstant.enm_prefix + name, pos, size, MagiUtils.LayerEnemies);
		if (hurtbox)
		{
			go.transform.position = pos;
			// The root is placed at pos first, so keeping world position leaves the hurtbox child
			// at local offset zero.
			LevelRig.Box("Hurtbox", pos, size, MagiUtils.LayerEnemies).transform.SetParent(go.transform, true);
		}
		go.tag = MagiUtils.TagEnemy;
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<AudioSource>();
		go.AddComponent<Animator>();
		go.AddComponent<SpriteRenderer>();
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Makes a named child at local (x, y) and returns its transform.
	/// </summary>
	static Transform Probe(GameObject go, string name, float x, float y) { return Wiring.Child(go.transform, name, new Vector3(x, y)).transform; }

	public static MagiMoveWalk Walk(MagiEnemy enemy, float speed, float halfHeight = 0.5f)
	{
		// Shifts all probes down for taller bodies. The default 0.5 gives 0; the shooter's 1.5
		// gives 1, moving the wall check to y -0.7..-1.3 and the cliff check to -1.4..-1.8, near
		// its feet at -1.5.
		float h = halfHeight - 0.5f;
		GameObject go = enemy.gameObject;
		var walk = go.AddComponent<MagiMoveWalk>();
		walk.m_speed = speed;
		walk.audioSource = go.GetComponent<AudioSource>();
		walk.audioWalk = Placeholders.Clip("walk");
		walk.audioLand = Placeholders.Clip("land");
		// x 0.6 is just past the right edge of a one-unit body (0.5). The wall check spans the
		// middle, and the cliff check runs from -0.4 to -0.8, below the bottom edge at -0.5.
		walk.m_wallCheckStart = Probe(go, "WallCheckStart", 0.6f, 0.3f - h);
		walk.m_wallCheckEnd = Probe(go, "WallCheckEnd", 0.6f, -0.3f - h);
		walk.m_cliffCheckStart = Probe(go, "CliffCheckStart", 0.6f, -0.4f - h);
		walk.m_cliffCheckEnd = Probe(go, "CliffCheckEnd", 0.6f, -0.8f - h);
		return walk;
	}

	public static MagiMoveRush Rush(MagiEnemy enemy)
	{
		GameObject go = enemy.gameObject;
		var rush = go.AddComponent<MagiMoveRush>();
		// The same offsets as Walk, without a height shift, so these fit only a body one unit
		// tall.
		rush.m_wallCheckStart = Probe(go, "RushWallStart", 0.6f, 0.3f);
		rush.m_wallCheckEnd = Probe(go, "RushWallEnd", 0.6f, -0.3f);
		rush.m_cliffCheckStart = Probe(go, "RushCliffStart", 0.6f, -0.4f);
		rush.m_cliffCheckEnd = Probe(go, "RushCliffEnd", 0.6f, -0.8f);
		return rush;
	}

	public static MagiMoveJump Jump(MagiEnemy enemy, float delay, Vector2 impulse)
	{
		GameObject go = enemy.gameObject;
		// A child at the bottom edge of the body, named GroundCheck.
		Probe(go, "GroundCheck", 0f, -0.5f);
		var jump = go.AddComponent<MagiMoveJump>();
		jump.m_jumpDelay = delay;
		jump.m_jumpImpulse = impulse;
		jump.audioSource = go.GetComponent<AudioSource>();
		jump.audioJump = Placeholders.Clip("jump");
		return jump;
	}

	public static MagiBullet Bullet(string name, bool fromEnemy, float life = 5f)
	{
		GameObject go = Host.NewPrefab(name);
		// Zero gravity keeps the bullet on a straight line; the small trigger collider detects
		// hits without pushing bodies.
		go.AddComponent<Rigidbody2D>().gravityScale = 0;
		var col = go.AddComponent<CircleCollider2D>();
		col.radius = 0.1f;
		col.isTrigger = true;
		go.AddComponent<AudioSource>();
		var bullet = go.AddComponent<MagiBullet>();
		bullet.FromEnemy = fromEnemy;
		bullet.MaxLifeTime = life;
		return bullet;
	}

	/// <summary>A weapon held at local x by its owner, firing right at 5 units/s every cooldown.</summary>
	public static MagiWeapon Gun(MagiEnemy owner, MagiBullet model, float cooldown, float localX = 0.2f)
	{
		// The child sits at local x, so it follows the owner's flips.
		GameObject go = Wiring.Child(owner.transform, "Weapon", new Vector3(localX, 0));
		go.AddComponent<SpriteRenderer>();
		var gun = go.AddComponent<MagiWeapon>();
		gun.BulletModel = model.gameObject;
		gun.Firerer = owner.gameObject;
		gun.AutoFire = true;
		gun.BulletCooldown = cooldown;
		gun.BulletSpeed = 250;
		gun.BulletSpread = 0;
		return gun;
	}

	/// <summary>A shooter's gun, every second, only at a hero seen ahead (up to 7 units, from 1 below to 3 above).</summary>
	public static MagiWeapon SightedGun(MagiEnemy owner, MagiBullet model)
	{
		MagiWeapon gun = Gun(owner, model, 1f);
		// Moves the gun ahead of and above the body's centre, which suits the three-unit-tall
		// shooter.
		gun.transform.localPosition = new Vector3(0.6f, 0.75f);
		gun.AutoFire = false;
		gun.FireOnlyIfDetected = true;
		gun.DetectRadius = 7;
		gun.DetectHeightMin = -1;
		gun.DetectHeightMax = 3;
		return gun;
	}

	/// <summary>
	/// Counts only active children of MagiBulletPool.single.
	/// </summary>
	public static List<MagiBullet> Live()
	{
		var live = new List<MagiBullet>();
		foreach (Transform t in MagiBulletPool.single.transform)
			if (t.gameObject.activeSelf) live.Add(t.GetComponent<MagiBullet>());
		return live;
	}

}

public class EnemyTests : GameTest
{
	/// <summary>
	/// Mathf.Sign gives 1 for a zero or positive x scale and -1 for a negative one; tests treat a
	/// change in it as a turn.
	/// </summary>
	static float Face(Component c) { return Mathf.Sign(c.transform.localScale.x); }

	/// <summary>
	/// Reads the private m_CurLifePoints field by name.
	/// </summary>
	static float Life(object o) { return o.Get<float>("m_CurLifePoints"); }

	[Fact]
	public void RusherChargesAndStunsAtWall()
	{
		MagiEnemyB enemy = null;
		LevelRig.Build(() =>
		{
			// The wall spans x -2 to -1, so a one-unit enemy charging right from x -4 stops with
			// its centre near -2.5.
			LevelRig.Box("Wall", new Vector2(-1.5f, 1.5f), new Vector2(1, 3));
			enemy = EnemyRig.Enemy<MagiEnemyB>("TypeB", new Vector2(-4, 0.5f));
			enemy.LifePoints = 3;
			enemy.m_rushDelay = 0.3f;
			enemy.m_rushDetectHeightMax = 4;
			EnemyRig.Walk(enemy, 1f);
			EnemyRig.Rush(enemy).m_stunDuration = 0.5f;
		});
		MagiMoveWalk walk = enemy.GetComponent<MagiMoveWalk>();
		MagiMoveRush rush = enemy.GetComponent<MagiMoveRush>();
		SpriteRenderer sprite = enemy.GetComponent<SpriteRenderer>();
		// After two frames neither move runs; by frame 20 the rush has started, the sprite is red
		// and the body moves at 6 units/s.
		Frames(2);
		Assert.False(walk.m_moveActive);
		Assert.False(rush.m_moveActive);
		Frames(18);
		Assert.True(rush.m_moveActive);
		Assert.Equal(Color.red, sprite.color);
		Assert.Equal(6f, enemy.GetComponent<Rigidbody2D>().velocity.x, 3);
		int n = 0;
		while (!rush.IsStunned() && n++ < 50) Frames(1);
		Assert.InRange(enemy.transform.position.x, -2.7f, -2.5f);
		Assert.True(enemy.isInKnockBack);
		// Hitting the wall costs one life point (3 to 2) and knocks the enemy back to the left.
		Assert.Equal(2f, Life(enemy));
		Assert.True(enemy.GetComponent<Rigidbody2D>().velocity.x < 0);
		// 26 frames later the stun has ended and the rush has stopped, with the enemy still alive.
		Frames(26);
		Assert.False(rush.IsStunned());
		Assert.False(rush.m_moveActive);
		Assert.True(enemy.gameObject.activeSelf);
	}

	[Fact]
	public void ShooterFiresAtHeroAndHeroShootsBack()
	{
		MagiEnemyShooter enemy = null;
		MagiWeapon gun = null;
		MagiHero hero = LevelRig.Build(() =>
		{
			// Placed at x 6 and turned to face left (negative x scale), three units tall, with
			// walk probes shifted by halfHeight 1.5.
			enemy = EnemyRig.Enemy<MagiEnemyShooter>("TypeC", new Vector2(6, 1.5f), false, 3);
			enemy.LifePoints = 2;
			enemy.transform.localScale = new Vector3(-1, 1, 1);
			enemy.m_walk = EnemyRig.Walk(enemy, 0.5f, 1.5f);
			MagiBullet shot = EnemyRig.Bullet("EnemyShot", true);
			shot.Damage = 0.5f;
			gun = EnemyRig.SightedGun(enemy, shot);
		});
		Frames(2);
		Assert.True(gun.targetInRange);
		Assert.Equal(Color.red, gun.GetComponent<SpriteRenderer>().color);
		// By frame 53 one shot is in flight and the hero is still at 1; 40 frames later it has
		// hit, leaving 1 - 0.5 = 0.5.
		Frames(51);
		Assert.Single(EnemyRig.Live());
		Assert.Equal(1f, Life(hero));
		Frames(40);
		Assert.Empty(EnemyRig.Live());
		Assert.Equal(0.5f, Life(hero));

		// The hero's shot takes the enemy from 2 to 1 and knocks it back with an upward velocity
		// above 5.
		hero.Weapon.GetComponent<MagiWeapon>().Fire();
		Frames(10);
		Assert.Equal(1f, Life(enemy));
		Assert.True(enemy.isInKnockBack);
		Assert.True(enemy.GetComponent<Rigidbody2D>().velocity.y > 5);
	}

	static MagiEnemyD PopUp(string name, Vector2 pos)
	{
		var enemy = EnemyRig.Enemy<MagiEnemyD>(name, pos);
		// The body is a separate child, so showing and hiding toggle that child and not the enemy
		// root.
		enemy.m_BodyRender = Wiring.Child(enemy.transform, "Body").AddComponent<SpriteRenderer>();
		return enemy;
	}

	[Fact]
	public void PopUpShowsAndHides()
	{
		MagiEnemyD enemy = null;
		MagiHero hero = LevelRig.Build(() => enemy = PopUp("TypeD", new Vector2(10, 0.5f)));
		GameObject body = enemy.m_BodyRender.gameObject;
		// The body starts inactive. One frame in, the hero is in reach, so it is Showing and its
		// body is scaled negative in x.
		Assert.False(body.activeSelf);
		Frames(1);
		Assert.Equal(MagiEnemyD.DState.Showing, enemy.GetDState());
		Assert.True(body.activeSelf);
		Assert.True(body.transform.localScale.x < 0);
		Assert.True(enemy.GetComponent<Animator>().GetBool("TypeD_Show_Trigger"));
		Frames(51);
		Assert.Equal(MagiEnemyD.DState.Shown, enemy.GetDState());
		// Moving the hero to x -15 starts Hiding; the body stays active until Hidden.
		hero.transform.position = new Vector3(-15, 3.25f);
		Frames(2);
		Assert.Equal(MagiEnemyD.DState.Hiding, enemy.GetDState());
		Assert.True(body.activeSelf);
		Frames(51);
		Assert.Equal(MagiEnemyD.DState.Hidden, enemy.GetDState());
		Assert.False(body.activeSelf);
	}

	[Fact]
	public void WalkerTurnsAtWallsAndCliffs()
	{
		MagiEnemy enemy = null;
		LoadScene("lvl", () =>
		{
			// The ground spans x -5..5 with its top at 0.5. The wall spans x -4.5..-3.5.
			LevelRig.Box("Ground", new Vector2(0, 0), new Vector2(10, 1));
			LevelRig.Box("Wall", new Vector2(-4, 1.5f), new Vector2(1, 2));
			enemy = EnemyRig.Enemy<MagiEnemy>("TypeA", new Vector2(0, 1));
			EnemyRig.Walk(enemy, 2f);
		});
		float minX = 0, maxX = 0, minY = 1;
		var turns = new List<float>();
		// Records the x at each frame where the facing changes over 400 frames, with the range and
		// lowest y reached.
		for (int i = 0; i < 400; i++)
		{
			float face = Face(enemy);
			Frames(1);
			Vector3 p = enemy.transform.position;
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x); minY = Mathf.Min(minY, p.y);
			if (Face(enemy) != face) turns.Add(p.x);
		}
		Assert.Equal(2, turns.Count);
		// The cliff turn: ground edge 5 minus probe reach 0.6 is 4.4. The wall turn: wall face
		// -3.5 plus 0.6 is -2.9.
		Assert.InRange(turns[0], 4.2f, 4.5f);
		Assert.InRange(turns[1], -3f, -2.7f);
		Assert.InRange(maxX, 4.2f, 4.5f);
		Assert.InRange(minX, -3f, -2.7f);
		// Staying above 0.9 shows the walker never stepped off the ground.
		Assert.True(minY > 0.9f);
		Assert.True(enemy.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void WalkerDroppedPlaysTheLandingSound()
	{
		MagiEnemy enemy = null;
		LoadScene("lvl", () =>
		{
			LevelRig.Box("Ground", new Vector2(0, 0), new Vector2(10, 1));
			// Dropped from y 3 onto the ground, so it lands within the frames below.
			enemy = EnemyRig.Enemy<MagiEnemy>("TypeA", new Vector2(0, 3));
			EnemyRig.Walk(enemy, 1f);
		});
		AudioSource audio = enemy.GetComponent<AudioSource>();
		Frames(1);
		Assert.False(audio.isPlaying);
		int n = 0;
		while (audio.clip == null && n++ < 60) Frames(1);
		Assert.Equal("land", audio.clip.name);
		Assert.True(audio.isPlaying);
	}

	[Fact]
	public void JumperJumpsForwardAndLands()
	{
		MagiEnemy enemy = null;
		LoadScene("lvl", () =>
		{
			LevelRig.Box("Ground", new Vector2(0, 0), new Vector2(40, 1));
			enemy = EnemyRig.Enemy<MagiEnemy>("TypeA_Small", new Vector2(0, 1));
			EnemyRig.Jump(enemy, 0.5f, new Vector2(2, 6));
		});
		Animator anim = enemy.GetComponent<Animator>();
		// Still at x 0 within its jump delay.
		Frames(20);
		Assert.Equal(0f, enemy.transform.position.x, 2);
		float top = 0;
		// Tracks the peak height over the next 40 frames.
		for (int i = 0; i < 40; i++) { Frames(1); top = Mathf.Max(top, enemy.transform.position.y); }
		Assert.True(top > 2.5f, "top " + top);
		Assert.True(anim.GetBool("TypeA_jumping"));
		Frames(40);
		// Back on the ground: the ground top at 0.5 plus a half height of 0.5 gives y 1.
		Assert.InRange(enemy.transform.position.y, 0.99f, 1.01f);
		Assert.True(enemy.transform.position.x > 2f);
		Assert.False(anim.GetBool("isAiring"));
		// Though it still slides (a ground contact every step), it jumps again its delay after landing.
		Frames(20);
		Assert.True(enemy.transform.position.y > 1.2f);
	}

	// Turned by MagiUtils.FlipHorizontal (a Vector2 scale, so z 0), an enemy still sees in local space.
	[Fact]
	public void TurnedJumperLandsAndTurnsAtTheNextWall()
	{
		MagiEnemy enemy = null;
		LoadScene("lvl", () =>
		{
			LevelRig.Box("Ground", new Vector2(0, 0), new Vector2(40, 1));
			// Walls span x 2..3 and -3..-2, so their inner faces are at ±2.
			LevelRig.Box("WallRight", new Vector2(2.5f, 2), new Vector2(1, 3));
			LevelRig.Box("WallLeft", new Vector2(-2.5f, 2), new Vector2(1, 3));
			enemy = EnemyRig.Enemy<MagiEnemy>("TypeA_Small", new Vector2(0, 1));
			EnemyRig.Jump(enemy, 0.2f, new Vector2(3, 6));
		});
		Animator anim = enemy.GetComponent<Animator>();
		int turned = -1, landed = -1, turnedBack = -1;
		// Stops once the second turn is seen, or after 220 frames.
		for (int i = 0; i < 220 && turnedBack < 0; i++)
		{
			float face = Face(enemy);
			Frames(1);
			// The first facing change is the turn at the right wall and the second the turn back.
			// landed is the first frame after the first turn with isAiring false.
			if (Face(enemy) != face) { if (turned < 0) turned = i; else turnedBack = i; }
			else if (turned >= 0 && landed < 0 && !anim.GetBool("isAiring")) landed = i;
		}
		Assert.Equal(0f, enemy.transform.localScale.z);
		// Landed on its own ground contact, not through the 3 s fallback, then turned at the other wall.
		Assert.InRange(landed - turned, 1, 50);
		Assert.True(turnedBack > landed, "turned back at " + turnedBack);
		// After the second turn it faces right again.
		Assert.Equal(1f, Face(enemy));
	}

	[Fact]
	public void TurnedRusherChargesTheHeroBehindIt()
	{
		MagiEnemyB enemy = null;
		LevelRig.Build(() =>
		{
			// The wall at x 5..6 is ahead of the enemy, which starts at x 4 facing right.
			LevelRig.Box("Wall", new Vector2(5.5f, 1.5f), new Vector2(1, 3));
			enemy = EnemyRig.Enemy<MagiEnemyB>("TypeB", new Vector2(4, 0.5f));
			enemy.m_rushDelay = 0.1f;
			enemy.m_rushDetectHeightMax = 4;
			EnemyRig.Walk(enemy, 1f);
			EnemyRig.Rush(enemy);
		});
		MagiMoveRush rush = enemy.GetComponent<MagiMoveRush>();
		// No charge for 40 frames; by frame 80 it has turned left and charges at -6, the rush
		// speed mirrored.
		Frames(40);
		Assert.False(rush.m_moveActive);
		Frames(40);
		Assert.Equal(-1f, Face(enemy));
		Assert.True(rush.m_moveActive);
		Assert.Equal(-6f, enemy.GetComponent<Rigidbody2D>().velocity.x, 3);
	}

	[Fact]
	public void TurnedShooterFiresAtTheHeroBehindIt()
	{
		MagiEnemyShooter enemy = null;
		MagiWeapon gun = null;
		LevelRig.Build(() =>
		{
			// The wall at x 7..8 is ahead of the shooter, which starts at x 6 facing right, so the
			// hero is out of sight at first.
			LevelRig.Box("Wall", new Vector2(7.5f, 1.5f), new Vector2(1, 3));
			enemy = EnemyRig.Enemy<MagiEnemyShooter>("TypeC", new Vector2(6, 1.5f), false, 3);
			enemy.m_walk = EnemyRig.Walk(enemy, 1f, 1.5f);
			gun = EnemyRig.SightedGun(enemy, EnemyRig.Bullet("EnemyShot", true));
		});
		Frames(2);
		Assert.False(gun.targetInRange);
		// After turning left, the sighted gun finds the hero and its one shot travels left.
		Frames(60);
		Assert.Equal(-1f, Face(enemy));
		Assert.True(gun.targetInRange);
		Frames(10);
		MagiBullet shot = Assert.Single(EnemyRig.Live());
		Assert.True(shot.GetComponent<Rigidbody2D>().velocity.x < 0);
	}

	[Fact]
	public void KillNotifies()
	{
		// Needs one kill. It is added directly to Observer's private watcher list at the
		// ennemyKill index.
		var watcher = new Achievement_Destroy_Enemies("KILL", 1);
		Observer.single.Get<List<List<Achievement>>>("watchers")[(int)Observer.AchievementTrigger.ennemyKill].Add(watcher);
		MagiEnemy enemy = null;
		LoadScene("lvl", () =>
		{
			LevelRig.Box("Ground", new Vector2(0, 0), new Vector2(10, 1));
			enemy = EnemyRig.Enemy<MagiEnemy>("TypeA", new Vector2(0, 1));
			enemy.LifePoints = 2;
			var fx = Host.NewPrefab("DeathFx");
			fx.AddComponent<AudioSource>();
			enemy.FxEnemyDeath = fx;
			enemy.audioDeath = Placeholders.Clip("death");
		});
		Frames(1);
		// The first point of 2 only knocks back; the second kills.
		enemy.Damage(1, false);
		Assert.False(watcher.isComplet);
		Assert.True(enemy.isInKnockBack);
		Assert.True(enemy.gameObject.activeSelf);
		enemy.Damage(1, false);
		Assert.True(watcher.isComplet);
		Assert.False(enemy.gameObject.activeSelf);
		// The death effect is copied into the scene with its sound playing, and is gone 110 frames
		// later.
		GameObject fxCopy = GameObject.Find("DeathFx(Clone)");
		Assert.NotNull(fxCopy);
		Assert.True(fxCopy.GetComponent<AudioSource>().isPlaying);
		Frames(110);
		Assert.Null(GameObject.Find("DeathFx(Clone)"));
	}
}
