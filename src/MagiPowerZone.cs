/*
 * Keeps every enabled zone in the static Painted list. A coroutine started on enable fades the
 * zone's sprites and particle start colours each frame: toward opaque while the hero is within
 * Radius and painting is off, and otherwise toward startAlpha. The static queries treat each zone
 * as a circle of Radius on x and y and test it against a query circle.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MagiPowerZone : MonoBehaviour
{
	/// <summary>
	/// Entries stay in the order they were enabled, so GetPowerZoneAt returns the earliest-enabled
	/// overlapping zone.
	/// </summary>
	public static List<MagiPowerZone> Painted = new List<MagiPowerZone>();

	[Range(0, 1)]
	public float fadeMin;
	public float fadeSpeed = 1f;
	public float Radius = 1f;
	public Texture m_GuiTexture;
	public MagiPower Power = MagiPower.Dash;
	public bool m_preventDelete = false;

	private bool started = false;
	private float startAlpha;
	SpriteRenderer[] sprtRen;
	ParticleSystem[] partRen;

	private void OnEnable()
	{
		sprtRen = GameActions.GetComponentsHierarchy<SpriteRenderer>(transform);
		partRen = GameActions.GetComponentsHierarchy<ParticleSystem>(transform);

		// OnDisable stops the fade coroutine and clears started, so enabling starts it again.
		if (!started)
			StartCoroutine(AlphaLerp());
		Painted.Add(this);

		ParticleSystem[] particleArr = GameActions.GetComponentsHierarchy<ParticleSystem>(transform);

		foreach (ParticleSystem particle in particleArr)
		{
			particle.Clear();
		}
	}

	private void OnDisable()
	{
		StopAllCoroutines();
		started = false;
		Painted.Remove(this);
	}

	/// <summary>
	/// Sets the resting alpha used when the hero is away; 0.2 with fadeMin 0.4 becomes 0.4. The
	/// fade coroutine resets it to 1 each time the zone is enabled.
	/// </summary>
	public void ChangeAlpha(float alpha)
	{
		startAlpha = Mathf.Clamp(alpha, fadeMin, 1);
	}

	private IEnumerator AlphaLerp()
	{
		if (started)
			yield break;
		started = true;
		bool down = false;
		startAlpha = 1f;
		while (true)
		{
			if (((Vector2)(MagiHero.Single.transform.position - transform.position)).sqrMagnitude <= Radius * Radius && !MagiPainter2.Single.IsPaintActive)
			{
				down = true;
			}
			else
			{
				down = false;
			}

			foreach (var sprt in sprtRen)
			{
				sprt.color = GetNextColor(sprt.color, down);
			}
			foreach (var part in partRen)
			{
				var main = part.main;
				Color newColor = GetNextColor(main.startColor.color, down);
				main.startColor = new ParticleSystem.MinMaxGradient(newColor);
			}
			yield return null;
		}

	}

	/// <summary>
	/// Moves alpha by deltaTime*fadeSpeed per frame. When way is true it rises to 1; otherwise it
	/// approaches startAlpha from either side and stops there. With fadeSpeed 1, a 0.02 s frame and
	/// startAlpha 0.3, alpha 0.5 becomes 0.48, and 0.29 becomes 0.3 by the clamp.
	/// </summary>
	Color GetNextColor(Color original, bool way)
	{
		Color newColor = original;
		if (way && original.a < 1f)
		{
			newColor = new Color(original.r, original.g, original.b, Mathf.Clamp(original.a + Time.deltaTime * fadeSpeed, 0, 1));
		}
		else if (!way)
		{
			if (original.a <= startAlpha)
			{
				newColor = new Color(original.r, original.g, original.b, Mathf.Clamp(original.a + Time.deltaTime * fadeSpeed, 0, startAlpha));
			}
			else
			{
				newColor = new Color(original.r, original.g, original.b, Mathf.Clamp(original.a - Time.deltaTime * fadeSpeed, startAlpha, 1));
			}
		}
		return newColor;
	}


	public static void DeleteAllPowerZone()
	{
		// Destroy takes effect at the end of the frame, so OnDisable has not yet shrunk Painted
		// while this index loop runs.
		for (int i = 0; i < Painted.Count; i++)
		{
			if (!Painted[i].m_preventDelete)
			{
				Destroy(Painted[i].gameObject);
			}
		}
	}

	/// <summary>
	/// Circles touch when the squared centre distance is at most the squared sum of their radii. A
	/// zone of radius 1 at the origin and a query of radius 0.5 at (1.5,0) give 2.25 &lt;= 2.25, so
	/// they touch. Touched zones of a_ignorePower survive and make the result true; a_removedCount
	/// is the number of other zones queued for destruction.
	/// </summary>
	public static bool DeleteAllPowerZoneAt(Vector3 a_pos, float a_radius, MagiPower a_ignorePower, out int a_removedCount)
	{
		List<MagiPowerZone> zonesToDelete = new List<MagiPowerZone>();
		bool sameTypeTouched = false;
		foreach (var power in Painted)
		{
			float x = power.transform.position.x - a_pos.x;
			float y = power.transform.position.y - a_pos.y;
			float separation = x * x + y * y;
			float combinedRadius = (power.Radius + a_radius);

			if (separation <= combinedRadius * combinedRadius)
			{
				if (power.Power == a_ignorePower)
				{
					sameTypeTouched = true;
				}
				else
				{
					zonesToDelete.Add(power);
				}
			}
		}

		foreach (MagiPowerZone deleteEntry in zonesToDelete)
		{
			Destroy(deleteEntry.gameObject);
		}

		a_removedCount = zonesToDelete.Count;
		return sameTypeTouched;
	}

	public static MagiPowerZone GetPowerZoneAt(Vector3 a_pos, float a_radius)
	{
		foreach (var power in Painted)
		{
			float x = power.transform.position.x - a_pos.x;
			float y = power.transform.position.y - a_pos.y;
			float separation = x * x + y * y;
			float combinedRadius = (power.Radius + a_radius);
			if (separation <= combinedRadius * combinedRadius)
			{
				return power;
			}
		}

		return null;
	}

	public static MagiPowerZone GetPaintedPowerZoneAt(Vector3 a_pos, float a_radius, MagiPowerZone a_ignore)
	{
		foreach (MagiPowerZone power in Painted)
		{
			if (power != a_ignore)
			{
				float x = power.transform.position.x - a_pos.x;
				float y = power.transform.position.y - a_pos.y;
				float separation = x * x + y * y;
				float combinedRadius = (power.Radius + a_radius);
				if (separation <= combinedRadius * combinedRadius)
				{
					return power;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Zones with m_preventDelete are left out of the count.
	/// </summary>
	public static int GetPowerQt(MagiPower a_lookingPower)
	{
		int count = 0;
		foreach (var power in Painted)
		{
			if (power.Power == a_lookingPower && !power.m_preventDelete)
				count++;
		}

		return count;
	}

	public static MagiPower GetPowerAt(Vector3 pos, float radius)
	{
		var powerZone = GetPowerZoneAt(pos, radius);
		if (powerZone != null)
		{
			return powerZone.Power;
		}
		return MagiPower.None;
	}
}
