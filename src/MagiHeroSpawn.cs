/*
 * Marks where a board places the hero and which way it faces.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MagiHeroSpawn : MonoBehaviour 
{
	public Color m_EditionColor;
	public bool lookRight = true;

	private BoxCollider2D m_Collider = null;
}
