/*
 * Each frame casts a line from the ShadowCheckStart child to ShadowCheckEnd against ground layers.
 * Where it hits decides the position, fade and scale of the ShadowSprite child.
 */
using UnityEngine;

public class MagiShadow : MonoBehaviour
{
	public float m_OffsetY;
	private SpriteRenderer m_Sprite;
	private Transform m_CheckStart;
	private Transform m_CheckEnd;
	private Vector2 m_SprteInitLocalScale = Vector2.one;
	private float m_AlphaMultiplier = 1f;

	public void SetAlphaMultiplier(float a_val)
	{
		m_AlphaMultiplier = a_val;
	}

	// Use this for initialization
	void Start ()
	{
		Transform shadow = transform.Find("ShadowSprite");
		if (shadow != null)
		{
			m_Sprite = shadow.GetComponent<SpriteRenderer>();
			m_SprteInitLocalScale = shadow.localScale;
		}

		m_CheckStart = transform.Find("ShadowCheckStart");
		m_CheckEnd = transform.Find("ShadowCheckEnd");
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_Sprite != null && m_CheckStart != null && m_CheckEnd != null)
		{
			float alpha = 0f;
			RaycastHit2D hit = Physics2D.Linecast(m_CheckStart.position, m_CheckEnd.position, MagiUtils.GetGroundLayerMask());
			if (hit.collider != null)
			{
				// A hit a quarter of the way along gives alpha 0.75 and 75% of the initial scale.
				// With no hit, alpha stays 0, which hides the sprite and shrinks it to nothing.
				alpha = 1f - hit.fraction;
				m_Sprite.transform.SetPositionY(m_OffsetY +  m_CheckStart.position.y - hit.distance);
			}

			m_Sprite.color = new Color(1f, 1f, 1f, alpha * m_AlphaMultiplier);
			m_Sprite.transform.localScale = new Vector3(m_SprteInitLocalScale.x * alpha, m_SprteInitLocalScale.y * alpha, 1f);
		}
	}
}
