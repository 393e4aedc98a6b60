/*
 * Runs the player character: it moves the hero, triggers its powers and handles its death and
 * respawn. Each frame, Update reads the Jump button and the touch action together with the power
 * zone under the hero. It then starts, holds or ends the zone's power through UpdateHandlePowers
 * and drives the teleport aiming handle. FixedUpdate does the physics: ground test, dash and jet
 * velocities, walking through Move, wind, gravity scale and switching demat collisions, all driven
 * by the flags and counters that UpdateHandlePowers set. Init caches child objects and baselines
 * that Setup needs when it resets state for a new life. Damage, falling below the board limit or
 * Die start a coroutine that freezes the hero and reloads the level.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityStandardAssets.CrossPlatformInput;

#pragma warning disable
/// <summary>
/// Tracks one active hero through the static _instance field: Init, Link and OnEnable set it,
/// OnDisable clears it, and Single searches the scene only when it is empty or destroyed.
/// </summary>
public class MagiHero : MagiMono
{
    [Header("Life")]
    public float m_LifePoints = 1.0f;
    public bool m_EnableButtons = true;

    [Header("Debug")]
    public bool IsInvincible = true;

    [Header("Death")]
    public GameObject FxCharacterDead;
    /// <summary>
    /// Seconds ReloadLevelOnDeath waits with the death effect showing before reloading; a quick
    /// restart skips the wait.
    /// </summary>
    public float WaitingTimeBeforeReLoad = 1.0f;

    [Header("Movement")]

    [SerializeField]
    private float m_MaxSpeed = 10f;                    // The fastest the player can travel in the x axis.
    [SerializeField]
    [Range(0, 1)]
    private float m_CrouchSpeed = .36f;  // Amount of maxSpeed applied to crouching movement. 1 = 100%
    [SerializeField]
    private float m_JumpForce = 400f;                  // Amount of force added when the player jumps.
    [SerializeField]
    private bool m_AirControl = false;                 // Whether or not a player can steer while jumping;
    [SerializeField]
    private LayerMask m_WhatIsGround;                  // A mask determining what is ground to the character
    /// <summary>
    /// Radius passed to MagiPowerZone.GetPowerAt each frame to choose which power the action button
    /// triggers.
    /// </summary>
    public float PowerCheckRadius = 1f;
    /// <summary>
    /// Horizontal reach, in the facing direction, of the probes SpawnBarrier casts to place a new
    /// bareer.
    /// </summary>
    public float distanceDetection = 10.2f;

    [Header("Dash")]
    [SerializeField]
    private float m_DashForce = 400f;                  // Amount of force added when the player dashes.
    [SerializeField]
    private float m_DashDuration = .5f;

    [Header("Jet")]
    [SerializeField]
    private float m_JetForce = 400f;
    [SerializeField]
    private float m_JetDuration = .5f;

    /// <summary>
    /// Stopped in FixedUpdate when the hero is heavy or inputs are inactive, since neither touch
    /// nor keyboard movement applies then.
    /// </summary>
    public GameObject FxRun;

    public Texture GuiMoveLeftTexture;
    public Texture GuiMoveRightTexture;
    public Texture GuiActionTexture;

    [Header("//////////////////////////////////////////////")]
    [Header("Fire")]
    public GameObject Weapon;

    public GameObject GrenadeWeapon;
    public GameObject fxFire;

    [Header("Bareer")]
    public GameObject BareerModel;

    /// <summary>
    /// Shake parameter passed to ShakeCam.Shake each time CreateNewBareer spawns a bareer.
    /// </summary>
    public int shakeCameraParamBareer;

    public GameObject fxDash;
    public int shakeCameraParamDash;

    /// <summary>
    /// JetCheckSart and JetCheckEnd are the two ends of the linecast that must hit ground before
    /// the jet power starts.
    /// </summary>
    public GameObject JetCheckSart;
    public GameObject JetCheckEnd;
    public GameObject fxJetWall;

    [Header("Teleport")]
    public GameObject TeleportHandle;

    public GameObject TeleportGateModel;
    /// <summary>
    /// Starting angle of the teleport handle's orbit, in degrees. Worked example: -90 puts the
    /// handle straight above the hero at radius 8. With a speed of 90 it reaches angle 0 after one
    /// second, which puts it 8 units in front of the hero. For a hero facing left, the sign flip
    /// and the extra 180 mirror the same sweep.
    /// </summary>
    public float angleStart = -90.0f;
    public float TeleportRotationSpeed = 90.0f;
    public float TeleportRotationRadius = 8.0f;
    public GameObject FxTeleportOut;
    public int shakeCameraParamTeleport;

    [Header("InstantStop")]
    public GameObject FxInstantStop;

    /// <summary>
    /// When true, velocity is zeroed again as instant stop ends, on either the press path or the
    /// release path.
    /// </summary>
    public bool m_InstantStopSpeedReset;
    /// <summary>
    /// Layer used while the hero is hidden by demat or death; -1 makes Init use the object's own
    /// starting layer.
    /// </summary>
    public int layerDemat = -1;

    [Header("Demat")]
    public GameObject FxDematLoop;

    public GameObject FxDematStart;
    public GameObject FxDematStop;

    /// <summary>
    /// Layer from Init that Update puts back whenever the hero is visible again.
    /// </summary>
    private int startedLayer;

    [Header("Heavy")]
    public float m_HeavyGravityScale = 3.0f;

    public GameObject FxHeavyLoop;
    /// <summary>
    /// Stays -1 until Init copies the rigid body's gravity scale; FixedUpdate and Setup use it as
    /// the base value.
    /// </summary>
    private float m_InitGravityScale = -1.0f;

    [Header("Sound")]

    public AudioSource audioPower2d;

    public AudioClip audioDash;
    public AudioClip audioWallrun;

    public AudioClip audioTeleportIn_Out;

    public AudioClip audioInstantStopActivation;
    public AudioClip audioInstantStopDesactivation;

    public AudioClip audioDematActivation;
    public AudioClip audioDematDesactivation;

    public AudioClip audioHeavy;
    [Space]
    public AudioClip audioDeath;

    [Header("Sound Walk")]
    public AudioSource audioSourceMovment;
    private AudioClip audioWalk;
    private AudioClip audioLand;
    /// <summary>
    /// audioWalks and audioLands are indexed by the world map waypoint's music number in Init, so
    /// each must have an entry at that index, or at index 0 when there is no world map.
    /// </summary>
    public AudioClip[] audioWalks;
    public AudioClip[] audioLands;


    [NonSerialized]
    public GameObject m_HitBox = null;

    [NonSerialized]
    private GameObject m_HeroRoot = null;

    [NonSerialized]
    public SpriteRenderer m_BodySprite = null;

    private Color m_BodySpriteColor;

    [NonSerialized]
    public Rigidbody2D m_RigidBody = null;

    private MagiBareer m_BareerModelCpnt;

    private Rigidbody2D m_BareerModelBody;
    /// <summary>
    /// A value above zero means a dash is running; FixedUpdate counts it down by the fixed time
    /// step.
    /// </summary>
    private float m_DashDurationLeft = 0;


    private bool m_FacingRight = true;              // For determining which way the player is currently facing.

    private bool activeInputs = true;
    /// <summary>
    /// Besides its name, this value moves the ground test capsule down and shortens the first
    /// bareer probe by the same amount.
    /// </summary>
    private const float k_GroundedRadius = .2f; // Radius of the overlap circle to determine if grounded
    private bool m_Grounded;            // Whether or not the player is grounded.
    private Transform m_GroundCheck;    // A position marking where to check if the player is grounded.
    private const float k_CeilingRadius = .01f; // Radius of the overlap circle to determine if the player can stand up
    private Animator m_Anim;            // Reference to the player's animator component.
    /// <summary>
    /// m_CurDemat and m_PrevDemat are compared in FixedUpdate, so demat start and stop effects and
    /// the collision switch run once per change.
    /// </summary>
    private bool m_CurDemat = false;
    private bool m_PrevDemat = false;
    private bool m_CurHeavy = false;
    private bool m_CurInstantStop;
    private bool m_wallGrounded;
    private Transform m_CeilingCheck;   // A position marking where to check for ceilings

    /// <summary>
    /// Set by ApplyWind and cleared by the next FixedUpdate, so wind must be applied again before
    /// every physics step to keep acting.
    /// </summary>
    private Vector2 m_CurWindForce;
    private Vector2 m_ApplyWindVelocity;

    // Hud/touchscreen inputs
    private float m_HudMove = 0.0f;

    /// <summary>
    /// One-shot touch press flag: UpdateHandlePowers consumes it as a button-down and clears it.
    /// </summary>
    private bool m_HudAction = false;


    /// <summary>
    /// Velocity saved by Pause while the body is frozen and restored by UnPause.
    /// </summary>
    private Vector3 velocityTemp = Vector3.zero;

    private Vector3 nm = Vector3.zero;

    /// <summary>
    /// Jet counterpart of m_DashDurationLeft; above zero means the hero is being pushed up.
    /// </summary>
    private float m_JetDurationLeft;
    private MagiPower m_CurPowerAtPosition = MagiPower.None;
    private float m_CurLifePoints;
    /// <summary>
    /// The states handled here are None, SetupTeleport (aiming), InstantStop (frozen) and Dead;
    /// Update skips powers and FixedUpdate skips physics depending on them.
    /// </summary>
    private MagiHeroState m_PowerState = MagiHeroState.None;
    /// <summary>
    /// Current orbit angle of the teleport handle, in degrees, advanced each frame while aiming.
    /// </summary>
    private float m_TeleportCurrentAngle;
    /// <summary>
    /// Set from outside through SetCurrentOverlappedTeleportGate; while it is not null, a press
    /// teleports to its output gate before any zone power is checked.
    /// </summary>
    private MagiTeleportGate m_CurrentOverlappedTeleportGate;
    private Transform m_BarrierGroundCheckFrom;
    private Transform m_BarrierGroundCheckTo;

    [NonSerialized]
    public CapsuleCollider2D m_FootCollider;

    /// <summary>
    /// Held state of the touch action. After the one-shot press it keeps buttonPressed true, and
    /// clearing it yields a single release.
    /// </summary>
    private bool pressedTouch;

    private static MagiHero _instance = null;

    /// <summary>
    /// Returns the cached hero, falling back to FindObjectOfType when the cache is null or refers
    /// to a destroyed object; the result is null when no hero exists.
    /// </summary>
    public static MagiHero Single
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType<MagiHero>();
            }
            return _instance;
        }
    }

    private MagiShadow m_Shadow;
    public MagiTeleportGate CurrentOverlappedTeleportGate { get { return m_CurrentOverlappedTeleportGate; } }
    public MagiPower CurrentPowerAtPosition { get { return m_CurPowerAtPosition; } }
    public bool CurrentDemat { get { return m_CurDemat; } }
    public bool CurrentHeavy { get { return m_CurHeavy; } }
    public bool CurrentStop { get { return m_CurInstantStop; } }

    public bool FacingRight { get { return m_FacingRight; } }

    /// <summary>
    /// The getter also returns false while MagiPainter2 painting is active, so setting true does
    /// not enable inputs during painting.
    /// </summary>
    public bool InputsActive
    {
        get
        {
            if (MagiPainter2.Single) return !MagiPainter2.Single.IsPaintActive && activeInputs;
            return activeInputs;
        }
        set
        {
            activeInputs = value;
        }
    }

    /// <summary>
    /// Clears the saved pause velocity, then resets the hero for a new life through Setup.
    /// </summary>
    protected override void Reset()
    {
        velocityTemp = Vector3.zero;

        Setup();
    }

    /// <summary>
    /// Puts the hero back into its spawn state. It reads m_RigidBody, m_InitGravityScale and
    /// childSaveEnableStatut, which only Init fills.
    /// </summary>
    protected override void Setup()
    {
        base.Setup();

        dying = false;

        m_HudMove = 0.0f;
        m_HudAction = false;
        pressedTouch = false;
        m_JetDurationLeft = 0.0f;
        m_CurPowerAtPosition = MagiPower.None;
        m_PowerState = MagiHeroState.None;
        m_CurLifePoints = m_LifePoints;
        m_DashDurationLeft = 0.0f;
        m_FacingRight = true;
        m_CurDemat = false;
        m_PrevDemat = false;
        // Demat may have been on at death, and FixedUpdate switches this collision back only on a
        // change, so it is restored here explicitly.
        Physics2D.IgnoreLayerCollision(MagiUtils.GetPlayerLayer(), MagiUtils.GetDematLayer(), false);
        m_CurHeavy = false;
        m_CurInstantStop = false;
        m_wallGrounded = false;
        // Undoes the kinematic freeze left by instant stop, teleport aiming or the death
        // coroutine.
        m_RigidBody.isKinematic = false;
        m_RigidBody.velocity = Vector2.zero;
        m_RigidBody.gravityScale = m_InitGravityScale;
        transform.eulerAngles = Vector3.zero;
        // ReloadLevelOnDeath disabled these colliders; a new life needs them back.
        Collider2D[] cols = GetComponents<Collider2D>();
        foreach (Collider2D col in cols)
        {
            col.enabled = true;
        }

        // Death hid every child except the death effect; this restores the active states saved in
        // Init, by index, so the child count must match what it was at Init.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(childSaveEnableStatut[i]);
        }

        if (MagiBoard.GetCurrent() != null)
        {
            transform.position = MagiBoard.GetCurrent().SpawnPoint.transform.position;
        }

        // Removes the bareers and teleport gates spawned during the previous life.
        MagiBareer.KillThemAll();

        MagiTeleportGate.KillThemAll();
    }


    /// <summary>
    /// Caches components and baselines from the hero's children. A second hero destroys itself here
    /// so that only one stays registered.
    /// </summary>
    protected override void Init()
    {
        base.Init();

        if (_instance != this && _instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;

        if (layerDemat == -1)
        {
            layerDemat = gameObject.layer;
        }
        startedLayer = gameObject.layer;

        // The HeroHitBox child is required, since reading gameObject from a null Find result
        // throws; the other Finds may come back null.
        m_HitBox = transform.Find("HeroHitBox").gameObject;
        m_GroundCheck = transform.Find("GroundCheck");
        m_CeilingCheck = transform.Find("CeilingCheck");
        m_Anim = GetComponent<Animator>();

        Transform tmpHero = transform.Find("Hero");
        if (tmpHero != null)
        {
            m_HeroRoot = tmpHero.gameObject; ;
            Transform tmpBodySprite = tmpHero.Find("Hero_Body");
            if (tmpBodySprite != null)
            {
                m_BodySprite = tmpBodySprite.GetComponent<SpriteRenderer>();
                if (m_BodySprite != null)
                {
                    m_BodySpriteColor = m_BodySprite.color;
                }
            }
        }

        m_RigidBody = GetComponent<Rigidbody2D>();
        if (m_RigidBody != null)
        {
            // The designer's gravity scale becomes the base that heavy multiplies and Setup
            // restores.
            m_InitGravityScale = m_RigidBody.gravityScale;
        }

        if (BareerModel != null)
        {
            m_BareerModelCpnt = BareerModel.GetComponent<MagiBareer>();
            m_BareerModelBody = BareerModel.GetComponent<Rigidbody2D>();
            // The model stays inactive as a template; CreateNewBareer clones it and activates each
            // clone.
            BareerModel.SetActive(false);
        }

        m_BarrierGroundCheckFrom = transform.Find("BarrierGroundCheckFrom");
        m_BarrierGroundCheckTo = transform.Find("BarrierGroundCheckTo");

        Transform shadow = transform.Find("Shadow");
        if (shadow != null)
        {
            m_Shadow = shadow.GetComponent<MagiShadow>();
        }
        m_FootCollider = GetComponent<CapsuleCollider2D>();

        if (m_FootCollider)
        {
            // The ground detector is 0.1 narrower than the foot collider, e.g. a width of 1.0
            // gives 0.9, with the same height.
            floorDetectorSize = new Vector2((m_FootCollider.bounds.size.x - 0.1f), (m_FootCollider.bounds.size.y));
        }

        // Vertical distance from the pivot to the foot collider centre, e.g. pivot y 2 and centre
        // y -1 give 3; SpawnBarrier uses it to probe at foot level.
        characterHeight = Mathf.Abs(transform.position.y - m_FootCollider.bounds.center.y);

        // Snapshot of which children start active, restored by Setup after death hides them.
        childSaveEnableStatut = new bool[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            childSaveEnableStatut[i] = transform.GetChild(i).gameObject.activeSelf;
        }

        /* Sound */
        int musicNumber = 0;
        // The music number of the current world map waypoint picks the walk and landing clips;
        // without a world map, index 0 is used.
        if (MagiWorldMapCharacter.single != null)
        {
            musicNumber = MagiWorldMapCharacter.single.GetCurrentWaypoint().m_MusicNumber;
        }
        audioWalk = audioWalks[musicNumber];
        audioLand = audioLands[musicNumber];
    }

    /// <summary>
    /// Freezes the hero by turning inputs off, making the body kinematic and saving, then zeroing,
    /// its velocity.
    /// </summary>
    protected override void Pause()
    {
        InputsActive = false;
        m_RigidBody.isKinematic = true;
        velocityTemp = m_RigidBody.velocity;
        m_RigidBody.velocity = Vector3.zero;
    }

    /// <summary>
    /// Re-enables inputs and physics and restores the velocity saved by Pause.
    /// </summary>
    protected override void UnPause()
    {
        InputsActive = true;
        m_RigidBody.isKinematic = false;
        m_RigidBody.velocity = velocityTemp;
    }

    private void Update()
    {
        if (m_PowerState != MagiHeroState.Dead)
        {
            UpdateHandlePowers();
        }

        // While aiming a teleport, rotates the handle around the hero at TeleportRotationRadius;
        // see angleStart for a worked sweep.
        if (m_PowerState == MagiHeroState.SetupTeleport)
        {
            m_TeleportCurrentAngle += Time.deltaTime * TeleportRotationSpeed;
            Quaternion localRotation = Quaternion.AngleAxis(m_TeleportCurrentAngle * (m_FacingRight ? 1.0f : -1.0f) + (m_FacingRight ? 0 : 180), Vector3.back);
            TeleportHandle.transform.rotation = localRotation;
            TeleportHandle.transform.position = transform.position + localRotation * new Vector3(TeleportRotationRadius, 0.0f, 0.0f);
        }

        if (Input.GetKeyDown(KeyCode.F12))
        {
            MagiUtils.TakeScreenshot();
        }

        // The hero is hidden while dematerialized or at zero life; hiding moves it to layerDemat
        // and hides the body root and the shadow.
        bool visibility = !m_CurDemat && m_CurLifePoints > 0;

        if (!visibility)
        {
            gameObject.layer = layerDemat;
        }
        else
        {
            gameObject.layer = startedLayer;
        }

        if (m_HeroRoot != null)
        {
            m_HeroRoot.SetActive(visibility);
        }

        if (m_Shadow != null)
        {
            m_Shadow.SetAlphaMultiplier(visibility ? 1.0f : 0.0f);
        }
    }

    public bool Dying { get { return dying; } }

    /// <summary>
    /// Death sequence. It disables all colliders, makes the body kinematic and sets the Dead state;
    /// that stops Update from handling powers and makes FixedUpdate return early. A normal death
    /// then shows only the death effect, plays the death sound and waits; a quick one fires the
    /// camera's quick transition instead. Both end by reloading the current level through a dead
    /// transition.
    /// </summary>
    IEnumerator ReloadLevelOnDeath(bool quick)
    {
        Collider2D[] characterColliders = this.GetComponents<Collider2D>();
        foreach (Collider2D c in characterColliders)
        {
            c.enabled = false;
        }
        if (m_RigidBody != null)
        {
            m_RigidBody.isKinematic = true;
        }
        // The Dead state is set before the first yield, so it is already in place when
        // StartCoroutine returns in Die; this keeps LateUpdate from calling Die again.
        m_PowerState = MagiHeroState.Dead;
        if (MagiBoard.GetCurrent() == null)
        {
            Debug.Log("No current MagiBoard on death");
        }
        m_RigidBody.velocity = Vector2.zero;
        if (!quick)
        {
            // Every child except the death effect is hidden; Setup restores them from
            // childSaveEnableStatut.
            foreach (Transform child in gameObject.transform)
            {
                if (child != FxCharacterDead.transform)
                {
                    child.gameObject.SetActive(false);
                }
            }
            FxCharacterDead.SetActive(true);

            SoundPowerActivation(audioDeath, false);



            yield return new WaitForSeconds(WaitingTimeBeforeReLoad);
        }
        else if (TransitionCamera.instance != null)
            TransitionCamera.instance.animator.SetTrigger("quick");

        MagiManageLevels.Single.Transition_Callback(MagiManageLevels.Single.ReloadCurrentLevel, TransitionCamera.ETransition.dead);
    }

    /// <summary>
    /// Reloads the current level through MagiManageLevels, or reloads the active scene by build
    /// index when no level manager exists.
    /// </summary>
    private void LaunchNextLevel()
    {
        if (MagiManageLevels.Single != null)
        {
            MagiManageLevels.Single.ReloadCurrentLevel();
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }
    }

    /// <summary>
    /// Clones two gates from the model and links each to the other as its output, so entering
    /// either one sends the hero to the other.
    /// </summary>
    private void CreateTeleportTunnel(Vector3 from, Vector3 to)
    {
        GameObject tunnelOrigin = Instantiate(TeleportGateModel) as GameObject;
        MagiTeleportGate tunnelGateOrigin = tunnelOrigin.GetComponent<MagiTeleportGate>();

        GameObject tunnelOutput = Instantiate(TeleportGateModel) as GameObject;
        MagiTeleportGate tunnelGateOutput = tunnelOutput.GetComponent<MagiTeleportGate>();

        tunnelOrigin.transform.position = from;
        tunnelGateOrigin.SetOutputGate(tunnelGateOutput);

        tunnelOutput.transform.position = to;
        tunnelGateOutput.SetOutputGate(tunnelGateOrigin);

        tunnelOrigin.SetActive(true);
        tunnelOutput.SetActive(true);
    }

    /// <summary>
    /// Checks invincibility first, then demat, and only then subtracts. Worked example: life 1 and
    /// damage 0.4 leave 0.6; a second hit of 0.6 leaves 0 and calls Die(false).
    /// </summary>
    public void InflicDamage(float damage)
    {
        if (IsInvincible)
        {
            Debug.LogFormat(this, "Invincible hero is avoiding {0} damage.", damage);
        }
        else
        {
            if (m_CurDemat)
            {
                Debug.LogFormat(this, "Dematerialized hero is avoiding {0} damage.", damage);
            }
            else
            {
                m_CurLifePoints -= damage;
                Debug.Log(string.Format("Hero is taking {0} damage. {1} HP left.", damage, m_CurLifePoints));
                if (m_CurLifePoints <= 0.0f)
                {
                    Die(false);
                }
            }
        }
    }

    /// <summary>
    /// dying is set by Die, cleared by Setup and exposed through Dying.
    /// </summary>
    bool dying = false;
    /// <summary>
    /// True from a touch press until the touch is released, so UpdateHandlePowers can turn the
    /// one-shot touch flag into held and release states.
    /// </summary>
    bool activated = false;
    /// <summary>
    /// Closes the teleport-aiming or instant-stop animation, zeroes life and stores the camera
    /// position as the respawn point. A normal death also notifies the player-death achievement.
    /// The coroutine then does the freeze and reload.
    /// </summary>
    public void Die(bool quickRestart)
    {
        dying = true;

        if (m_PowerState == MagiHeroState.SetupTeleport && m_Anim)
        {
            m_Anim.SetTrigger("instantStopTriggerEnd");
        }
        if (m_PowerState == MagiHeroState.InstantStop && m_Anim)
        {
            m_Anim.SetTrigger("instantStopTriggerEnd");
            SoundPowerActivation(audioInstantStopDesactivation, false);
        }
        m_CurLifePoints = 0.0f;
        MagiBoard.SetCurrentAsRespawn(MagiManageCamera.Single.GetMainCamera().transform.position);
        if (!quickRestart)
        {
            Observer.Notify(Observer.AchievementTrigger.PlayerDeath, null);
        }
        StartCoroutine(ReloadLevelOnDeath(quickRestart));
    }

    private bool[] childSaveEnableStatut;
    Vector2 floorDetectorSize;
    float _retryTimer;
    float characterHeight;

    /// <summary>
    /// Merges the Jump button and the touch action into down, held and up signals. Held powers
    /// (demat, heavy, instant stop) are on only while held inside their zone. A press-down
    /// dispatches on the overlapped gate first, then on the zone under the hero.
    /// </summary>
    private void UpdateHandlePowers()
    {
        MagiPower currentPowerZone = MagiPowerZone.GetPowerAt(transform.position, PowerCheckRadius);
        m_CurPowerAtPosition = currentPowerZone;
        bool buttonPressedDown = false;
        bool buttonPressed = false;
        bool buttonPressedUp = false;
        if (InputsActive)
        {
            buttonPressed = CrossPlatformInputManager.GetButton("Jump");
            buttonPressedDown = CrossPlatformInputManager.GetButtonDown("Jump");

            buttonPressedUp = CrossPlatformInputManager.GetButtonUp("Jump");

            // Touch trace: UseAction(true) gives one frame with only button-down set. Later frames
            // count as held while pressedTouch stays true. After UseAction(false), the next frame
            // gives a single button-up and clears activated.
            if (m_HudAction)
            {
                m_HudAction = false;
                buttonPressedDown = true;
                activated = true;
            }
            else
            {
                if (activated)
                {
                    if (pressedTouch)
                    {
                        buttonPressed = true;
                    }
                    else
                    {
                        activated = false;
                        buttonPressedUp = true;
                    }

                }
            }
        }

        // Leaving the matching zone ends demat, heavy and the instant-stop flag even when the
        // button is still held.
        m_CurDemat = buttonPressed && currentPowerZone == MagiPower.Demat;
        bool oldHeavy = m_CurHeavy;
        m_CurHeavy = buttonPressed && currentPowerZone == MagiPower.Heavy;
        m_CurInstantStop = buttonPressed && currentPowerZone == MagiPower.InstantStop;
        // Heavy animation triggers fire only when heavy changes, not on every frame it is held.
        if (m_CurHeavy != oldHeavy)
        {
            if (m_CurHeavy)
            {
                m_Anim.SetTrigger("HeavyTriggerBegin");
            }
            else
            {
                m_Anim.SetTrigger("HeavyTriggerEnd");
            }
        }

        // Aiming is cancelled only when the hero is outside every power zone; in other zones the
        // handle keeps turning until a press.
        if (!buttonPressedDown && currentPowerZone == MagiPower.None && m_PowerState == MagiHeroState.SetupTeleport)
        {
            m_PowerState = MagiHeroState.None;
            m_Anim.SetTrigger("instantStopTriggerEnd");
            m_RigidBody.isKinematic = false;
            TeleportHandle.SetActive(false);
        }
        else
        if (buttonPressedDown)
        {
            // A gate takes priority over any zone: a press moves the hero straight to the gate's
            // paired output gate.
            if (m_CurrentOverlappedTeleportGate != null)
            {
                Vector3 target = m_CurrentOverlappedTeleportGate.OutputGate.transform.position;
                transform.position = target;
                SoundPowerActivation(audioTeleportIn_Out, false);
                ShakeCam.Shake(shakeCameraParamTeleport, transform.position);
                MagiFx.PlayFxGroup(FxTeleportOut);
            }
            else if (currentPowerZone == MagiPower.Dash && m_PowerState == MagiHeroState.None)
            {
                // A dash cannot start while a dash or jet is still running.
                if (m_DashDurationLeft <= 0.0f && m_JetDurationLeft <= 0.0f)
                {
                    m_DashDurationLeft = m_DashDuration;
                    m_Anim.SetTrigger("DashTrigger");
                    SoundPowerActivation(audioDash, false);
                    ShakeCam.Shake(shakeCameraParamDash, transform.position);
                    MagiFx.PlayFxGroup(fxDash);

                }
            }
            else if (currentPowerZone == MagiPower.Jet && m_PowerState == MagiHeroState.None)
            {
                RaycastHit2D jetImpact = Physics2D.Linecast(JetCheckSart.transform.position, JetCheckEnd.transform.position, MagiUtils.GetGroundLayerMask());
                Debug.DrawLine(JetCheckSart.transform.position, JetCheckEnd.transform.position, Color.red, 2.0f);
                // The hit must be on the ground layer, and its normal must be almost perpendicular
                // to transform.right (absolute dot below 0.1). Example: a normal of (0,1) gives 0
                // and passes, while (-1,0) facing right gives -1 and fails.
                if (jetImpact.collider != null && Mathf.Abs(Vector2.Dot(jetImpact.normal, transform.right)) < 0.1f
                     && m_DashDurationLeft <= 0.0f && m_JetDurationLeft <= 0.0f)
                {
                    m_JetDurationLeft = m_JetDuration;
                    MagiFx.PlayFxGroup(fxJetWall);
                    SoundPowerActivation(audioWallrun, false);
                }
            }
            else if (currentPowerZone == MagiPower.Fire && m_PowerState == MagiHeroState.None)
            {
                if (Weapon != null)
                {
                    Weapon.GetComponent<MagiWeapon>().Fire();
                    m_Anim.SetTrigger("FireTrigger");
                    MagiFx.PlayFxGroup(fxFire);
                }
                else
                {
                    MagiFx.StopClearFxGroup(fxFire);
                }

            }
            else if (currentPowerZone == MagiPower.Bareer && m_PowerState == MagiHeroState.None)
            {
                // The animation triggers whether or not SpawnBarrier actually placed a bareer.
                SpawnBarrier();
                m_Anim.SetTrigger("BareerTrigger");
            }
            else if (currentPowerZone == MagiPower.Grenade && m_PowerState == MagiHeroState.None)
            {
                if (GrenadeWeapon != null)
                {
                    GrenadeWeapon.GetComponent<MagiWeapon>().Fire();
                    m_Anim.SetTrigger("GrenadeTrigger");
                }
            }
            else if (currentPowerZone == MagiPower.Teleport)
            {
                // First press starts aiming: the handle appears and its tester resets. The next
                // press creates a tunnel to the handle if the tester reports a valid spot, then
                // ends aiming either way.
                if (m_PowerState == MagiHeroState.None)
                {
                    m_PowerState = MagiHeroState.SetupTeleport;
                    m_TeleportCurrentAngle = angleStart;
                    m_RigidBody.isKinematic = false;
                    m_Anim.SetTrigger("instantStopTriggerBegin");
                    TeleportHandle.SetActive(true);
                    MagiTeleportOutputTester tester = TeleportHandle.GetComponent<MagiTeleportOutputTester>();
                    tester.ResetTester();
                }
                else if (m_PowerState == MagiHeroState.SetupTeleport)
                {
                    MagiTeleportOutputTester tester = TeleportHandle.GetComponent<MagiTeleportOutputTester>();
                    if (tester.IsValid)
                    {
                        CreateTeleportTunnel(transform.position, TeleportHandle.transform.position);
                    }
                    m_PowerState = MagiHeroState.None;
                    m_Anim.SetTrigger("instantStopTriggerEnd");
                    m_RigidBody.isKinematic = false;
                    TeleportHandle.SetActive(false);
                }
            }
            else if (currentPowerZone == MagiPower.InstantStop)
            {
                Debug.Log(m_PowerState);
                // A press in the zone freezes the hero by zeroing velocity and making the body
                // kinematic; FixedUpdate returns early while in this state.
                if (m_PowerState == MagiHeroState.None)
                {
                    m_PowerState = MagiHeroState.InstantStop;
                    m_CurInstantStop = true;
                    m_RigidBody.velocity = Vector3.zero;
                    m_Anim.SetTrigger("instantStopTriggerBegin");
                    SoundPowerActivation(audioInstantStopActivation, true);
                    if (FxInstantStop != null && MagiFx.FxEnabled)
                    {
                        MagiFx.PlayFxGroup(FxInstantStop);
                    }
                    m_RigidBody.isKinematic = true;
                }
            }
            else if (InputsActive && m_PowerState == MagiHeroState.InstantStop)
            {
                m_PowerState = MagiHeroState.None;
                m_CurInstantStop = false;
                m_Anim.SetTrigger("instantStopTriggerEnd");
                SoundPowerActivation(audioInstantStopDesactivation, false);
                if (FxInstantStop != null && MagiFx.FxEnabled)
                {
                    MagiFx.StopClearFxGroup(FxInstantStop);
                }

                if (m_InstantStopSpeedReset)
                {
                    m_RigidBody.velocity = Vector3.zero;
                }
                m_RigidBody.isKinematic = false;
            }
        }
        else if (buttonPressedUp && currentPowerZone == MagiPower.InstantStop)
        {
            buttonPressedUp = false;
            m_PowerState = MagiHeroState.None;
            m_CurInstantStop = false;
            m_Anim.SetTrigger("instantStopTriggerEnd");
            SoundPowerActivation(audioInstantStopDesactivation, false);
            if (FxInstantStop != null && MagiFx.FxEnabled)
            {
                MagiFx.StopClearFxGroup(FxInstantStop);
            }
            if (m_InstantStopSpeedReset)
            {
                m_RigidBody.velocity = Vector3.zero;
            }
            m_RigidBody.isKinematic = false;
        }
    }

    /// <summary>
    /// Re-registers this hero as the single instance and moves it to the current board's spawn
    /// point when there is one.
    /// </summary>
    protected override void Link()
    {
        _instance = this;

        if (MagiBoard.GetCurrent() != null)
        {
            transform.position = MagiBoard.GetCurrent().SpawnPoint.transform.position;
        }
    }

    private void OnEnable()
    {
        _instance = this;
    }

    private void OnDisable()
    {
        _instance = null;
    }


    /// <summary>
    /// Stores touch movement clamped to -1..1, e.g. 1.5 becomes 1; FixedUpdate clears it whenever
    /// inputs are inactive.
    /// </summary>
    public void MovementSet(float value)
    {
        m_HudMove = Mathf.Clamp(value, -1.0f, 1.0f);
    }

    /// <summary>
    /// A press sets both the one-shot and the held flag; a release clears them, and
    /// UpdateHandlePowers turns that into one button-up.
    /// </summary>
    public void UseAction(bool pressed)
    {
        pressedTouch = pressed;
        m_HudAction = pressed;
    }

    /// <summary>
    /// Physics step, in this order: ground test, dash, jet, walking, wind, gravity, demat
    /// collisions, then heavy effects. Instant stop and death skip everything after the input
    /// clearing.
    /// </summary>
    private void FixedUpdate()
    {
        // Remove effects of input if not active
        if (!InputsActive)
        {
            // Clears touch input while inputs are off, so a press made during that time is not
            // acted on afterwards.
            m_HudAction = false;
            m_HudMove = 0.0f;
        }

        if (m_RigidBody == null || m_PowerState == MagiHeroState.InstantStop || m_PowerState == MagiHeroState.Dead)
        {
            return;
        }

        bool oldGrounded = m_Grounded;
        m_Grounded = false;
        m_wallGrounded = false;
        // Uses a capsule the size of the narrowed foot detector, moved down by k_GroundedRadius;
        // any ground-layer collider other than the hero's own object counts as ground.
        Collider2D[] colliders = Physics2D.OverlapCapsuleAll(new Vector2(m_FootCollider.bounds.center.x, m_FootCollider.bounds.center.y - k_GroundedRadius), floorDetectorSize, m_FootCollider.direction, 0.0f, MagiUtils.GetGroundLayerMask());
        for (int i = 0; i < colliders.Length; i++)
        {
            if (colliders[i].gameObject != gameObject)
            {
                m_Grounded = true;
            }
        }

        m_Anim.SetBool("Ground", m_Grounded);

        // Set the vertical animation
        m_Anim.SetFloat("vSpeed", m_RigidBody.velocity.y);

        // The landing sound plays only on the step the hero becomes grounded while not moving
        // upward.
        if (m_RigidBody.velocity.y < 0.01f && m_Grounded && !oldGrounded)
        {
            PlayAudioLanding();
        }

        // The ratio is taken before the countdown. Example with duration 0.5 and a step of 0.02:
        // the first step gives 400 × 1 = 400, and with 0.1 left it gives 400 × 0.2 = 80. Vertical
        // velocity is kept.
        if (m_DashDurationLeft > 0.0f)
        {
            float dashRatio = m_DashDurationLeft / m_DashDuration;
            m_DashDurationLeft -= Time.fixedDeltaTime;
            float newForce = m_FacingRight ? m_DashForce : -m_DashForce;
            m_RigidBody.velocity = new Vector2(newForce * dashRatio, m_RigidBody.velocity.y);
        }
        else
        {
            MagiFx.StopClearFxGroup(fxDash);
        }

        // m_wallGrounded is true only while the jet runs and feeds the WallrunBool animator
        // parameter.
        if (m_JetDurationLeft > 0.0f)
        {
            m_wallGrounded = true;
            float jetRatio = 1.0f;
            m_JetDurationLeft -= Time.fixedDeltaTime;
            float newHeight = m_JetForce * jetRatio;
            m_RigidBody.velocity = new Vector2(0.0f, newHeight);
        }
        else
        {
            MagiFx.StopClearFxGroup(fxJetWall);
        }
        m_Anim.SetBool("WallrunBool", m_wallGrounded);
        // Read the inputs.
        if (m_DashDurationLeft <= 0.0f && m_JetDurationLeft <= 0.0f)
        {
            bool crouch = false;
            float move = 0.0f;

            // While dematerialized, move stays 0, but Move still runs and, when it applies, sets
            // horizontal velocity to zero.
            if (m_CurDemat)
            {
            }
            else if (m_HudMove != 0.0f)
            {
                move = m_HudMove;
            }
            else if (InputsActive && !m_CurHeavy)
            {
                crouch = Input.GetKey(KeyCode.LeftControl);
                move = CrossPlatformInputManager.GetAxis("Horizontal");
            }
            else
            {
                MagiFx.StopClearFxGroup(FxRun);
            }

            if (m_PowerState == MagiHeroState.SetupTeleport)
            {
                move = 0.0f;
            }

            Move(move, crouch);
        }

        // Wind x is added in full each step, while y is scaled by the frame time, e.g. wind (2,10)
        // at 0.02 adds 2 to vx and 0.2 to vy. Wind is ignored during demat, heavy or instant stop
        // but still cleared.
        if (!m_CurWindForce.Equals(Vector2.zero))
        {
            if (!m_CurDemat && !m_CurHeavy && !m_CurInstantStop)
            {

                m_RigidBody.velocity = new Vector2(m_RigidBody.velocity.x + m_CurWindForce.x, m_RigidBody.velocity.y + m_CurWindForce.y * Time.deltaTime);
            }
            m_CurWindForce = Vector2.zero;
        }
        else if (!m_ApplyWindVelocity.Equals(Vector2.zero))
        {
            m_ApplyWindVelocity = Vector2.zero;
        }

        // Gravity is recomputed from the stored base every step, so ending heavy restores the
        // original scale.
        m_RigidBody.gravityScale = m_InitGravityScale * (m_CurHeavy ? m_HeavyGravityScale : 1.0f);

        // Turning demat on makes the player layer ignore collisions with the demat layer; turning
        // it off restores them.
        if (m_PrevDemat != m_CurDemat)
        {
            if (m_CurDemat)
            {
                SoundPowerActivation(audioDematActivation, true);
                MagiFx.PlayFxGroup(FxDematLoop);
                MagiFx.PlayFxGroup(FxDematStart);
                Physics2D.IgnoreLayerCollision(MagiUtils.GetPlayerLayer(), MagiUtils.GetDematLayer(), true);
            }
            else
            {
                SoundPowerActivation(audioDematDesactivation, false);
                MagiFx.StopClearFxGroup(FxDematLoop);
                MagiFx.PlayFxGroup(FxDematStop);
                Physics2D.IgnoreLayerCollision(MagiUtils.GetPlayerLayer(), MagiUtils.GetDematLayer(), false);
            }
            m_PrevDemat = m_CurDemat;
        }


        if (m_CurHeavy)
        {
            // Restarts the heavy sound if another power sound replaced it or it ended; the heavy
            // effect is kept playing every step.
            if (audioPower2d.clip != audioHeavy || !audioPower2d.isPlaying)
            {
                SoundPowerActivation(audioHeavy, false);
            }
            if (FxHeavyLoop != null && MagiFx.FxEnabled)
            {
                MagiFx.PlayFxGroup(FxHeavyLoop);
            }
        }
        else
        {
            // Stops the shared source only while it holds the heavy clip, so other power sounds
            // are not cut off.
            if (audioPower2d.clip == audioHeavy)
            {
                audioPower2d.Stop();
            }
            MagiFx.StopClearFxGroup(FxHeavyLoop);
        }
    }


    /// <summary>
    /// Kills the hero once its y drops below the board's lower limit; the Dead check prevents
    /// repeated deaths while the reload is pending.
    /// </summary>
    private void LateUpdate()
    {
        if (MagiBoard.GetCurrent())
        {
            if (transform.position.y < MagiBoard.GetCurrent().MagieHeroLowerPosition)
            {
                if (m_PowerState != MagiHeroState.Dead)
                {
                    Die(false);
                }
            }
        }
    }

    /// <summary>
    /// Applies horizontal input. Crouch is forced on under a ceiling, the hero turns to face the
    /// input, crouch speed is applied and animation and walk sound are updated. Velocity is set
    /// only when no wall is ahead.
    /// </summary>
    public void Move(float a_move, bool a_crouch)
    {
        // If crouching, check to see if the character can stand up
        if (!a_crouch && m_Anim.GetBool("Crouch"))
        {
            // If the character has a ceiling preventing them from standing up, keep them crouching
            if (Physics2D.OverlapCircle(m_CeilingCheck.position, k_CeilingRadius, m_WhatIsGround))
            {
                // Keeps the hero crouched while the ceiling circle overlaps ground, even though
                // crouch was released.
                a_crouch = true;
            }
        }

        // Set whether or not the character is crouching in the animator
        m_Anim.SetBool("Crouch", a_crouch);

        //only control the player if grounded or airControl is turned on
        if (m_Grounded || m_AirControl)
        {
            // If the input is moving the player right and the player is facing left...
            if (m_FacingRight ? a_move < 0.0f : a_move > 0.0f)
            {
                // ... flip the player.
                Flip();
            }

            // Reduce the speed if crouching by the crouchSpeed multiplier
            a_move = (a_crouch ? a_move * m_CrouchSpeed : a_move);

            // The Speed animator parameter is set to the absolute value of the horizontal input.
            m_Anim.SetFloat("Speed", Mathf.Abs(a_move));
            //Sound
            if (Mathf.Abs(a_move) > 0.1f && m_Grounded)
            {
                PlayAudioWalk();
            }
            else
            {
                StopAudioWalk();
            }

            // Two rays reach 1.6 ahead, one 3.01 below the pivot and one 0.905 above it. If either
            // hits ground, horizontal velocity is left unchanged instead of being driven into the
            // wall.
            RaycastHit2D impactWallDown = Physics2D.Raycast(transform.position + new Vector3(0.0f, -3.01f), transform.right, 1.6f, MagiUtils.GetGroundLayerMask());
            RaycastHit2D impactWallUp = Physics2D.Raycast(transform.position + new Vector3(0.0f, 0.905f), transform.right, 1.6f, MagiUtils.GetGroundLayerMask());
            Debug.DrawRay(transform.position + new Vector3(0.0f, -3.01f), transform.right * 1.6f, impactWallDown ? Color.red : Color.white);
            Debug.DrawRay(transform.position + new Vector3(0.0f, 0.905f), transform.right * 1.6f, impactWallUp ? Color.red : Color.white);
            if (!impactWallDown && !impactWallUp)
            {
                m_RigidBody.velocity = new Vector2(a_move * m_MaxSpeed, m_RigidBody.velocity.y);
            }

        }

    }

    public void SetCurrentOverlappedTeleportGate(MagiTeleportGate gate)
    {
        m_CurrentOverlappedTeleportGate = gate;
    }


    /// <summary>
    /// Turns the hero 180 degrees around Y, which reverses transform.right; GetFrontSign, the jet
    /// check and the wall rays depend on that.
    /// </summary>
    public void Flip()
    {
        m_FacingRight = !m_FacingRight;
        transform.localRotation = Quaternion.AngleAxis(m_FacingRight ? 0.0f : 180.0f, Vector3.up);
    }

    /// <summary>
    /// Returns 1 when facing right and -1 when facing left, read from the sign of
    /// transform.right.x.
    /// </summary>
    public float GetFrontSign()
    {
        return Mathf.Sign(transform.right.x);
    }

    /// <summary>
    /// Overwrites instead of adding, so only the last force applied before a physics step takes
    /// effect.
    /// </summary>
    public void ApplyWind(Vector2 a_force)
    {
        m_CurWindForce = a_force;
    }

    /// <summary>
    /// Casts against all layers. Every bareer hit is destroyed by damaging it for its full
    /// LifePoints. Among hits tagged "ground", ascend keeps the nearest and otherwise the farthest;
    /// with no ground hit, a default hit with a null collider is returned.
    /// </summary>
    private RaycastHit2D BareerRaycast(Vector3 from, Vector3 to, bool ascend = true)
    {
        RaycastHit2D[] results = Physics2D.LinecastAll(from, to);
        int bestCast = -1;
        for (int i = 0; i < results.Length; ++i)
        {
            if (MagiUtils.IsBarrier(results[i].collider.gameObject))
            {
                MagiBareer bareer = results[i].collider.gameObject.GetComponent<MagiBareer>();
                if (bareer != null)
                {
                    bareer.Damage(bareer.LifePoints);
                }
            }
            else
            {
                if (bestCast >= 0 && !(ascend ? results[bestCast].distance > results[i].distance : results[bestCast].distance < results[i].distance))
                {
                    continue;
                }
                if (results[i].collider.tag == "ground")
                {
                    bestCast = i;
                }
            }

        }

        if (bestCast >= 0)
        {
            return results[bestCast];
        }

        return default(RaycastHit2D);
    }

    /// <summary>
    /// Replaces the clip on the shared power source and plays it from the start with the given
    /// looping setting.
    /// </summary>
    private void SoundPowerActivation(AudioClip clip, bool isLooping = false)
    {
        audioPower2d.clip = clip;
        audioPower2d.loop = isLooping;
        audioPower2d.Play();
    }
    
    /// <summary>
    /// Places a clone at the model's x pulled back by offset.x, at the ground point's y. Example:
    /// with Length 4 and offset.x 3, 3 exceeds 2, so the hero also moves back by 1.5. The x scale
    /// mirrors the clone to the facing direction.
    /// </summary>
    private void CreateNewBareer(Vector3 offset, Vector3 position)
    {
        ShakeCam.Shake(shakeCameraParamBareer, transform.position);
        GameObject clone = Instantiate(BareerModel) as GameObject;
        clone.transform.position = new Vector3(BareerModel.transform.position.x - offset.x, position.y, BareerModel.transform.position.z);
        if (Mathf.Abs(offset.x) > m_BareerModelCpnt.Length / 2f)
        {
            transform.position = transform.position.SetX(transform.position.x - offset.x / 2);
        }
        clone.transform.localScale = new Vector3(GetFrontSign(), 1, 1);
        clone.SetActive(true);
    }

    /// <summary>
    /// Starts the walk loop only when the source is idle, so a landing clip finishes before walking
    /// takes over.
    /// </summary>
    private void PlayAudioWalk()
    {
        if (!audioSourceMovment.isPlaying)
        {
            audioSourceMovment.clip = audioWalk;
            audioSourceMovment.loop = true;
            audioSourceMovment.Play();
        }
    }

    /// <summary>
    /// Stops the source only while it holds the walk clip, so a landing clip can finish.
    /// </summary>
    private void StopAudioWalk()
    {
        if (audioSourceMovment.isPlaying && audioSourceMovment.clip == audioWalk)
        {
            audioSourceMovment.Stop();
        }
    }

    /// <summary>
    /// Plays only when the current clip is not already the landing clip, so a second landing with
    /// no walking in between is not replayed.
    /// </summary>
    private void PlayAudioLanding()
    {
        if (audioSourceMovment.clip != audioLand)
        {
            audioSourceMovment.clip = audioLand;
            audioSourceMovment.loop = false;
            audioSourceMovment.Play();
        }
    }

    /// <summary>
    /// Works only when grounded with a model set. Two probes, at pivot height and at
    /// characterHeight below it, reach forward. The nearer ground hit pulls the target back by
    /// offset, then a downward probe looks for floor there. With no floor found, a probe at foot
    /// level finds the ledge edge and floor is sought just before it.
    /// </summary>
    private bool SpawnBarrier()
    {
        if (BareerModel != null && m_Grounded)
        {
            float modifier = GetFrontSign();
            float dist = distanceDetection * modifier;
            Vector3 from = transform.position - new Vector3(0, 0, 0);
            // Worked example facing right from x 0 with reach 10.2: to lies at x 10.0 and to2 at x
            // 10.2. A wall hit at x 6 gives offset.x 4.2, so the floor probe starts at x 5.8.
            Vector3 to = transform.position - new Vector3(-dist + k_GroundedRadius * modifier, 0, 0);
            Vector3 from2 = transform.position - new Vector3(0, characterHeight, 0);
            Vector3 to2 = transform.position - new Vector3(-dist, characterHeight, 0);

            Vector3 offset = new Vector3(0, 0, 0);

            RaycastHit2D resultRaycast = BareerRaycast(from, to);
            RaycastHit2D resultRaycast2 = BareerRaycast(from2, to2);
            RaycastHit2D resultRaycast3 = new RaycastHit2D();

            // Keeps the nearer of the two probe hits; on equal distances the lower probe's hit
            // wins.
            if (resultRaycast.collider != null && (resultRaycast2.collider == null || resultRaycast.distance < resultRaycast2.distance))
            {
                resultRaycast3 = resultRaycast;
            }
            if (resultRaycast2.collider != null && (resultRaycast.collider == null || resultRaycast.distance >= resultRaycast2.distance))
            {
                resultRaycast3 = resultRaycast2;
            }

            if (resultRaycast3.collider != null)
            {
                offset.x = to2.x - resultRaycast3.point.x;
            }

            // Casts down from the pulled-back target to below foot level and keeps the farthest
            // ground hit; no bareer is placed on top of another bareer.
            RaycastHit2D barrierGround = BareerRaycast(to - offset, (to - offset).SetY(transform.position.y - characterHeight - m_FootCollider.bounds.size.y), false);
            if (barrierGround.collider != null)
            {
                if (!MagiUtils.IsBarrier(barrierGround.collider.gameObject))
                {
                    CreateNewBareer(offset, barrierGround.point);
                }
            }
            else
            {
                // With no floor found under the target, casts at foot level from the target back
                // toward the hero to find where the floor begins.
                RaycastHit2D barrierGroundCheck = Physics2D.Linecast((to - offset).SetY(transform.position.y - characterHeight - m_FootCollider.bounds.size.y), transform.position.SetY(transform.position.y - characterHeight - m_FootCollider.bounds.size.y), MagiUtils.GetGroundLayerMask());
                if (barrierGroundCheck.collider)
                {
                    // Casts vertically at 0.05 units on the hero's side of that edge, from pivot
                    // height down to the edge height, and bases offset on that floor point.
                    barrierGround = Physics2D.Linecast(transform.position.SetX(barrierGroundCheck.point.x - 0.05f * modifier), ((Vector3)barrierGroundCheck.point).SetX(barrierGroundCheck.point.x - 0.05f * modifier), MagiUtils.GetGroundLayerMask());
                    if (barrierGround.collider)
                    {
                        offset.x = to2.x - barrierGround.point.x;
                        if (!MagiUtils.IsBarrier(barrierGround.collider.gameObject))
                        {
                            CreateNewBareer(offset, barrierGround.point);
                        }
                    }

                }
            }
        }
        // Returns true in every case, whether or not a bareer was placed.
        return true;
    }
}
