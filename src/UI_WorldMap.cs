/*
 * Button handlers for the world-map screen: they find the character tagged Player and apply
 * unlock, completion or bonus changes to its current waypoint, save and return to the main menu,
 * or delete saves.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_WorldMap : MonoBehaviour
{
	#region Variables
	private GameObject m_Player;
	private MagiWorldMapCharacter m_ScriptPlayer;
	#endregion

	#region Functions
	private void Awake()
	{
		m_Player = GameObject.FindGameObjectWithTag("Player");
		if (!m_Player)
		{
			Debug.Log("There is no object with the tag \"Player\" in the scene");
			return;
		}
		m_ScriptPlayer = m_Player.GetComponent<MagiWorldMapCharacter>();
	}

	/// <summary>
	/// Re-runs Awake when the character script is missing; connections are refreshed after the
	/// unlock.
	/// </summary>
	public void UnlockNextWaypoints()
	{
		if (m_ScriptPlayer == null)
        {
			Awake();
        }
		m_ScriptPlayer.CurrentWaypoint.UnlockWaypoint();
		m_ScriptPlayer.CurrentWaypoint.ManageConnections();
	}

    public void CompletWaypoint()
    {
        if (m_ScriptPlayer == null)
        {
            Awake();
        }
        m_ScriptPlayer.CurrentWaypoint.CompletWaypoint();
    }

    public void UnlockBonusWaypoints()
	{
		if (m_ScriptPlayer == null)
		{
			Awake();
		}
		m_ScriptPlayer.CurrentWaypoint.UnlockBonus();
		m_ScriptPlayer.CurrentWaypoint.ManageConnections();
	}

	/// <summary>
	/// The slot is saved before the main menu loads with no camera transition.
	/// </summary>
	public void SetActiveMenuInGame(bool a_IsToActivate)
    {
		// SAVE IN THE GAMEDATA THE LEVEL THAT WE CAME FROM
		MagiSave.Single.SaveSlot();

		MagiManageLevels.Single.LoadScene(MagiLevelState.MainMenu, TransitionCamera.ETransition.None);
	}

	public void DeleteSaves()
    {
		MagiUtils.DeleteAllGameSaves();
    }
	#endregion
}
