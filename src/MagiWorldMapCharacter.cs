/*
 * Moves the world-map character between connected waypoints and keeps the world-map camera and
 * level panels in step with it. Update lazily runs Init, turns axis presses into
 * ChooseClosestTarget, refreshes the level panels and calls MoveCharacter every frame. Planned
 * legs sit in m_PathTargeted and are taken from its end, eased along m_speedCurve across the whole
 * walk; long clicked paths teleport instead. Input stays locked while walking or while the camera
 * travels, and DestinationAchieved, subscribed to the camera's OnDestination, releases it or plays
 * unlock effects after LevelUnlocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MagiWorldMapCharacter : MonoBehaviour
{
	#region Singleton
	static MagiWorldMapCharacter _single;
	/// <summary>
	/// Returns the cached instance, falling back to a scene search when the cache is empty; Init
	/// also fills the cache if it is still unset.
	/// </summary>
	public static MagiWorldMapCharacter single
	{
		get
		{
			if (!_single)
			{
				_single = FindObjectOfType<MagiWorldMapCharacter>();
			}
			return _single;
		}
	}
	#endregion

	#region variables
	[Header("Position")]
	[SerializeField]
	MagiWaypointScript m_StartingWaypoint;
	Vector3 m_PosTarget = Vector3.zero;
	public ParticleSystem teleportation_IN;
	public ParticleSystem teleportation_OUT;
	public Vector3 offsetPosition;

	[Header("Movement")]
	public float m_timeTravel = 1f;
	/// <summary>
	/// Maps elapsed fraction of m_timeTravel to progress along the whole walk; the default linear
	/// curve gives constant speed.
	/// </summary>
	public AnimationCurve m_speedCurve = AnimationCurve.Linear(0, 0, 1, 1);
	/// <summary>
	/// World distance at or beyond which a clicked path crossing more than two waypoints teleports
	/// instead of walking.
	/// </summary>
	public float teleportationDistance = 30;
	/// <summary>
	/// Queued legs of the current walk; MoveCharacter takes the next one from the last element and
	/// removes it on arrival.
	/// </summary>
	List<GameObject> m_PathTargeted = new List<GameObject>();
	// Reset variable to true when axis = 0
	bool horizontalReset = true;
	/// <summary>
	/// Edge-trigger flags: one step per axis deflection, rearmed only once the axis reads exactly
	/// 0.
	/// </summary>
	bool verticalReset = true;
	// Set finishedMove in MoveCharacter
	bool finishedMove = true;

	[Header("GUI")]
	public Text textUiLevelName;
	public GameObject uiMagiCubCollectAndLevelInfo;
	public GameObject m_LoadingLevelUI;
	[Tooltip("Menu activated to show information about a world map block")]
	public GameObject m_MenuAffInfoBlock;
	public GameObject m_OpenDoorUI;
	public Image[] m_magiCubes;
	public Sprite m_magiCubesOn, m_magiCubesOff;

	[Header("World Map")]
	public GameObject m_WorldMapManager;
	MagiWaypointScript m_WaypointTargeted;
	MagiWaypointScript m_CurrentWaypoint;
	MagiCameraWorldMap m_Camera;

	// ANIMATOR
	Animator m_animator;

	// BOOLS
	bool _moveToUnlock;
	bool m_IsMoving;
	bool m_IsInputLocked;
	public bool m_paused;
	/// <summary>
	/// Set for one frame by the IsInputLocked setter when unlocking, so a Submit press in that
	/// frame does not launch a level; Update clears it at frame end.
	/// </summary>
	bool m_JustUnlocked; // Just to decale the inputlock
	bool m_FxLaunched;
	float m_Time;

	// TIME
	bool init = false;
	/// <summary>
	/// Easing state for one walk: timeStart is when it began, maxPart the leg count, part the
	/// current leg, min/max the curve values at that leg's ends and factor the scale that stretches
	/// that span to 0..1.
	/// </summary>
	float min, max, factor, timeStart;
	int maxPart, part;

	[Header("Unlock next level")]
	public float delayStopBeforeUnlock = 0.5f;
	#endregion

	#region property
	public MagiWaypointScript StartWaypoint
	{
		get
		{
			return m_StartingWaypoint;
		}
		// Assigning a start waypoint re-runs Init, which snaps the character and camera onto it.
		set
		{
			m_StartingWaypoint = value;
			Reload();
		}
	}

	MagiCameraWorldMap CameraWorld
    {
		// Finds the world-map camera on first need; if none exists it logs an error and returns
		// null.
		get
		{
			// Find camera if missing ref
			if (!m_Camera)
			{
				m_Camera = FindObjectOfType<MagiCameraWorldMap>();
			}
			if (!m_Camera)
			{
				Debug.LogError("There is no MagiCameraWorldMap in the scene." 
					+ "\nMake sure to have one camera with component MagiCameraWorldMap attach to it.");
			}
			return m_Camera;
        }
    }

	public MagiWaypointScript CurrentWaypoint { get { return m_CurrentWaypoint; } }
    public bool IsMoving { get { return m_IsMoving; } }
    /// <summary>
    /// Setting false also raises m_JustUnlocked; setting true clears it.
    /// </summary>
    public bool IsInputLocked { get { return m_IsInputLocked; } set { m_IsInputLocked = value; m_JustUnlocked = !value; } }
	#endregion

	/// <summary>
	/// Runs once until Reload clears init: places the character on the start waypoint plus offset,
	/// snaps the camera there and hooks DestinationAchieved.
	/// </summary>
	public void Init()
	{
		if (init)
		{
			return;
		}
		init = true;

		if (!_single)
		{
			_single = this;
		}

		transform.position = m_StartingWaypoint.transform.position + offsetPosition;
		m_CurrentWaypoint = m_StartingWaypoint;
		// Setup camera
		CameraWorld.TeleportCamera(transform.position);
		// Removing before adding keeps a repeated Init from subscribing the handler twice.
		CameraWorld.OnDestination -= DestinationAchieved;
		CameraWorld.OnDestination += DestinationAchieved;

		// SETUP
		m_animator = GetComponent<Animator>();
		m_animator.SetBool("Ground", true);
		m_animator.SetFloat("Speed", 0);

		// FORCE CAMERA SET POSITION
		MagiCameraWorldMap l_CamMag = MagiManageCamera.Single.GetMainCamera().GetComponent<MagiCameraWorldMap>();
		if (l_CamMag != null)
		{
			l_CamMag.ForceSetPosition();
		}

		_moveToUnlock = false;
	
	}

	void Reload()
	{
		init = false;
		Init();
	}

	/// <summary>
	/// Update is called every frame, if the MonoBehaviour is enabled.
	/// </summary>
	void Update()
	{
		// Init if not already done
		if (!init)
        {
			Init();
        }

		if (textUiLevelName && m_CurrentWaypoint)
		{
			textUiLevelName.text = m_CurrentWaypoint.m_LevelName;
		}

		// KEYBOARD INPUT
		if (!m_IsMoving && !m_IsInputLocked && !m_paused)
		{
			// A nonzero axis with the flag armed picks the nearest connection to the left or
			// right; the cleared flag then blocks repeats until the axis returns to 0.
			if (Input.GetAxis("Horizontal") != 0 && horizontalReset)
			{
				horizontalReset = false;
				// Left axis
				if (Input.GetAxis("Horizontal") < 0)
				{
					ChooseClosestTarget(Vector3.left);
				}
				// Right axis
				else if (Input.GetAxis("Horizontal") > 0)
				{
					ChooseClosestTarget(Vector3.right);
				}
			}
			else if (Input.GetAxis("Horizontal") == 0)
			{
				horizontalReset = true;
			}
		}
		if (!m_IsMoving && !m_IsInputLocked && !m_paused)
		{
			// Vertical steps are ignored while legs are still queued. Negative input maps to
			// Vector3.back and positive to forward, so map up and down run along Z.
			if (Input.GetAxis("Vertical") != 0 && verticalReset && m_PathTargeted.Count == 0)
			{
				verticalReset = false;
				// Up axis
				if (Input.GetAxis("Vertical") < 0)
				{
					ChooseClosestTarget(Vector3.back);
				}
				// Down axis
				else if (Input.GetAxis("Vertical") > 0)
				{
					ChooseClosestTarget(Vector3.forward);
				}
			}
			else if (Input.GetAxis("Vertical") == 0)
			{
				verticalReset = true;
			}
		}
		// While idle, the character is pinned to its current waypoint plus offset.
		if (!m_IsMoving && transform.position != m_CurrentWaypoint.transform.position)
		{
			transform.position = m_CurrentWaypoint.transform.position + offsetPosition;
		}

		/////////// Everything for UI
		if (m_IsMoving)
        {
			// All level panels are hidden for the whole walk.
			m_OpenDoorUI.SetActive(false);
			m_LoadingLevelUI.SetActive(false);
			textUiLevelName.gameObject.SetActive(false);
			uiMagiCubCollectAndLevelInfo.SetActive(false);
			m_MenuAffInfoBlock.SetActive(false);
		}
		else if (m_WaypointTargeted == null && !m_IsInputLocked && !m_paused)
		{
			uiMagiCubCollectAndLevelInfo.SetActive(true);
			textUiLevelName.gameObject.SetActive(true);
			textUiLevelName.text = m_CurrentWaypoint.m_LevelName;

			// If I can launch level (Check cubes for door, levels for maps)
			if (Input.GetButtonDown("Submit") && !m_JustUnlocked)
            {
				// A door waypoint launches only when the saved cube count reaches its
				// m_NbrOfCubesToUnlock or it is already complete; e.g. 12 cubes against 15 on an
				// incomplete door does nothing. Other waypoints launch directly.
				if (CurrentWaypoint as MagiWaypointScriptDoor)
				{
					if (MagiSave.Single.GameData.CollectiblesData.NbrCollectiblesCubes >= ((MagiWaypointScriptDoor)CurrentWaypoint).m_NbrOfCubesToUnlock || ((MagiWaypointScriptDoor)CurrentWaypoint).IsComplet)
					{
						LaunchLevel();
					}
				}
				else
				{
					LaunchLevel();
				}
			}

			// If I am on a door and I did not unlock it
			if (CurrentWaypoint as MagiWaypointScriptDoor)
			{
				// On a door, the launch prompt and the info block show under exactly opposite
				// forms of that condition.
				m_LoadingLevelUI.SetActive(MagiSave.Single.GameData.CollectiblesData.NbrCollectiblesCubes >= ((MagiWaypointScriptDoor)CurrentWaypoint).m_NbrOfCubesToUnlock || ((MagiWaypointScriptDoor)CurrentWaypoint).IsComplet);
				m_MenuAffInfoBlock.SetActive(MagiSave.Single.GameData.CollectiblesData.NbrCollectiblesCubes < ((MagiWaypointScriptDoor)CurrentWaypoint).m_NbrOfCubesToUnlock && !((MagiWaypointScriptDoor)CurrentWaypoint).IsComplet);
			}
			else
			{
				m_LoadingLevelUI.SetActive(true);
			}
			m_OpenDoorUI.SetActive(false);

			// Display magi cubes associated with current level
			int lNbNotAlreadyCollected = 3;
			// Counts saved collectibles whose LevelName equals this waypoint's scene; 0 when there
			// is no save object.
			int lNbCubeByLevel = MagiSave.Single ? MagiSave.Single.GameData.CollectiblesData.CollectiblesGathered.FindAll(delegate(MagiCollectibles.CollectiblesData obj) { return obj.LevelName == m_CurrentWaypoint.m_SceneToLoad; }).Count : 0;
			// Icons are shown on non-door waypoints and hidden on doors; shown icon i is lit when
			// i is below the count, so 2 gathered lights icons 0 and 1. m_magiCubes needs at least
			// three entries.
			for (int i = 0; i < 3; ++i)
			{
				if (i < lNbNotAlreadyCollected && !(CurrentWaypoint as MagiWaypointScriptDoor))
				{
					m_magiCubes[i].gameObject.SetActive(true);
				}
				else
				{
					m_magiCubes[i].gameObject.SetActive(false);
				}
				if (m_magiCubes[i].gameObject.activeInHierarchy)
				{
					m_magiCubes[i].sprite = (i < lNbCubeByLevel) ? m_magiCubesOn : m_magiCubesOff;
				}
			}
		}
		else if (!textUiLevelName || !m_LoadingLevelUI)
		{
			Debug.LogWarning("There are no \"Aff Level UI\" or \"Loading Level UI\" in the Player");
		}

		// Move character
		MoveCharacter();

		// no more pause
		m_JustUnlocked = false;
	}

	/// <summary>
	/// Picks the connection whose direction from the character makes the smallest angle with
	/// a_vecRef, ties going to the later one, and moves only if that angle is at most 45 degrees.
	/// Example: pressing right, a neighbour at 30 degrees is taken, one at 60 is ignored. With no
	/// connections the 180 start value skips the move.
	/// </summary>
	void ChooseClosestTarget(Vector3 a_vecRef)
	{
		GameObject l_target = null;
		float l_fMinAngle = 180;

		// Check for the closest object
		foreach (GameObject l_obj in m_CurrentWaypoint.ConnectedWaypoints)
		{
			Vector3 l_objPos = l_obj.transform.position;
			Vector3 l_charPos = transform.position;
			Vector3 l_vecDirTmp = l_objPos - l_charPos;

			if (Vector3.Angle(a_vecRef, l_vecDirTmp) <= l_fMinAngle || l_target == null)
			{
				l_fMinAngle = Vector3.Angle(a_vecRef, l_vecDirTmp);
				l_target = l_obj;
			}
		}

		if (l_fMinAngle <= 45)
		{
            // The camera destination is added only when AddTarget accepted the move.
            if (AddTarget(l_target, false))
            {
				AddCameraDestination(l_target.GetComponent<MagiWaypointScript>());
			}
        }
    }

    /// <summary>
    /// Set new position target to reach
    /// </summary>
    /// <param name="a_target"></param>
    /// <param name="a_isClick"></param>
    /// <returns></returns>
    public bool AddTarget(GameObject a_target, bool a_isClick = false)
	{
		// Returns false for the current or a locked waypoint. Otherwise it notifies the waypoint
		// being left, then queues the single target for keyboard moves, or for clicks plans a path
		// and either walks or teleports.
		bool l_bMove;
		MagiWaypointScript l_ww = a_target.GetComponent<MagiWaypointScript>();
		MagiWorldManager l_ww_manager = m_WorldMapManager.GetComponent<MagiWorldManager>();
		// If same waypoint do nothing
		if (l_ww && l_ww == CurrentWaypoint)
		{
			return false;
		}
        if (l_ww.IsLocked)
        {
            l_bMove = false;
        }
        else
        {
            l_bMove = true;
        }

        if (l_bMove)
		{
			// Notify the waypoint the player left
			m_CurrentWaypoint.OnPlayerLeaved();

			// A click teleports when the path crosses more than 5 waypoints, or more than 2 with
			// the target at least teleportationDistance away: 3 waypoints at distance 40 with the
			// default 30 teleports, 3 at distance 20 walks.
			if (a_isClick)
			{
				// Get distance
				int a_iNumberOfWPCrossed = Pathfinding(a_target);
				// If direction crossed a lot of waypoints OR distance is to long
				if (a_iNumberOfWPCrossed > 5 || (a_iNumberOfWPCrossed > 2 && Vector3.Distance(a_target.transform.position, transform.position) >= teleportationDistance))
				{
					// Launch teleportation
					StartCoroutine(TeleportationOnWaypoint(l_ww));
				}
				else
				{
					AddCameraDestination(l_ww);
				}
			}
			else
			{
				m_PathTargeted.Add(a_target);
			}
		}
		return l_bMove;
	}

	/// <summary>
	/// Clears the queue and locks input, plays the departure effect, and after 0.75 s moves the
	/// character and camera, saves the waypoint and fires OnPlayerArrived; input unlocks after
	/// another 0.75 s.
	/// </summary>
	IEnumerator TeleportationOnWaypoint(MagiWaypointScript target)
	{
		m_PathTargeted = new List<GameObject>();
		m_IsInputLocked = true;
		m_IsMoving = false;
		teleportation_IN.Play();
		yield return new WaitForSeconds(0.75f);
		AddCameraDestination(target);

		transform.position = target.transform.position + offsetPosition;
		m_CurrentWaypoint = target;
		MagiSave.Single.GameData.WorldMapData.CurrentWaypoint = target.m_SceneToLoad;
		m_CurrentWaypoint.OnPlayerArrived();
		teleportation_OUT.Play();

        yield return new WaitForSeconds(0.75f);
		m_IsInputLocked = false;
    }

	public MagiWaypointScript GetCurrentWaypoint()
    {
		return m_CurrentWaypoint;
    }

	/// <summary>
	///  Pathfinding of the player
	/// </summary>
	/// <param name="a_target"></param>
	/// <returns> Number of waypoints left on the path</returns>
	int Pathfinding(GameObject a_target)
	{
		// When idle it searches from the current waypoint. While moving it searches from the
		// waypoint being walked to, may drop the last entry when the one before it is the current
		// waypoint or the target equals the current one, then moves the last entry into
		// m_WaypointTargeted. The result is the queued count left.
		List<GameObject> l_path = new List<GameObject>();
		if (!m_IsMoving)
		{
			// If no connection is found, m_PathTargeted keeps its previous contents.
			if (m_CurrentWaypoint.CheckConnected(null, a_target, l_path))
			{
				m_PathTargeted = l_path;
			}
		}
		else
		{
			if (m_WaypointTargeted.GetComponent<MagiWaypointScript>().CheckConnected(m_WaypointTargeted.gameObject, a_target, l_path))
			{
				m_PathTargeted = l_path;
				if (m_PathTargeted.Count > 1)
				{
					if (m_PathTargeted[m_PathTargeted.Count - 2] == m_CurrentWaypoint.gameObject)
					{
						m_PathTargeted.Remove(m_PathTargeted[m_PathTargeted.Count - 1]);
					}
					else if (m_WaypointTargeted == m_CurrentWaypoint)
					{
						m_PathTargeted.Remove(m_PathTargeted[m_PathTargeted.Count - 1]);
					}
				}
				m_WaypointTargeted = m_PathTargeted[m_PathTargeted.Count - 1].GetComponent<MagiWaypointScript>();
				m_PathTargeted.Remove(m_PathTargeted[m_PathTargeted.Count - 1]);
			}
		}
		return m_PathTargeted.Count;
	}

	/// <summary>
	/// Per-frame walk step: ends the walk when moving with nothing queued, advances along the
	/// current leg, and starts the next leg from the end of the queue.
	/// </summary>
	void MoveCharacter()
	{
		// If move but have no more target
		if (m_IsMoving && m_PathTargeted.Count == 0)
		{
			// Walk finished: input unlocks, the targeted waypoint becomes current and is written
			// to the save, and it is told the player arrived.
			finishedMove = true;
			m_IsMoving = false;
			m_IsInputLocked = false;

			m_animator.SetFloat("Speed", 0);

			MagiSave.Single.GameData.WorldMapData.CurrentWaypoint = m_WaypointTargeted.m_SceneToLoad;
			m_CurrentWaypoint = m_WaypointTargeted;
			m_WaypointTargeted = null;
			m_CurrentWaypoint.OnPlayerArrived();
		}

		if (m_WaypointTargeted != null)
		{
			if (!m_IsMoving)
			{
				// Starting a leg: part advances and min/max take the curve at this leg's start and
				// end fractions. Example with 4 legs and a linear curve: part 1 gives min 0.25,
				// max 0.5, factor 4.
				part++;
				min = m_speedCurve.Evaluate(((float)part) / (float)maxPart);
				max = m_speedCurve.Evaluate(((float)part + 1) / (float)maxPart);
				if (maxPart == 1)
				{
					factor = 1;
				}
				else
				{
					factor = 1f / (max - min);
				}
			}

			m_IsMoving = true;

			// Faces the sprite toward the target by the sign of X scale, writing a magnitude of
			// 0.15.
			if (m_WaypointTargeted.transform.position.x - transform.position.x < 0)
			{
				transform.localScale = new Vector3(-0.15f, transform.localScale.y, transform.localScale.z);
			}
			else
			{
				transform.localScale = new Vector3(0.15f, transform.localScale.y, transform.localScale.z);
			}

			m_animator.SetFloat("Speed", 20);
			// Progress within this leg, from time since the walk began. Continuing the example, at
			// 0.375 of m_timeTravel l_time = (0.375 - 0.25) * 4 = 0.5, halfway along leg 1. Values
			// outside 0..1 leave the position unchanged.
			float l_time = (m_speedCurve.Evaluate((Time.time - timeStart) / m_timeTravel) - min) * factor;
			if (l_time <= 1 && l_time >= 0)
            {
				transform.position = Vector3.Lerp(m_CurrentWaypoint.transform.position + offsetPosition, m_WaypointTargeted.transform.position + offsetPosition, l_time);
			}

			// At the leg's end the target becomes current and its queued entry is removed.
			if (l_time >= 1 && m_IsMoving)
			{
				m_IsMoving = false;
				m_CurrentWaypoint = m_WaypointTargeted;
				m_PathTargeted.Remove(m_PathTargeted[m_PathTargeted.Count - 1]);
			}
		}

		if (!m_IsMoving && m_PathTargeted.Count > 0)
		{
			// Timing resets only at the start of a whole walk, so all legs share one timeStart;
			// part begins at -1 so the first leg increments it to 0.
			if (finishedMove)
            {
				m_IsInputLocked = true;
				timeStart = Time.time;
				part = -1;
				maxPart = m_PathTargeted.Count;
			}
			finishedMove = false;
			m_WaypointTargeted = m_PathTargeted[m_PathTargeted.Count - 1].GetComponent<MagiWaypointScript>();
		}
	}

	/// <summary>
	/// Acts only when standing still with no targeted waypoint. A waypoint whose name contains
	/// "end" in any case adds the END marker to the saved complete waypoints once. It then saves
	/// the scene as current, wipes boards and loads it as a cinematic, an auto-scroll level or a
	/// normal level, in that priority.
	/// </summary>
	public void LaunchLevel()
	{
		// If char not moving and not moving to another way point
		if (!m_IsMoving && !m_WaypointTargeted)
		{
			// If Last level : sauvegarde
			if (m_CurrentWaypoint.name.ToLower().Contains("end") && MagiSave.Single && !MagiSave.Single.GameData.WorldMapData.CompletWaypoints.Contains("END"))
			{
				MagiSave.Single.GameData.WorldMapData.CompletWaypoints.Add("END");
				Debug.Log("End level");
			}

			// Launch Level
			MagiSave.Single.GameData.WorldMapData.CurrentWaypoint = m_CurrentWaypoint.m_SceneToLoad;
            // Reset boards (Fx for in game and others things)
            MagiBoard.WipeBoards();
            if (m_CurrentWaypoint.m_launchCinematic)
			{
				MagiManageLevels.Single.LoadCinematic(m_CurrentWaypoint.m_SceneToLoad, m_CurrentWaypoint.m_MusicNumber, m_CurrentWaypoint.transitionStyle);
			}
            else if (m_CurrentWaypoint.m_isAutoScroll)
            {
                MagiManageLevels.Single.LoadAutoScroll(m_CurrentWaypoint.m_SceneToLoad, m_CurrentWaypoint.m_MusicNumber, m_CurrentWaypoint.m_cameraNumber, m_CurrentWaypoint.transitionStyle);
            }
            else
            {
                MagiManageLevels.Single.LoadLevel(m_CurrentWaypoint.m_SceneToLoad, m_CurrentWaypoint.m_MusicNumber, m_CurrentWaypoint.m_cameraNumber, m_CurrentWaypoint.transitionStyle);
            }
		}
	}

	/// <summary>
	/// New waypoint is unlocked so the camera moves to unlock it
	/// </summary>
	public void LevelUnlocked(bool bonusLevel = false)
	{
		// Locks input and sends the camera to the bonus waypoint when asked and present, else to
		// the next unlocked one, pauses it for delayStopBeforeUnlock, then queues a return to the
		// character. _moveToUnlock routes the next camera arrival into the unlock check.
		m_IsInputLocked = true;
		if (bonusLevel && m_CurrentWaypoint != null && m_CurrentWaypoint.m_WaypointBonus != null)
		{
			// Change Cubes On worldMap here
			AddCameraDestination(m_CurrentWaypoint.m_WaypointBonus.GetComponent<MagiWaypointScript>());
		}
		else if (m_CurrentWaypoint != null && m_CurrentWaypoint.m_WaypointUnlockedWhenLevelOver != null)
		{
			AddCameraDestination(m_CurrentWaypoint.m_WaypointUnlockedWhenLevelOver.GetComponent<MagiWaypointScript>());
		}

		CameraWorld.StopCamera(delayStopBeforeUnlock);
		CameraWorld.AddDestination(transform.position);
		_moveToUnlock = true;
	}

	/// <summary>
	/// Null destinations are ignored; otherwise the camera is queued and the panel two parents
	/// above the level-name text is hidden until DestinationAchieved shows it again.
	/// </summary>
	void AddCameraDestination(MagiWaypointScript destination)
	{
		if (destination == null)
        {
			return;
        }
		CameraWorld.AddDestination(destination.transform.position);

		textUiLevelName.transform.parent.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Camera arrival callback. Normally it unlocks input and re-shows the panel once nothing is
	/// targeted and only one camera destination is counted. After LevelUnlocked it instead checks
	/// whether the arrival point is the bonus or next-unlock waypoint.
	/// </summary>
	void DestinationAchieved(Vector3 destination)
	{
		if (_moveToUnlock)
		{
			_moveToUnlock = false;
		}
		else
		{
			if (m_WaypointTargeted == null && m_Camera.DestinationCount == 1)
			{
				m_IsInputLocked = false;
				textUiLevelName.transform.parent.parent.gameObject.SetActive(true);
			}
			return;
		}

		// Check if the destination is the one to unlock
		MagiWaypointScript temp = null;
		// Vector2 casts ignore Z, so only X and Y must match; the bonus waypoint is checked first.
		if (m_CurrentWaypoint.m_WaypointBonus != null && (Vector2)destination == (Vector2)m_CurrentWaypoint.m_WaypointBonus.transform.position)
		{
			temp = m_CurrentWaypoint.m_WaypointBonus.GetComponent<MagiWaypointScript>();
		}
		if (m_CurrentWaypoint.m_WaypointUnlockedWhenLevelOver != null && temp == null && (Vector2)destination == (Vector2)m_CurrentWaypoint.m_WaypointUnlockedWhenLevelOver.transform.position)
		{
			temp = m_CurrentWaypoint.m_WaypointUnlockedWhenLevelOver.GetComponent<MagiWaypointScript>();
		}

		if (temp != null)
        {
			// The waypoint is the right one so we stop the camera until we get the player animation played
			#region unlock waypoints
			CameraWorld.StopCamera(CameraWorld.m_DurationOfLockOnPlayer);
			// A match holds the camera for m_DurationOfLockOnPlayer and plays that waypoint's
			// unlock effect at the arrival point plus offset; no match unlocks input.
			if (temp.m_FxUnlock)
			{
				temp.m_FxUnlock.transform.position = destination + offsetPosition;
			}
			MagiFx.PlayFxGroupWithoutHero(temp.m_FxUnlock);
			#endregion
		}
        else
        {
			// Unlock the movement
			m_IsInputLocked = false;

			textUiLevelName.transform.parent.parent.gameObject.SetActive(true);
		}
	}
}
