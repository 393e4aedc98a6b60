using UnityEngine;

public class Collectibles : MonoBehaviour
{
	public GameObject memoryCubeExplosion;
	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// Sent when an incoming collider makes contact with this object's
	/// collider (2D physics only).
	/// </summary>
	/// <param name="coll">The Collision2D data associated with this collision.</param>
	void OnCollisionEnter2D(Collision2D coll)
	{
		// Only a solid collision (not a trigger) with a "Player"-tagged object collects. The
		// effect is spawned at this position before Destroy.
		if (coll.gameObject.tag == "Player")
		{
            Instantiate(memoryCubeExplosion, gameObject.transform.position, transform.rotation);
            Destroy(gameObject);

			Debug.Log("collect");
		}

		
	}
	
}
