/*
 * Trigger at the end of a board: when the hero enters while the parent board is current, it
 * activates NextBoard, notifies the painter and the collectibles, and plays its sound.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[ExecuteInEditMode]
public class MagiBoardEnd : MonoBehaviour
{
	public MagiBoard NextBoard;
	public Color m_EditionColor;
	private BoxCollider2D m_Collider = null;
	private MagiBoard m_Board;

	void Awake()
	{
		m_Collider = GetComponent<BoxCollider2D>();
		// The parent is expected to carry the MagiBoard that this end belongs to.
		m_Board = transform.parent.GetComponent<MagiBoard>();
	}

	void OnDrawGizmos()
	{
		if (m_Collider != null)
		{
			Gizmos.color = m_EditionColor;
			MagiUtils.DrawBoxCollider2D(m_Collider, transform.position);
			// The matrix is set after the outline is drawn, so only the filled cube uses the local
			// transform.
			Gizmos.matrix = transform.localToWorldMatrix;

			Gizmos.DrawCube(new Vector3(m_Collider.offset.x, m_Collider.offset.y, 0f),
				new Vector3(m_Collider.size.x, m_Collider.size.y, 0f));
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if(NextBoard != null)
		{
			MagiBoard lCurrent = MagiBoard.GetCurrent();
			if(lCurrent == m_Board
				&& other.gameObject == MagiHero.Single.gameObject)
			{
				NextBoard.ActivateBoard(true);
				MagiPainter2.ActivateNewBoard();
				MagiCollectibles.LockCollectibles();
				GetComponent<AudioSource>().Play();
			}
		}
	}
}
