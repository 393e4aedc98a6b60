using UnityEngine;

public class BreakCollider : MagiMono
{
	public GameObject other;
	public GameObject FxExplosion;

	/// <summary>
	/// Each Setup re-enables other.
	/// </summary>
	protected override void Setup()
	{
		// SETUP
		base.Setup();

		// ACTIVATE CHILDREN
		other.SetActive(true);
	}

	/// <summary>
	/// Sent when another object enters a trigger collider attached to this
	/// object (2D physics only).
	/// </summary>
	/// <param name="col">The other Collider2D involved in this trigger.</param>
	void OnTriggerEnter2D(Collider2D col)
	{
		// Only colliders tagged "Player" hide other and play the explosion.
		if (col.gameObject.tag == "Player")
		{
			other.SetActive(false);
			MagiFx.PlayFxGroup(FxExplosion);
		}
	}
}
