/*
 * Bobs the object along a sine wave around its starting height and spins it about Y, with bob
 * speed, height and spin rate randomized per instance.
 */
using UnityEngine;

public class FloatingCrystals : MonoBehaviour
{
	float originalY;
	float floatStrength;
	float speed;
	float rotationSpeed;
	// Use this for initialization
	void Start()
	{
		rotationSpeed = Random.Range(0.1f, 1f);
		speed = Random.Range(0.1f, 1f);
		floatStrength = Random.Range(2f, 10f);
		originalY = transform.position.y;
	}

	// Update is called once per frame
	void FixedUpdate()
	{
		transform.position = new Vector3(transform.position.x, originalY + ((Mathf.Sin(Time.time * speed)) * floatStrength),
			transform.position.z);

		transform.Rotate(0, rotationSpeed, 0);

	}
}
