/*
 * Tracks the camera zones the hero is inside, in a static list with the most recently entered zone
 * at the front; getCurrent returns that front zone. MagiCamera uses the zone's target as its
 * attractor and, when m_UseZoom is set, the zoom curve for the field of view.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[ExecuteInEditMode]
public class MagiCameraZone : MagiMono
{
	public GameObject m_target = null;
	public bool m_UseZoom = false;
	public Color m_gizmoColor = new Color(1f, 0.8f, 0.4f, 1f);
	[Tooltip("factor applied to camera field of view:\n"
		+ "1 for default zoom\n"
		+ "<1 for zoom in (smaller field of view)\n"
		+ ">1 for zoom out (greater field of view)")]
	public AnimationCurve m_Zoom = new AnimationCurve();

	private BoxCollider2D m_BoxCollider2D = null;
	private static List<MagiCameraZone> m_activeZones = new List<MagiCameraZone>();

	protected override void Init()
	{
		base.Init();
		m_BoxCollider2D = GetComponent<BoxCollider2D>();
	}

	protected override void Setup()
	{
		base.Setup();
		// Every zone's Setup clears the shared list, which happens in each Awake and each level
		// reset.
		m_activeZones.Clear();
	}

	protected override void Pause() {}
	protected override void UnPause() {}

	protected override void OnDestroy()
	{
		m_activeZones.RemoveAll(delegate( MagiCameraZone zone ) {
			return zone == this;
		});
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.gameObject == MagiHero.Single.gameObject)
		{
			// Entering pushes this zone to the front; leaving removes every entry of it.
			m_activeZones.Insert(0, this);
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if(other.gameObject == MagiHero.Single.gameObject)
		{
			m_activeZones.RemoveAll( delegate( MagiCameraZone zone ) {
				return zone == this;
			});
		}
	}

	void OnCollisionEnter2D( Collision2D a_collision )
	{
	}

	public float GetCurrentZoom(Vector3 a_worldCamPos)
	{
		if(m_BoxCollider2D == null)
		{
			return 1f;
		}
		
		Vector3 lLocalCamPos = transform.InverseTransformPoint(a_worldCamPos);
		// Maps the point's local x across the box width to 0..1: with size.x 10, offset 0 and
		// local x 2.5, that gives 0.25+0.5=0.75. Points outside the box clamp to 0 or 1.
		float lNormPosX = (lLocalCamPos.x - m_BoxCollider2D.offset.x)/m_BoxCollider2D.size.x;
		float lRelPosX = Mathf.Clamp01(lNormPosX + 0.5f);
		return m_Zoom.Evaluate(lRelPosX);
	}

	public static MagiCameraZone getCurrent()
	{
		if(m_activeZones.Count == 0)
		{
			return null;
		}

		return m_activeZones[0];
	}
}
