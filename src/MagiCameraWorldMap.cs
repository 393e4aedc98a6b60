/*
 * Drives the world map camera: each frame it reads mouse input, unless the player's input is
 * locked, then moves the camera from startingPoint toward tempDestination with Vector3.Slerp along
 * m_SpeedCurve. A quick click raycasts for a waypoint or world block and passes it to the player.
 * Holding the button past delayClick drags the target inside the limitNE/limitSW rectangle. Points
 * queued with AddDestination override the drag target; each raises OnDestination when reached and
 * is then dequeued, while StopCamera freezes all movement for a while.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Permit to handle the camera for the world map, it catches the inputs for the drag, follow the character asked by the character, by click on waypoint for example.
/// </summary>
public class MagiCameraWorldMap : MonoBehaviour
{
    #region Inputs
    const string HorizontalInput = "HorizontalWorldMap";
	const string VerticalInput = "VerticalWorldMap";
	#endregion

    #region Position
	[Header("Position")]
	[Tooltip("Object to follow in the scene, usually the Player")]
    public MagiWorldMapCharacter m_player;
	[Tooltip("Distance between the Object To Follow and the Camera")]
    public Vector3 m_DistanceObjetCamera;//Distance entre Objet à sveiller et la caméra
    #endregion

    #region Limit

    [Header("World Limit")]
    public Transform limitNE;
    public Transform limitSW;
    #endregion

    public event Action<Vector3> OnDestination;

    /// <summary>
    /// Number of queued destinations not yet reached; each entry is removed only once the camera
    /// arrives on it.
    /// </summary>
    public int DestinationCount
    {
        get { return destinations.Count; }
    }

    #region Movement
    [Header("Movement")]
    [Tooltip("Speed of the camera while moving (like following player or moving at some palce)")]
    public float m_Speed = 5f;
    public AnimationCurve m_SpeedCurve = AnimationCurve.Linear(0, 0, 1, 1);
    List<Vector3> destinations = new List<Vector3>();

    [Tooltip("The speed to drag the screen")]
    public Vector2 m_DragSpeed = Vector2.one;

    bool m_Draging = false;
    Vector3 m_DragLastPosition = Vector3.zero;

    Vector3 startingPoint;
    Vector3 tempDestination;

    float startClick;
    /// <summary>
    /// Seconds the button must stay held before movement counts as a drag instead of a click.
    /// </summary>
    float delayClick = 0.15f;

    bool stopped = false;
    bool justMoved = false;
    #endregion

    [Header("When a level is finished")]
    public float m_DurationOfLockOnPlayer = 1;

    float timeStart = 0;


    void OnEnable()
    {
        // Registers this object with the camera manager every time it is enabled, then snaps onto
        // the player.
        MagiManageCamera.Single.SetMainCamera(gameObject);
        m_Draging = false;
        ForceSetPosition();
    }

    public void ForceSetPosition()
    {
        transform.position = (m_player.transform.position + m_DistanceObjetCamera);
        // Start and target both equal the current position, so MoveCamera holds the camera still
        // until a new target is set.
        startingPoint = tempDestination = transform.position;
    }

    void Update()
    {
        // Locked input only skips reading input; queued moves and drags in progress still run.
        if (!m_player.IsInputLocked)
            UpdateInputs();

        MoveCamera();

    }

    void UpdateInputs()
    {
        Vector3 tmpPos = Camera.main.transform.position;
        if(tmpPos.x < limitSW.transform.position.x || tmpPos.x > limitNE.transform.position.x || tmpPos.z < limitSW.transform.position.z || tmpPos.z > limitNE.transform.position.z)
        {
            // While the camera is outside the limits, every other input is ignored and the target
            // is pulled toward the world origin on x and z, scaled by the drag speed and frame
            // time.
            tempDestination -= new Vector3(transform.position.normalized.x * m_DragSpeed.x, 0,transform.position.normalized.z * m_DragSpeed.y) * Time.deltaTime;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            m_DragLastPosition = Input.mousePosition;
            startClick = Time.time;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Releasing after a drag only ends the drag, so a drag never also counts as a click on
            // a waypoint.
            if (m_Draging)
            {
                m_Draging = false;
                return;
            }

            // Only the first object the ray hits is tested, so a tagged object behind another
            // collider is not found.
            GameObject target = RaycastForObjectByTag("Waypoint", "BlockWorldMap");
            if (target)
            {
                m_player.AddTarget(target, true);
            }
        }
        else if (Input.GetMouseButton(0) && Time.time - startClick >= delayClick)
        {
            // Pixel delta becomes a screen fraction: a 96 pixel move on a 960 pixel wide screen
            // gives 0.1, then m_DragSpeed.x scales it.
            Vector3 temp = Camera.main.ScreenToViewportPoint(Input.mousePosition - m_DragLastPosition);

            Vector3 move = new Vector3(temp.x * m_DragSpeed.x, 0, temp.y * m_DragSpeed.y);
            m_DragLastPosition = Input.mousePosition;


            // The first drag frame restarts the interpolation from the current position; later
            // frames only shift tempDestination, keeping the same start and progress.
            if (!m_Draging)
            {
                Vector3 result = transform.position - move;
                // If the first step would leave the limits, no drag starts, and the next frame
                // tries again.
                if (result.x >= limitSW.transform.position.x && result.x <= limitNE.transform.position.x && result.z >= limitSW.transform.position.z && result.z <= limitNE.transform.position.z)
                {
                    m_Draging = true;
                    SetAlternativeDestination(transform.position - move);
                }
            }
            else
            {
                Vector3 result = tempDestination - move;
                if (result.x >= limitSW.transform.position.x && result.x <= limitNE.transform.position.x && result.z >= limitSW.transform.position.z && result.z <= limitNE.transform.position.z)
                {
                    tempDestination -= move;
                }
            }
            
        }
    }

    GameObject RaycastForObjectByTag(params string[] tags)
    {
        RaycastHit hit = new RaycastHit();
        bool result = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit);
        if (result)
        {
            foreach(string tag in tags)
            {
                if (hit.transform.gameObject.tag == tag)
                    return hit.transform.gameObject;
            }
            
        }

        return null;
    }


    public void StopCamera(float time)
    {
        stopped = true;
        StartCoroutine(GameActions.Timer(time, UnlockCamera));
    }

    void UnlockCamera()
    {
        stopped = false;
    }

    void SetAlternativeDestination(Vector3 destination)
    {
        startingPoint = transform.position;
        // Resetting progress restarts the speed curve from its beginning for the new target.
        timeStart = 0;
        tempDestination = destination;
    }

    public void AddDestination(Vector3 destination)
    {
        // The camera offset is stored with the point, so it compares directly with tempDestination
        // in MoveCamera.
        destinations.Add(destination + m_DistanceObjetCamera);
    }

    public void TeleportCamera(Vector3 destination)
    {
        // startingPoint and timeStart are left untouched, so MoveCamera keeps its current
        // interpolation state toward the new point.
        transform.position = destination + m_DistanceObjetCamera;
        tempDestination = transform.position;
    }

    public void MoveCamera()
    {
        if (stopped)
            return;

        // The head of the queue takes over from any drag target, restarting the move from the
        // current position.
        if (destinations.Count > 0 && tempDestination != destinations[0])
        {
            SetAlternativeDestination(destinations[0]);
        }

        // Progress grows by m_Speed per second, so with m_Speed 5 the curve goes from 0 to 1 in
        // 0.2 seconds; it keeps growing past 1.
        timeStart += m_Speed * Time.deltaTime;
        transform.position = Vector3.Slerp(startingPoint, tempDestination, m_SpeedCurve.Evaluate(timeStart));


        // Arrival waits until the curve input reaches 1; the event gets the point without the
        // offset, as it was passed to AddDestination.
        if (timeStart >= 1 && destinations.Count > 0 && tempDestination == destinations[0])
        {
            if (OnDestination != null)
                OnDestination(tempDestination - m_DistanceObjetCamera);

            destinations.RemoveAt(0);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // The four lines outline the limit rectangle, their far ends on the y = 0 plane.
        Gizmos.DrawLine(limitNE.position, new Vector3(limitNE.position.x, 0, limitSW.position.z));
        Gizmos.DrawLine(limitNE.position, new Vector3(limitSW.position.x, 0, limitNE.position.z));
        Gizmos.DrawLine(limitSW.position, new Vector3(limitNE.position.x, 0, limitSW.position.z));
        Gizmos.DrawLine(limitSW.position, new Vector3(limitSW.position.x, 0, limitNE.position.z));
    }
}
