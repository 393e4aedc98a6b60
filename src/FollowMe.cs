using UnityEngine;

public class FollowMe : MonoBehaviour
{
	public GameObject toFollow;
	public float YoffSet;
	public float XoffSet;
	public float ZoffSet;
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

		// Copies position plus offsets each frame; rotation is not followed, and the object stays
		// put when toFollow is null.
		if (toFollow != null)
		{
			gameObject.transform.position = new Vector3(toFollow.transform.position.x + XoffSet, toFollow.transform.position.y + YoffSet, toFollow.transform.position.z + ZoffSet);
		}
	}
}
