using UnityEngine;

public class Flicker : MonoBehaviour
{
	Color tempcolor;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		// A new alpha between 0.5 and 1 each frame, so the flicker rate follows the frame rate.
		Color tempColor = gameObject.GetComponent<SpriteRenderer>().color;
		tempColor.a = Random.Range(0.5f, 1.0f);
		gameObject.GetComponent<SpriteRenderer>().color = tempColor;
	}
}
