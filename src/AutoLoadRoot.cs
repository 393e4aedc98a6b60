using UnityEngine;

/// <summary>
/// Put in a level scene that is opened on its own (without going through the world map). Its
/// presence tells MagiManageLevels that the level is already there, so it starts in state Level
/// instead of loading its start scene.
/// </summary>
public class AutoLoadRoot : MonoBehaviour
{
	// Found on demand: MagiManageLevels asks in its own Awake, which may run before this one's.
	public static AutoLoadRoot Single
	{
		get
		{
			if (m_Single == null)
			{
				m_Single = FindObjectOfType<AutoLoadRoot>();
			}
			return m_Single;
		}
	}

	private void Awake()
	{
		m_Single = this;
	}

	private void OnDestroy()
	{
		if (m_Single == this)
		{
			m_Single = null;
		}
	}

	private static AutoLoadRoot m_Single;
}
