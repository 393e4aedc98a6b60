/*
 * Follow camera that registers as the main camera when enabled. While a blend camera is set, it
 * eases toward that camera. Otherwise it eases toward the target, or toward the active camera
 * zone's target, with a look-ahead. Moves are limited by the current board's lower and right
 * limits, and the field of view is scaled by the zone's zoom curve.
 */
using UnityEngine;

public class MagiCamera : MonoBehaviour {

	public Transform target;

	public float damping = 1;
	public float lookAheadFactor = 3;
	public float lookAheadReturnSpeed = 0.5f;
	public float lookAheadMoveThreshold = 0.1f;

	private float m_OffsetZ;
	private Vector3 m_LastTargetPosition;
	private Vector3 m_CurrentVelocity;
	private Vector3 m_LookAheadDist;
	private Camera m_Camera = null;
	private Camera m_BlendCamera = null;
	private float m_InitFieldOfView = 1f;

	void Awake()
	{
		if (target != null)
		{
			m_LastTargetPosition = target.position;
			m_OffsetZ = (transform.position.z - target.position.z);
		}

		m_Camera = GetComponent<Camera>();
		if (m_Camera != null)
		{
			m_InitFieldOfView = m_Camera.fieldOfView;
		}
	}

	void OnEnable()
	{
		MagiManageCamera.Single.SetMainCamera(transform.gameObject);
	}
	
	public void SetTo(Camera a_camera)
	{
		transform.position = a_camera.transform.position;
	}

	public void BlendTo(Camera a_camera)
	{
		m_BlendCamera = a_camera;
	}
	
	public void Start()
	{
		transform.parent = null;
		m_Camera.fieldOfView = m_InitFieldOfView;
	}

	public void ResetCamera()
	{
		m_Camera.fieldOfView = m_InitFieldOfView;
	}

	void Update()
	{
		// Once BlendTo is called, this branch runs every frame, because nothing here clears
		// m_BlendCamera.
		if (m_BlendCamera != null)
		{
			Vector3 lNewPos = Vector3.SmoothDamp(transform.position, m_BlendCamera.transform.position, ref m_CurrentVelocity, damping);
			transform.position = lNewPos;
		}
		else
		{
			if (target != null)
			{
				m_LastTargetPosition = target.position;
			}
			Vector3 lTargetAttractor = m_LastTargetPosition;

			MagiCameraZone lCurrentZone = MagiCameraZone.getCurrent();
			if (lCurrentZone != null && lCurrentZone.m_target != null)
			{
				lTargetAttractor = lCurrentZone.m_target.transform.position;
			}

			// With no zone target the attractor equals the target, so lDist is 0 and the
			// look-ahead decays. For target x=5 and zone target x=2, lDist=3 and the look-ahead
			// becomes +3 with factor 3.
			float lDist = m_LastTargetPosition.x - lTargetAttractor.x;
			bool lUpdateLookAheadTarget = Mathf.Abs(lDist) > lookAheadMoveThreshold;

			if (lUpdateLookAheadTarget)
			{
				m_LookAheadDist = lookAheadFactor * Vector3.right * Mathf.Sign(lDist);
			}
			else
			{
				m_LookAheadDist = Vector3.MoveTowards(m_LookAheadDist, Vector3.zero, Time.deltaTime * lookAheadReturnSpeed);
			}

			Vector3 lAheadTargetPos = lTargetAttractor + m_LookAheadDist + Vector3.forward * m_OffsetZ;
			Vector3 lNewPos = Vector3.SmoothDamp(transform.position, lAheadTargetPos, ref m_CurrentVelocity, damping);

			// With no current board the camera does not move. Otherwise a move must stay above
			// CameraLowerPosition or go up, and must stay left of CameraRightPosition, go left, or
			// have the lock off.
			if (MagiBoard.GetCurrent())
			{
				if (lNewPos.y > MagiBoard.GetCurrent().CameraLowerPosition
				 || transform.position.y < lNewPos.y)
				{
					if (lNewPos.x < MagiBoard.GetCurrent().CameraRightPosition || (transform.position.x > lNewPos.x || MagiBoard.GetCurrent().lockCameraRight == false))
					{
						transform.position = lNewPos;
					}
				}
			}

			if (m_Camera != null)
			{
				float lZoomFactor = 1f;
				if (lCurrentZone != null && lCurrentZone.m_UseZoom)
				{
					lZoomFactor = lCurrentZone.GetCurrentZoom(lTargetAttractor);
				}
				float lNewFieldOfView = m_InitFieldOfView * lZoomFactor;
				m_Camera.fieldOfView = lNewFieldOfView;
			}
		}
	}

	

}
