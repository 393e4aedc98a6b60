using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for the standard waypoint, which start a level when unlock
/// </summary>
public class MagiWaypointScript : MonoBehaviour
{
    /// <summary>
    /// Lock state wins over completion when picking the material; both flags are applied from the
    /// save by MagiWorldManager before ManageConnections runs.
    /// </summary>
    [Header("Lock/Unlock")]
    /// <summary>
    /// Define if the waypoint is locked
    /// </summary>
    [SerializeField]
    protected bool m_IsLocked;

    /// <summary>
    /// Define if the waypoint is complete
    /// </summary>
    [SerializeField]
    protected bool m_IsComplet;

    /// <summary>
    /// Material apply when the waypoint is locked
    /// </summary>
    public Material m_MaterialWhenLocked;

    /// <summary>
    /// Material apply when the waypoint is unlocked
    /// </summary>
    public Material m_MaterialWhenUnlocked;

    /// <summary>
    /// Material apply when the waypoint is complete
    /// </summary>
    public Material m_MaterialWhenComplet;

    /// <summary>
    /// Fx played when the waypoint is unlocked
    /// </summary>
    [Tooltip("Played when the waypoint is unlocked")]
    public GameObject m_FxUnlock;

    [Header("Levels")]
    /// <summary>
    /// Number of the related world.
    /// </summary>
    public int m_worldNbr;  

    /// <summary>
    /// Number of the related camera.
    /// </summary>
    public int m_cameraNumber;

    /// <summary>
    /// Name shown on map world
    /// </summary>
    public string m_LevelName;

    /// <summary>
    /// Name of the level to load when the waypoint is unlocked and the player come on it
    /// </summary>
    public string m_SceneToLoad;

    public bool m_launchCinematic;

    /// <summary>
    /// Indicate if the level should do the waterdrop from auto start or not
    /// </summary>
    public bool m_isAutoScroll;

    [Header("Transition")]
    /// <summary>
    /// Define the transition style to use for intro cinematic
    /// </summary>
    public TransitionCamera.ETransition transitionStyle;

    [Header("Waypoints")]
    /// <summary>
    /// Related waypoint which will be unlock when the level is done
    /// </summary>
	public GameObject m_WaypointUnlockedWhenLevelOver;

    /// <summary>
    /// Related waypoint which will be unlock when the collectibles cubes are complet
    /// </summary>
    public GameObject m_WaypointBonus;

    [Header("Lines")]
    /// <summary>
    /// Material use to draw the line from this waypoint to the related waypoint
    /// </summary>
    public Material m_MaterialLine;
    /// <summary>
    /// Static, so every waypoint uses it. Both ends of each link are pulled in by this many units
    /// along the line, so the line stops short of each waypoint's centre.
    /// </summary>
    private static float m_linePositionOffset = 0.5f;

    /// <summary>
    /// Transparency use to create the line between the waypoint and the related waypoint when unlock the waypoint
    /// </summary>
    public float m_TransparencyAtStartNormal;
    /// <summary>
    /// Transparency use to create the line between the waypoint and the related bonus waypoint when unlock the waypoint
    /// </summary>
    public float m_TransparencyAtStartBonus;

    /// <summary>
    /// Line with the related waypoint
    /// </summary>
    private GameObject m_LineToUnlocked;

    /// <summary>
    /// Line with the related waypoint bonus
    /// </summary>
    private GameObject m_LineToBonus;

    /// <summary>
    /// Percent of the lines length where the transparency ratio starts
    /// </summary>
    public float m_TransparencyRatio = 0.2f;

    /// <summary>
    /// Transparency incrementation speed
    /// </summary>
    public float m_TransparencySpeed = 0.1f;

    /// <summary>
    /// Transparency for the next line
    /// </summary>
    private float m_TransparencyNextLine;

    /// <summary>
    /// Queue of all waypoint connected to this waypoint
    /// </summary>
	private Queue<GameObject> m_ConnectedWaypoints = new Queue<GameObject>();

    /// <summary>
    /// Set in Start, and fetched again in UnlockWaypoint if still null. It stays null when
    /// m_WaypointUnlockedWhenLevelOver is unset.
    /// </summary>
    private MagiWaypointScript m_WaypointUnlockedWhenLevelOverScript;

    [Header("Audio")]
    public int m_MusicNumber;
    public AudioClip audioLevelUnlock;
    public AudioClip audioLineComplet;
    public AnimationCurve lineCompletPitchOverTime;

    public AudioSource audioSourceWaypoint;
    public AudioSource audioSourceLine;

    [Header("Camera Animation")]
    public bool playCameraAnimationOnFinish;
    public string cameraAnimationOnFinish = string.Empty;

    /// <summary>
    /// Renderer of this waypoint
    /// </summary>
    protected Renderer m_Renderer;

    // Getters/Setters
    /// <summary>
    /// Gets the Waypoint lock
    /// </summary>
    public bool IsLocked
    {
        get
        {
            return m_IsLocked;
        }
    }

    /// <summary>
    /// Gets the Waypoint complet
    /// </summary>
    public bool IsComplet
    {
        get
        {
            return m_IsComplet;
        }
    }
    /// <summary>
    /// Gets the m_ConnectedWaypoints when start
    /// </summary>

    public Queue<GameObject> ConnectedWaypoints
    {
        get
        {
            return m_ConnectedWaypoints;
        }
        set
        {
            m_ConnectedWaypoints = value;
        }
    }

    // Methods

    /// <summary>
    /// Called when the script is loaded
    /// </summary>
    protected virtual void Awake()
    {
        m_Renderer = gameObject.GetComponent<Renderer>();
        m_Renderer.enabled = true;
        m_Renderer.sortingLayerName = "Waypoint";
    }

    void Start()
    {
        //If we have a link to the waypoint unlock when level is over (on its related script), get it
        if (m_WaypointUnlockedWhenLevelOver)
        {
            // Must be cached before ManageConnectionsBetweenWaypoints, which calls through it. If
            // the linked object has no MagiWaypointScript this stays null and that call throws.
            m_WaypointUnlockedWhenLevelOverScript = m_WaypointUnlockedWhenLevelOver.GetComponent<MagiWaypointScript>();
        }

        // Create the connection between other waypoints
        ManageConnectionsBetweenWaypoints();
    }

    //revenir a l'état de base des lignes creer en base
    void OnApplicationQuit()
    {
        // Editor only; in a build, quitting leaves the lines alone.
        if (!Application.isEditor)
            return;

        if (m_LineToUnlocked)
        {
            LineRenderer lineToCheckRendererNew = m_LineToUnlocked.GetComponent<LineRenderer>();
            // Copies sharedMaterial so the colour change goes on a new instance and not on the
            // shared asset.
            var mat = new Material(lineToCheckRendererNew.sharedMaterial);
            var start = new Color(0, 0, 0, m_TransparencyAtStartNormal);
            mat.color = start;
            lineToCheckRendererNew.material = mat;
        }

        if (m_LineToBonus)
        {
            LineRenderer lineToCheckRendererNew = m_LineToBonus.GetComponent<LineRenderer>();
            var mat = new Material(lineToCheckRendererNew.sharedMaterial);
            var start = new Color(0, 0, 0, m_TransparencyAtStartBonus);
            mat.color = start;
            lineToCheckRendererNew.material = mat;
        }
    }

    /// <summary>
    /// Defines the material of the waypoint according to its state
    /// </summary>
    protected virtual void ManageMaterials()
    {
		// A waypoint flagged both locked and complete still shows the locked material.
		if (m_IsLocked) 
        {
			m_Renderer.material = m_MaterialWhenLocked;
		} 
        else if (m_IsComplet) 
        {
			m_Renderer.material = m_MaterialWhenComplet;
		} 
        else 
        {
			m_Renderer.material = m_MaterialWhenUnlocked;
		}
    }

    /// <summary>
    /// Function called when the player arrived on this waypoint
    /// </summary>
    public virtual void OnPlayerArrived()
    {
        Debug.Log("Arrived on waypoint " + gameObject.name);
    }

    /// <summary>
    /// Function called when the player leaved this waypoint
    /// </summary>
    public virtual void OnPlayerLeaved()
    { }

    /// <summary>
    /// Function used to create links between other waypoints
    /// </summary>
	void ManageConnectionsBetweenWaypoints()
    {
        //Add this waypoint in the the related waypoint list (still use to create the line between waypoint)
        if (m_WaypointUnlockedWhenLevelOver)
        {
            // Links are two-way: each side queues the other, so CheckConnected can walk the graph
            // in either direction.
            m_WaypointUnlockedWhenLevelOverScript.AddConnectedWaypoint(gameObject.transform.gameObject);
            AddConnectedWaypoint(m_WaypointUnlockedWhenLevelOver);
        }
        if (m_WaypointBonus)
        {
            m_WaypointBonus.GetComponent<MagiWaypointScript>().AddConnectedWaypoint(gameObject.transform.gameObject);
            AddConnectedWaypoint(m_WaypointBonus);
        }
    }

    /// <summary>
	/// Adds the connected waypoint in the queue ref
	/// </summary>
	public void AddConnectedWaypoint(GameObject a_connectedWaypoint)
    {
        // Nothing rejects duplicates; a waypoint is queued once for every link made to it.
        m_ConnectedWaypoints.Enqueue(a_connectedWaypoint);
    }

    /// <summary>
    /// Function check if waypoint is connected to the target waypoint
    /// </summary>
    /// <returns><c>true</c>, if connected was checked, <c>false</c> otherwise.</returns>
    /// <param name="a_previous"> The previous waypoints </param>
    /// <param name="a_target"> The target waypoint which must to be connected to the waypoint </param>
    /// <param name="a_visited"> The waypoints already walked, null on the first call </param>
    public bool CheckConnected(GameObject a_previous, GameObject a_target, List<GameObject> a_path, HashSet<GameObject> a_visited = null)
    {
        // Depth-first walk over the two-way links. Each waypoint is entered once (a_visited), so
        // a loop of links is not walked round again.
        if (gameObject.transform.gameObject == a_target)
        {
            // The path is built back to front. The target goes in first, then each waypoint as the
            // recursion unwinds. For a start A, via B, to target C, the path is [C, B].
            a_path.Add(gameObject.transform.gameObject);
            return true;
        }
        if (a_visited == null)
            a_visited = new HashSet<GameObject> { gameObject };

        foreach (GameObject waypoint in m_ConnectedWaypoints)
        {
            if (waypoint != a_previous && a_visited.Add(waypoint) && waypoint.GetComponent<MagiWaypointScript>().CheckConnected(gameObject.transform.gameObject, a_target, a_path, a_visited))
            {
                // The first call passes a_previous as null, so the starting waypoint itself never
                // goes into the path.
                if (a_previous != null)
                {
                    a_path.Add(gameObject.transform.gameObject);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Manages the lines of this waypoint
    /// </summary>
	protected void ManageLines()
	{
        //Transparency effect for other waypoint when this waypoint is unlock and lines are complete
        if (m_WaypointUnlockedWhenLevelOver && m_TransparencyAtStartNormal != 1 && !m_WaypointUnlockedWhenLevelOverScript.m_IsLocked)
        {
			// Set to 1 once the related waypoint is unlocked, and never lowered here.
			// OnApplicationQuit uses it as the line's alpha.
			m_TransparencyAtStartNormal = 1;
		}

        //Transparency effect for other waypoint when the related waypoint is unlock and lines are complete
        if (m_WaypointBonus && m_TransparencyAtStartBonus != 1 && !m_WaypointBonus.GetComponent<MagiWaypointScript>().m_IsLocked)
        {
			m_TransparencyAtStartBonus = 1;
		}

        //Check if there is a line for waypoint unlock when level is over
        CheckLines(m_LineToUnlocked, m_WaypointUnlockedWhenLevelOver, m_TransparencyAtStartNormal);

        //Check if there is a line for waypoint bonus
        CheckLines(m_LineToBonus, m_WaypointBonus, m_TransparencyAtStartBonus);

		// Check if there is a line too much and destroy it
		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			Transform child = transform.GetChild(i);
			// Only the two tracked lines survive. Any other child tagged "Line" is removed, so
			// other children must not carry that tag.
			if (child.gameObject.tag == "Line" && child.gameObject != m_LineToBonus && child.gameObject != m_LineToUnlocked)
			{
                // Application.isEditor is also true in play mode inside the editor. Destroy in a
                // build is deferred to the end of the frame.
                if (Application.isEditor)
                    DestroyImmediate(child.gameObject);
                else
                    Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Waits 1 s, then loops the line sound while "_transition" climbs from 0 towards 1 on this
	/// line's own material. The pitch follows lineCompletPitchOverTime over the same 0..1 range.
	/// </summary>
	IEnumerator UpdateMaterialTransition(LineRenderer lineToCheckRenderer)
	{
        yield return new WaitForSeconds(1);
        audioSourceLine.clip = audioLineComplet;
        audioSourceLine.loop = true;
        audioSourceLine.Play();
        float i = 0;
        do
        {
            yield return new WaitForEndOfFrame();
            lineToCheckRenderer.material.SetFloat("_transition", i);
            // i rises by 1.4285715 per second, so the fill takes about 0.7 s after the 1 s wait.
            // At 60 fps that is about 43 frames.
            i += Time.deltaTime * 1.4285715f;
            audioSourceLine.pitch = lineCompletPitchOverTime.Evaluate(i);
        } while (i < 1);
        audioSourceLine.loop = false;
        audioSourceLine.pitch = 1;
        audioSourceLine.Stop();
	}

    /// <summary>
    /// Check the line of the bonus waypoint/related waypoint
    /// </summary>
    /// <param name="a_LineToCheck">Line to check.</param>
    /// <param name="a_WaypointToCheck">Waypoint to check.</param>
    /// <param name="a_transparency">Transparency.</param>
    void CheckLines(GameObject a_LineToCheck, GameObject a_WaypointToCheck, float a_transparency)
    {
        //If there is a related waypoint, create a line if it seems to be necessary
        if (a_WaypointToCheck)
        {
            // An existing line is reused: it is repositioned and given a fresh material copy on
            // every call. A line is created only when none exists. After DestroyImmediate the
            // field still refers to the object, but Unity's == then reads it as null.
            if (a_WaypointToCheck.activeSelf)
            {
                MagiWaypointScript m_WaypointRelated = a_WaypointToCheck.GetComponent<MagiWaypointScript>();

                if (a_LineToCheck)
                {
                    LineRenderer lineToCheckRenderer = a_LineToCheck.GetComponent<LineRenderer>();

                    //Reset line positions
                    Vector3 start = transform.position;
                    Vector3 end = a_WaypointToCheck.transform.position;
                    // Worked example: waypoints at x=0 and x=3 give a line from x=0.5 to x=2.5. If
                    // the two waypoints share a position, normalized is zero and both ends sit on
                    // that point.
                    lineToCheckRenderer.SetPosition(0, start + m_linePositionOffset * (end - start).normalized);
                    lineToCheckRenderer.SetPosition(1, end + m_linePositionOffset * (start - end).normalized);
                    //reset color
                    lineToCheckRenderer.material = new Material(m_MaterialLine);
                    //Update material to realise the line progression
                    if (!m_WaypointRelated.m_IsLocked)
                    {
                        // Each call on an unlocked target restarts the fill from 0 on a new
                        // material, so every ManageConnections replays the animation.
                        StartCoroutine(UpdateMaterialTransition(lineToCheckRenderer));
                    }
                }
                else
                {
                    //Create line if we already don't have a line
                    if (m_WaypointRelated.m_IsLocked)
                    {
                        // A newly created line is not animated. It starts empty (0) for a locked
                        // target and full (1) for an unlocked one.
                        DrawLineRenderer(transform.position, a_WaypointToCheck, Color.black, 0);
                    }
                    else if (!m_WaypointRelated.m_IsLocked)
                    {
                        DrawLineRenderer(transform.position, a_WaypointToCheck, Color.black, 1);
                    }
                }
            }
            else
            {
                //Destroy line when related waypoint don't exist still
                    DestroyImmediate(a_LineToCheck);
            }
        }
        else
        { 
            //Destroy line when there is not waypoint
            DestroyImmediate(a_LineToCheck);
        }
    }

    /// <summary>
    /// Creates a line between two waypoints
    /// </summary>
    /// <param name="a_start">Start Position</param>
    /// <param name="a_endGo">GameObject to define the end position</param>
    /// <param name="a_color">Color</param>
    /// <param name="progress">Progression of the line transition</param>
    void DrawLineRenderer(Vector3 a_start, GameObject a_endGo, Color a_color, float progress)
	{
        //Get the end position of the GameObject
        Vector3 end = a_endGo.transform.position;

        //Create line
        GameObject go = new GameObject();
		go.name = "To " + a_endGo.name;
		go.transform.position = a_start;

        //Set the parent who create the line
        go.transform.SetParent(transform);
        // The "Line" tag marks the object for cleanup in ManageLines. It must exist in the
        // project's tag list, or assigning it throws.
        go.tag = "Line";
		go.AddComponent<LineRenderer>();
        LineRenderer line = go.GetComponent<LineRenderer>();
        line.sortingLayerName = "Lines";

        //Reset line position and material
        line.material = new Material(m_MaterialLine);
        line.material.SetFloat("_transition", progress);
        line.SetPosition(0, a_start + m_linePositionOffset * (end - a_start).normalized);
        line.SetPosition(1, end + m_linePositionOffset * (a_start - end).normalized);
        line.SetWidth(0.1f, 0.1f);

        //Link created line to right variable if necessary, manage the other possibility for a line to be creates
        if (a_endGo == m_WaypointUnlockedWhenLevelOver)
        {
            // When one object is both the level-over and the bonus target, the line is stored only
            // as m_LineToUnlocked.
            m_LineToUnlocked = go;
        }
        else if (a_endGo == m_WaypointBonus)
        {
            m_LineToBonus = go;
        }
	}

    /// <summary>
    /// Unlock this waypoint
    /// </summary>
    public void Unlock()
    {
        // Only the flag changes. The material and lines update on the next ManageConnections, and
        // nothing is written to the save.
        m_IsLocked = false;
    }

    /// <summary>
    /// Complet this waypoint
    /// </summary>
    public void Complet()
    {
        m_IsComplet = true;
    }

    /// <summary>
    /// Manages the state of this waypoint
    /// </summary>
    public void ManageConnections()
    {
        // ManageLines reads the lock flags of the related waypoints, so those must already be set
        // before this runs.
        ManageMaterials();
        ManageLines();
    }

    public void WhenLevelIsFinish()
    {
        // Returns at once; the completion sequence carries on over the next frames.
        StartCoroutine(DelayCameraAnimation());
    }

    /// <summary>
    /// Player input stays locked for the whole sequence: the clip length plus about 1 s of easing
    /// back. If the coroutine is stopped early, for example by disabling this object, input stays
    /// locked.
    /// </summary>
    IEnumerator DelayCameraAnimation()
    {
        //Cinematic Completion of the current level

        //On bloque l input du joueur pendant ce moment
        MagiWorldMapCharacter.single.IsInputLocked = true;

        //on force au cas ou a etre unlock
        m_IsLocked = false;

        // Completion and unlocks write the save lists before any waiting. SynchCameraAnimation
        // runs before the clip, so a door is already opening while the camera moves.
        CompletWaypoint();
        UnlockWaypoint();
        UnlockBonus();
        SynchCameraAnimation();

        //On reatend 2 frame pour etre certain des changement d'etat des waypoints
        yield return new WaitForEndOfFrame();

        //au cas ou
        yield return new WaitForEndOfFrame();
        if (playCameraAnimationOnFinish)
        {
            //We save the current camera position and orientation
            Quaternion defaultCameraOrientation = Camera.main.transform.rotation;
            Vector3 defaultCameraPosition = Camera.main.transform.position;

            //We search for the clip in camera animation list
            Animation cam = Camera.main.GetComponent<Animation>();
            // Camera.main must carry an Animation component. cameraAnimationOnFinish defaults to
            // empty, so enabling playCameraAnimationOnFinish without a name only logs the error
            // below.
            AnimationClip clip = cam.GetClip(cameraAnimationOnFinish);
            if (clip == null)
            {
                Debug.LogError("Clip " + cameraAnimationOnFinish + " not found on camera");
            }
            else
            {
                float timeToWait = clip.length;

                //On dejactive le hud
                GameObject ui = GameObject.Find("UI_WorldMap");
                // GameObject.Find returns only active objects, so UI_WorldMap must be active at
                // this point.
                ui.SetActive(false);

                //On play l'animation choisi
                cam.Play(cameraAnimationOnFinish);
                yield return new WaitForSeconds(timeToWait);

                //On remet le hud
                ui.SetActive(true);
                // The camera is left where the clip ended. It eases back to the pose saved before
                // the clip over about 1 s. The loop stops with i just under 1, so the lines after
                // it snap the camera exactly into place.
                Quaternion fromCameraOrientation = Camera.main.transform.rotation;
                Vector3 fromCameraPosition = Camera.main.transform.position;
                for (float i = 0; i < 1; i += Time.deltaTime)
                {
                    yield return new WaitForEndOfFrame();
                    Camera.main.transform.rotation = Quaternion.Lerp(fromCameraOrientation, defaultCameraOrientation, i);
                    Camera.main.transform.position = Vector3.Lerp(fromCameraPosition, defaultCameraPosition, i);
                }
                Camera.main.transform.rotation = defaultCameraOrientation;
                Camera.main.transform.position = defaultCameraPosition;
            }
        }
        // Reached on every path, including when the clip is missing.
        MagiWorldMapCharacter.single.IsInputLocked = false;
        // By default this calls ManageConnections, so lines to newly unlocked waypoints animate
        // only after the camera is back.
        AfterCameraAnimation();
    }

    /// <summary>
    /// Special for door which need to be open before cinematic is over
    /// </summary>
    protected virtual void SynchCameraAnimation()
    { }

    /// <summary>
    /// Permit to do something after the camera animation (open a door)
    /// </summary>
    protected virtual void AfterCameraAnimation()
    {
        ManageConnections();
    }
    /// <summary>
    /// return true if this waypoint is finished
    /// </summary>
    /// <returns><c>true</c>, if finished, <c>false</c> otherwise.</returns>
    public bool Finished()
    {
        return IsComplet;
    }

    /// <summary>
    /// Permitsv to unlock a waypoint
    /// </summary>
    public void UnlockWaypoint()
    {
        // On reverifie la hierarchie de waypoints
        if (m_WaypointUnlockedWhenLevelOverScript == null && m_WaypointUnlockedWhenLevelOver != null)
        {
            // Needed when this runs before Start has cached the script, for example through
            // ForcedUnlockDoor in a door's Awake.
            m_WaypointUnlockedWhenLevelOverScript = m_WaypointUnlockedWhenLevelOver.GetComponent<MagiWaypointScript>();
        }

        //we check if the script is right
        if (m_WaypointUnlockedWhenLevelOverScript && m_WaypointUnlockedWhenLevelOverScript.m_IsLocked)
        {
            // Runs only while the target is still locked, so the save entry and LevelUnlocked are
            // applied once per unlock. The argument is false here and true in UnlockBonus.
            MagiWorldManager.instance.m_Player.LevelUnlocked(false);
            // Then unlock it
            m_WaypointUnlockedWhenLevelOverScript.m_IsLocked = false;
            // The lock flag changes now, but the target's material and the unlock sound follow 1 s
            // later.
            StartCoroutine(DelayUnlock());

            // Save the unlock in anycase, in case the boss sequence come after the room unlocked
            MagiSave.Single.GameData.WorldMapData.UnlockedWaypoints.Add(m_WaypointUnlockedWhenLevelOverScript.m_SceneToLoad);
        }
    }
    IEnumerator DelayUnlock()
    {
        yield return new WaitForSeconds(1);

        audioSourceWaypoint.clip = audioLevelUnlock;
        audioSourceWaypoint.pitch = 1;
        audioSourceWaypoint.loop = false;

        audioSourceWaypoint.Play();
        m_WaypointUnlockedWhenLevelOverScript.ManageMaterials();
    }

    /// <summary>
    /// Permit to complete the waypoint
    /// </summary>
    public void CompletWaypoint()
    {
        if (!m_IsComplet)
        {
            // The m_IsComplet guard means a waypoint already completed from the save is not added
            // to the list again.
            MagiSave.Single.GameData.WorldMapData.CompletWaypoints.Add(m_SceneToLoad);
            m_IsComplet = true;
        }
        ManageMaterials();
    }

    /// <summary>
    /// Permit to unlock bonus waypoint
    /// </summary>
    public void UnlockBonus()
    {
        // Unlike the level-over target, the bonus waypoint switches material at once, with no
        // delay or sound.
        if (m_WaypointBonus && m_WaypointBonus.GetComponent<MagiWaypointScript>().m_IsLocked)
        {
            MagiWorldManager.instance.m_Player.LevelUnlocked(true);
            // Then unlock it
            m_WaypointBonus.GetComponent<MagiWaypointScript>().m_IsLocked = false;

            // And save now, in case the player access the boss sequence
            MagiSave.Single.GameData.WorldMapData.UnlockedWaypoints.Add(m_WaypointBonus.GetComponent<MagiWaypointScript>().m_SceneToLoad);

            // Finally update its ui
            m_WaypointBonus.GetComponent<MagiWaypointScript>().ManageMaterials();
        }
    }
}
