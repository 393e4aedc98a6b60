/*
 * Marks a candidate teleport exit valid only when no trigger overlaps it and no power zone or
 * teleport gate lies within its collider radius. It also toggles the valid or invalid visual to
 * match.
 */
using UnityEngine;

public class MagiTeleportOutputTester : MonoBehaviour
{
	public GameObject VisualValid;
	public GameObject VisualInvalid;

	private int mHasCollision = 0;
	private bool mHasPaint = false;
	private bool mHasTpGate = false;
	private CircleCollider2D mCircleCollider;
	ParticleSystem[] particle;

	public bool IsValid
	{
		get
		{
			return mHasCollision == 0 &&
				!mHasPaint &&
				!mHasTpGate;
		}
	}

	private void Start()
	{
		particle = GameActions.GetComponentsHierarchy<ParticleSystem>(transform);
		ResetTester();
		mCircleCollider = GetComponent<CircleCollider2D>();
	}

	public void ResetTester()
	{
		if (particle != null)
			foreach (ParticleSystem part in particle)
			{
				part.Clear();
			}
		mHasCollision = 0;
		mHasPaint = false;
		mHasTpGate = false;
	}

	void Update()
	{
		mHasPaint = MagiPowerZone.GetPaintedPowerZoneAt(transform.position, mCircleCollider.radius, null) != null;
		mHasTpGate = MagiTeleportGate.GetTeleportGateAt(transform.position, mCircleCollider.radius) != null;

		if (VisualValid != null)
		{
			VisualValid.SetActive(IsValid);
		}
		if (VisualInvalid != null)
		{
			VisualInvalid.SetActive(!IsValid);
		}
	}

	void FixedUpdate()
	{
		// The count is cleared at each physics step and refilled by OnTriggerStay2D once per
		// overlapping collider, so Update sees the overlaps from the last step.
		mHasCollision = 0;
	}

	void OnTriggerStay2D(Collider2D other)
	{
		mHasCollision++;
	}  
}
