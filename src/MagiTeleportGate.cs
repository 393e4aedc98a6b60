/*
 * Registers each enabled gate in the static All list for radius lookups, and tells MagiHero which
 * gate it overlaps through trigger enter and exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class MagiTeleportGate : MonoBehaviour
{
	private bool mHeroInside = false;
	private MagiTeleportGate mOutputGate = null;

	public float Radius = 3f;
	public static List<MagiTeleportGate> All = new List<MagiTeleportGate>();

	public MagiTeleportGate OutputGate
	{
		get { return mOutputGate; }
	}
	public void SetOutputGate(MagiTeleportGate gate)
	{
		mOutputGate = gate;
	}

	/// <summary>
	/// Returns the first gate in All whose Radius circle overlaps the query circle.
	/// </summary>
	public static MagiTeleportGate GetTeleportGateAt(Vector3 pos, float radius)
	{
		foreach (var gate in All)
		{
			float x = gate.transform.position.x - pos.x;
			float y = gate.transform.position.y - pos.y;
			float separation = x * x + y * y;
			float combinedRadius = (gate.Radius + radius);
			if (separation <= combinedRadius * combinedRadius)
			{
				return gate;
			}
		}

		return null;
	}

	private void OnEnable()
	{
		All.Add(this);
	}

	private void OnDisable()
	{
		All.Remove(this);
	}

	private void Start()
	{
		mHeroInside = false;
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.gameObject == MagiHero.Single.gameObject)
		{
			MagiHero.Single.SetCurrentOverlappedTeleportGate(this);
			mHeroInside = true;
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (other.gameObject == MagiHero.Single.gameObject)
		{
			// Clears the hero's gate only if it is still this one, so leaving one of two
			// overlapping gates does not erase the other.
			if (MagiHero.Single.CurrentOverlappedTeleportGate == this)
			{
				MagiHero.Single.SetCurrentOverlappedTeleportGate(null);
			}
			mHeroInside = false;
		}
	}

	private void OnDestroy()
	{
		All.Remove(this);
	}

	public void Kill()
	{
		if (gameObject)
		{
			Destroy(mOutputGate.gameObject);
			Destroy(gameObject);
			// Destroy is deferred to the end of the frame, so calling OnDestroy here removes the
			// gate from All at once, which lets the loop in KillThemAll move on.
			OnDestroy();
		}
	}

	public static void KillThemAll()
	{
		if (All != null)
		{
			while (All.Count > 0)
			{
				All[0].Kill();
			}
		}
	}
}
