// The level scene "W01_Level01": two boards, the hero, a cube, an enemy, the level's end and the HUD.
//
// Screen points (pixels, 1920x1080, origin bottom left) for the start program's input:
//   power bar: eraser 410 90, Dash 530 90, Jet 650 90 (board 1 offers Dash and Jet, Dash selected at first;
//     board 2 offers Dash only, at 530 90)
//   paint point: 937 456, in front of the step of board 1 (world 18.5, 3.2), valid while the camera sits at
//     board 1's paint view (at once when the level loads; after a retry it glides back for about 2 s)
//   Play button 1780 90 (puzzle mode; or the "Play" input, Tab); Restart button 1780 90 (action mode),
//     its dialog: Yes 860 540, No 1060 540
// Action mode: hold RightArrow to run; Space (Jump) uses the power of the zone the hero is in. At the step
// of board 1 (x 20, 4 high), inside the Jet zone, Space makes him run up the wall; the board end on the step
// (x 38) switches to board 2 (puzzle mode again: Play), where he collects the cube (x 60) on his way to the
// level's end (x 88). The enemy walks on a ledge above that path.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class LevelScene
{
	public const string Name = "W01_Level01";

	public static readonly Vector2 EraserButton = new Vector2(410, 90);
	public static readonly Vector2 DashButton = new Vector2(530, 90);
	public static readonly Vector2 JetButton = new Vector2(650, 90);
	public static readonly Vector2 PlayButton = new Vector2(1780, 90);
	public static readonly Vector2 RestartButton = PlayButton;
	public static readonly Vector2 RestartYes = new Vector2(860, 540), RestartNo = new Vector2(1060, 540);
	public static readonly Vector2 PaintPoint = new Vector2(937, 456);

	static int Layer(string name) { return LayerMask.NameToLayer(name); }
	static int GroundLayer { get { return Layer("Ground"); } }

	/// <summary>Also stands for the second waypoint's level, so that the world map can be played on.</summary>
	public static void Register() { Host.RegisterScene(Name, Build); Host.RegisterScene(WorldMapScene.SecondLevel, Build); }

	/// <summary>
	/// Creation order is Awake order: the camera (MagiCamera makes itself the main camera on enable) and the
	/// HUD come first, because the first board activates as soon as the hero (or a board) wakes, and it puts
	/// the painter, which needs its power bar built, into paint mode with that camera.
	/// </summary>
	public static void Build()
	{
		MagiCamera camera = BuildCamera(new Vector3(19, 5, -20));
		BuildHud(PowerZonePrefabs());
		MagiHero hero = BuildHero(new Vector3(0, 3.25f, 0));
		camera.target = hero.transform;

		Ground("Ground01", new Vector2(5, -1), new Vector2(30, 2));
		Ground("Step", new Vector2(57.5f, 1), new Vector2(75, 6));
		Ground("Ledge", new Vector2(75, 12), new Vector2(10, 1));

		MagiEndLevel end = BuildEndLevel(new Vector3(88, 7, 0), new Vector2(2, 6));
		MagiBoard board2 = BuildBoard("Board02", new Vector3(70, 4, 0), new Vector3(70, 9, -10), new Vector3(50, 7.25f, 0), end.gameObject,
			new MagiAvailablePowerSetup { Dash = 1 }, false);
		MagiBoard board1 = BuildBoard("Board01", Vector3.zero, new Vector3(19, 5, -10), new Vector3(0, 3.25f, 0), null,
			new MagiAvailablePowerSetup { Dash = 1, Jet = 1 }, true);
		board1.exit = BuildBoardEnd(board1, board2, new Vector3(38, 7, 0), new Vector2(2, 6)).gameObject;

		BuildCube("Cube01", new Vector3(60, 6, 0));
		BuildEnemy(new Vector3(73, 13.3f, 0));
	}

	public static MagiCamera BuildCamera(Vector3 at)
	{
		var go = new GameObject("MainCamera") { tag = "MainCamera" };
		go.transform.position = at;
		go.AddComponent<Camera>();
		var cam = go.AddComponent<MagiCamera>();
		cam.damping = 0.5f;
		go.AddComponent<ShakeCam>();
		return cam;
	}

	public static GameObject Ground(string name, Vector2 center, Vector2 size)
	{
		var go = new GameObject(name) { tag = "ground", layer = GroundLayer };
		go.transform.position = center;
		go.AddComponent<BoxCollider2D>().size = size;
		return go;
	}

	static BoxCollider2D Box(GameObject go, Vector2 size, bool trigger, Vector2 offset = default(Vector2))
	{
		var box = go.AddComponent<BoxCollider2D>();
		box.size = size;
		box.offset = offset;
		box.isTrigger = trigger;
		return box;
	}

	static AudioClip[] Clips(string name, int count)
	{
		var clips = new AudioClip[count];
		for (int i = 0; i < count; i++) clips[i] = Placeholders.Clip(name + i, 0.4f);
		return clips;
	}

	/// <summary>
	/// The hero: pivot near the top of the body (the wall rays look at -3.01 and +0.905), feet 3.2 below it,
	/// the children MagiHero finds by name, and the power objects (weapons, barrier model in front, teleport
	/// handle and gate model, jet check line down in front of him).
	/// </summary>
	public static MagiHero BuildHero(Vector3 at)
	{
		var go = new GameObject("Hero") { tag = MagiUtils.TagHero, layer = Layer(MagiUtils.LayerPlayer) };
		go.transform.position = at;
		go.AddComponent<Rigidbody2D>().gravityScale = 3f;
		var foot = go.AddComponent<CapsuleCollider2D>();
		foot.offset = new Vector2(0, -1.15f);
		foot.size = new Vector2(1.4f, 4.1f);
		go.AddComponent<Animator>();
		var hero = go.AddComponent<MagiHero>();
		hero.audioPower2d = go.AddComponent<AudioSource>();
		hero.audioSourceMovment = go.AddComponent<AudioSource>();

		var hit = Wiring.Child(go.transform, "HeroHitBox", new Vector3(0, -1.15f));
		hit.layer = Layer(MagiUtils.LayerPlayerHit);
		Box(hit, new Vector2(1.2f, 3.8f), true);
		Wiring.Child(go.transform, "GroundCheck", new Vector3(0, -3.2f));
		Wiring.Child(go.transform, "CeilingCheck", new Vector3(0, 0.9f));
		var look = Wiring.Child(go.transform, "Hero");
		Wiring.Child(look.transform, "Hero_Body", new Vector3(0, -1.15f)).AddComponent<SpriteRenderer>().sprite = Placeholders.Sprite("Hero_Body");
		Wiring.Child(go.transform, "BarrierGroundCheckFrom", new Vector3(0, -3f));
		Wiring.Child(go.transform, "BarrierGroundCheckTo", new Vector3(0, -4f));
		var shadow = Wiring.Child(go.transform, "Shadow");
		shadow.AddComponent<MagiShadow>();
		Wiring.Child(shadow.transform, "ShadowSprite", new Vector3(0, -3.2f)).AddComponent<SpriteRenderer>().sprite = Placeholders.Sprite("Shadow");
		Wiring.Child(shadow.transform, "ShadowCheckStart", new Vector3(0, -3f));
		Wiring.Child(shadow.transform, "ShadowCheckEnd", new Vector3(0, -8f));

		hero.JetCheckSart = Wiring.Child(go.transform, "JetCheckStart", new Vector3(1.5f, 2f));
		hero.JetCheckEnd = Wiring.Child(go.transform, "JetCheckEnd", new Vector3(1.5f, -4f));
		hero.Weapon = Weapon(go, "Weapon", false);
		hero.GrenadeWeapon = Weapon(go, "GrenadeWeapon", true);
		hero.BareerModel = BarrierModel(go.transform, hero.distanceDetection);
		var handle = Wiring.Child(go.transform, "TeleportHandle");
		handle.AddComponent<CircleCollider2D>().isTrigger = true;
		handle.AddComponent<MagiTeleportOutputTester>();
		handle.SetActive(false);
		hero.TeleportHandle = handle;
		hero.TeleportGateModel = Host.NewPrefab("TeleportGate");
		hero.TeleportGateModel.AddComponent<CircleCollider2D>().isTrigger = true;
		hero.TeleportGateModel.AddComponent<MagiTeleportGate>();
		hero.TeleportGateModel.SetActive(false);
		hero.FxCharacterDead = Wiring.Child(go.transform, "FxCharacterDead");
		hero.FxCharacterDead.SetActive(false);

		hero.IsInvincible = false;
		hero.Set("m_MaxSpeed", 8f).Set("m_AirControl", true).Set("m_WhatIsGround", (LayerMask)(1 << GroundLayer))
			.Set("m_DashForce", 25f).Set("m_DashDuration", 0.4f).Set("m_JetForce", 12f).Set("m_JetDuration", 0.6f);
		hero.shakeCameraParamDash = 1;
		hero.shakeCameraParamBareer = 2;
		hero.shakeCameraParamTeleport = 1;
		hero.audioDash = Placeholders.Clip("Dash");
		hero.audioWallrun = Placeholders.Clip("Wallrun");
		hero.audioTeleportIn_Out = Placeholders.Clip("Teleport");
		hero.audioInstantStopActivation = Placeholders.Clip("InstantStopOn");
		hero.audioInstantStopDesactivation = Placeholders.Clip("InstantStopOff");
		hero.audioDematActivation = Placeholders.Clip("DematOn");
		hero.audioDematDesactivation = Placeholders.Clip("DematOff");
		hero.audioHeavy = Placeholders.Clip("Heavy");
		hero.audioDeath = Placeholders.Clip("Death");
		// One walk and one landing clip per world music number (MagiWaypointScript.m_MusicNumber).
		hero.audioWalks = Clips("Walk", 4);
		hero.audioLands = Clips("Land", 4);
		return hero;
	}

	static GameObject Weapon(GameObject hero, string name, bool grenade)
	{
		var go = Wiring.Child(hero.transform, name, new Vector3(1.5f, -1f));
		go.AddComponent<SpriteRenderer>();
		var weapon = go.AddComponent<MagiWeapon>();
		weapon.Firerer = hero;
		weapon.BulletCooldown = 0.5f;
		weapon.BulletSpread = 0f;
		weapon.BulletSpeed = grenade ? 600f : 1000f;

		GameObject bullet = Host.NewPrefab(grenade ? "HeroGrenade" : "HeroBullet");
		bullet.AddComponent<Rigidbody2D>().gravityScale = grenade ? 1f : 0f;
		var shape = bullet.AddComponent<CircleCollider2D>();
		shape.isTrigger = true;
		shape.radius = 0.3f;
		bullet.AddComponent<AudioSource>();
		var b = bullet.AddComponent<MagiBullet>();
		b.MaxLifeTime = 2f;
		b.audioThrow = Placeholders.Clip("Throw");
		if (grenade) bullet.tag = MagiUtils.TagGrenadeBullet;
		weapon.BulletModel = bullet;
		return go;
	}

	/// <summary>
	/// The model the Bareer power copies: a child of the hero at the detection distance ahead, its pivot at
	/// its foot (the copy is put on the ground point found there).
	/// </summary>
	static GameObject BarrierModel(Transform hero, float ahead)
	{
		var go = Wiring.Child(hero, "BareerModel", new Vector3(ahead, -3.2f));
		go.tag = MagiUtils.TagBarrier;
		go.layer = GroundLayer;
		go.AddComponent<Rigidbody2D>().isKinematic = true;
		Box(go, new Vector2(1f, 4f), false, new Vector2(0, 2f));
		var barrier = go.AddComponent<MagiBareer>();
		barrier.LifePoints = 3f;
		barrier.Length = 4f;
		barrier.StateSprites = new SpriteRenderer[0];
		barrier.audioHit = Placeholders.Clip("BarrierHit");
		// Kill activates it and enables its scripts: this one plays the break sound.
		var sound = Wiring.Child(go.transform, "Sound_Destroy");
		sound.SetActive(false);
		sound.AddComponent<DradaRix.OnEnableAudioEffects>().clips = new[] { Placeholders.Clip("BarrierDestroy") };
		return go;
	}

	/// <summary>A board: its paint camera (moved back by the board until spawn and exit fit), spawn point and power budget.</summary>
	public static MagiBoard BuildBoard(string name, Vector3 at, Vector3 paintCameraAt, Vector3 spawnAt, GameObject exit,
		MagiAvailablePowerSetup powers, bool isDefault)
	{
		var go = new GameObject(name);
		go.transform.position = at;
		var board = go.AddComponent<MagiBoard>();
		var cam = Wiring.Child(go.transform, "PaintCamera").AddComponent<Camera>();
		cam.transform.position = paintCameraAt;
		cam.enabled = false;
		var spawn = Wiring.Child(go.transform, "HeroSpawn").AddComponent<MagiHeroSpawn>();
		spawn.transform.position = spawnAt;
		board.PaintCamera = cam;
		board.SpawnPoint = spawn;
		board.exit = exit;
		board.Powers = powers;
		board.DefaultBoard = isDefault;
		board.Clues = new GameObject[0];
		return board;
	}

	/// <summary>The trigger at the end of <paramref name="board"/> (it must be its child) that activates <paramref name="next"/>.</summary>
	public static MagiBoardEnd BuildBoardEnd(MagiBoard board, MagiBoard next, Vector3 at, Vector2 size)
	{
		var go = Wiring.Child(board.transform, "BoardEnd");
		go.transform.position = at;
		Box(go, size, true);
		go.AddComponent<AudioSource>().clip = Placeholders.Clip("BoardEnd");
		var end = go.AddComponent<MagiBoardEnd>();
		end.NextBoard = next;
		return end;
	}

	public static MagiEndLevel BuildEndLevel(Vector3 at, Vector2 size)
	{
		var go = new GameObject("EndLevel");
		go.transform.position = at;
		Box(go, size, true);
		var end = go.AddComponent<MagiEndLevel>();
		end.m_Transition = TransitionCamera.ETransition.dead;
		return end;
	}

	/// <summary>A memory cube, floating at body height (collected when the hero's body touches it).</summary>
	public static MagiCollectibles BuildCube(string name, Vector3 at)
	{
		var go = new GameObject(name);
		go.transform.position = at;
		Box(go, Vector2.one, false);
		go.AddComponent<SpriteRenderer>().sprite = Placeholders.Sprite("Cube");
		var cube = go.AddComponent<MagiCollectibles>();
		cube.m_Type = MagiCollectibles.MagiCollectiblesType.Cube;
		cube.m_CubeExplosion = Host.NewPrefab("CubeExplosion");
		return cube;
	}

	/// <summary>A walker ("TypeA") with its wall and cliff probes ahead and a damage zone on its body.</summary>
	public static MagiEnemy BuildEnemy(Vector3 at)
	{
		var go = new GameObject(MagiDbConstant.enm_prefix + "TypeA") { tag = MagiUtils.TagEnemy, layer = Layer(MagiUtils.LayerEnemies) };
		go.transform.position = at;
		go.AddComponent<Rigidbody2D>().gravityScale = 3f;
		Box(go, new Vector2(1.5f, 1.5f), false);
		var source = go.AddComponent<AudioSource>();
		go.AddComponent<Animator>();
		var enemy = go.AddComponent<MagiEnemy>();
		enemy.audioSource = source;
		enemy.audioHit = Placeholders.Clip("EnemyHit");
		enemy.audioDeath = Placeholders.Clip("EnemyDeath");
		enemy.FxEnemyDeath = Host.NewPrefab("FxEnemyDeath");
		enemy.FxEnemyDeath.AddComponent<AudioSource>();
		var walk = go.AddComponent<MagiMoveWalk>();
		walk.m_speed = 2f;
		walk.audioSource = source;
		walk.audioWalk = Placeholders.Clip("EnemyWalk");
		walk.audioLand = Placeholders.Clip("EnemyLand");
		walk.m_wallCheckStart = Wiring.Child(go.transform, "WallCheckStart", new Vector3(0.8f, 0)).transform;
		walk.m_wallCheckEnd = Wiring.Child(go.transform, "WallCheckEnd", new Vector3(1.2f, 0)).transform;
		walk.m_cliffCheckStart = Wiring.Child(go.transform, "CliffCheckStart", new Vector3(0.9f, -0.5f)).transform;
		walk.m_cliffCheckEnd = Wiring.Child(go.transform, "CliffCheckEnd", new Vector3(0.9f, -1.5f)).transform;
		var damage = Wiring.Child(go.transform, "DamageZone");
		Box(damage, new Vector2(1.6f, 1.6f), true);
		damage.AddComponent<MagiDamageZone>().DamagesEnnemy = false;
		return enemy;
	}

	static readonly Color[] s_PowerColors =
	{
		Color.white, Color.white, new Color(1f, 0.5f, 0f), Color.red, Color.gray, Color.cyan,
		new Color(0.5f, 0.25f, 0f), Color.magenta, new Color(0f, 0f, 1f), new Color(0.5f, 1f, 0.5f), Color.black,
	};

	/// <summary>The painter's zone models, indexed by (int)MagiPower (None and the deprecated Jump have none).</summary>
	public static GameObject[] PowerZonePrefabs()
	{
		var models = new GameObject[Enum.GetValues(typeof(MagiPower)).Length];
		for (int i = 2; i < models.Length; i++)
		{
			GameObject model = Host.NewPrefab("Zone_" + (MagiPower)i);
			model.AddComponent<SpriteRenderer>().color = s_PowerColors[i];
			var zone = model.AddComponent<MagiPowerZone>();
			zone.Power = (MagiPower)i;
			zone.Radius = 1.5f;
			zone.fadeMin = 0.3f;
			models[i] = model;
		}
		return models;
	}

	static RectTransform Ui(Transform parent, string name, Vector2 at, Vector2 size)
	{
		var go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.position = at;
		var rt = (RectTransform)go.transform;
		rt.sizeDelta = size;
		return rt;
	}

	static T Button<T>(Transform parent, string name, Vector2 at, Vector2 size, params UnityAction[] onClick) where T : Button
	{
		RectTransform rt = Ui(parent, name, at, size);
		rt.gameObject.AddComponent<Image>();
		var button = rt.gameObject.AddComponent<T>();
		foreach (UnityAction a in onClick) button.onClick.AddListener(a);
		return button;
	}

	/// <summary>The power bar's button model: an image, a ButtonRepeatable (UILayer_Game listens to its press) and the count.</summary>
	static GameObject PowerButtonPrefab()
	{
		GameObject prefab = Host.NewPrefab("PowerButton");
		prefab.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
		prefab.AddComponent<Image>();
		prefab.AddComponent<ButtonRepeatable>();
		Ui(prefab.transform, "Quantity", Vector2.zero, new Vector2(40, 40)).gameObject.AddComponent<Text>().raycastTarget = false;
		return prefab;
	}

	/// <summary>
	/// The HUD: MagiPainter2 (its zones go under its "Painted" child) with a canvas holding UILayer_Game, the
	/// power bar (eraser, the power buttons the painter adds, "RB"), Play, Restart, the restart dialog and the
	/// cube slots. A canvas child's world position is its place on the screen.
	/// </summary>
	public static MagiPainter2 BuildHud(GameObject[] zoneModels)
	{
		var go = new GameObject("HUD");
		go.AddComponent<AudioSource>();
		var painter = go.AddComponent<MagiPainter2>();
		Wiring.Child(go.transform, MagiPainter2.m_PaintedFolderName);
		painter.audioPower2d = go.GetComponent<AudioSource>();
		painter.audioGrab = Placeholders.Clip("Grab");
		painter.audioRelease = Placeholders.Clip("Release");
		painter.audioDelete = Placeholders.Clip("Delete");
		painter.WrongPlaceModel = Host.NewPrefab("WrongPlace");
		painter.WrongPlaceModel.AddComponent<SpriteRenderer>().color = Color.red;
		painter.FxGrab = Wiring.Child(go.transform, "FxGrab");
		painter.FxRelease = Wiring.Child(go.transform, "FxRelease");
		painter.m_PowerZoneModels = zoneModels;
		painter.prefabUiSpells = PowerButtonPrefab();
		painter.spells = new Sprite[zoneModels.Length];
		for (int i = 0; i < zoneModels.Length; i++) painter.spells[i] = Placeholders.Sprite("Spell_" + (MagiPower)i);
		painter.CollectibleSilouette = Placeholders.Sprite("CubeSilhouette");
		painter.CollectibleImage = Placeholders.Sprite("CubeImage");
		painter.BtnPaintActive = new GameObject[0];
		painter.BtnPaintNotActive = new GameObject[0];

		RectTransform canvas = Ui(go.transform, "Canvas", Vector2.zero, new Vector2(1920, 1080));
		canvas.gameObject.AddComponent<Canvas>();
		var layer = canvas.gameObject.AddComponent<UILayer_Game>();

		RectTransform bar = Ui(canvas, "PowerBar", new Vector2(960, 90), new Vector2(1200, 120));
		painter.PowerUIRoot = bar.gameObject.AddComponent<HorizontalLayoutGroup>();
		painter.PowerUIRoot.spacing = 20;
		var eraser = Button<ButtonRepeatable>(bar, "Eraser", EraserButton, new Vector2(100, 100), painter.OnEraser);
		painter.deleteSpellOutline = Ui(eraser.transform, "Outline", EraserButton, new Vector2(110, 110)).gameObject;
		painter.deleteSpellOutline.AddComponent<Image>().raycastTarget = false;
		Ui(bar, "RB", Vector2.zero, new Vector2(60, 100));

		painter.BtnPlay = Button<Button>(canvas, "Play", PlayButton, new Vector2(220, 120), painter.OnStartClick).gameObject;
		painter.BtnRestart = Button<Button>(canvas, "Restart", RestartButton, new Vector2(220, 120), painter.OnPressedRestart).gameObject;
		RectTransform collectibles = Ui(canvas, "Cubes", new Vector2(1700, 1000), new Vector2(300, 100));
		collectibles.gameObject.AddComponent<HorizontalLayoutGroup>();
		painter.collectibleRoot = collectibles.gameObject;
		RectTransform cursor = Ui(canvas, "Cursor", new Vector2(960, 540), new Vector2(40, 40));
		cursor.gameObject.AddComponent<Image>().raycastTarget = false;

		RectTransform dialog = Ui(canvas, "RestartDialog", new Vector2(960, 540), new Vector2(600, 300));
		dialog.gameObject.AddComponent<Image>();
		Button<Button>(dialog, "Yes", RestartYes, new Vector2(160, 80), painter.OnPressedRestartYes);
		Button<Button>(dialog, "No", RestartNo, new Vector2(160, 80), painter.OnPressedRestartNo);
		painter.m_RestartDialog = dialog.gameObject;

		layer.Set("cursor", cursor.gameObject).Set("touchInterface", new GameObject[0])
			.Set("offsetCurve", AnimationCurve.Linear(0, 0, 1, 1));
		return painter;
	}
}
