using UnityEngine;

public class MagiCluesManager : MonoBehaviour
{
    /// <summary>
    /// Used for test, applied when level is start directly from editor
    /// </summary>
	[Tooltip("Used for test, applied when level is start directly from editor")]
    public int m_NumberOfCluesAtStartFromEditor;

    /// <summary>
    /// GameObject with a Text Component, used to write the number of clues
    /// </summary>
    [Header("UI")]
	[Tooltip("GameObject with a Text Component, used to write the number of clues")]
    public UnityEngine.UI.Text m_TextNumberClues;

    /// <summary>
    /// Menu Pop-up activate when you want to use a clue
    /// </summary>
	[Tooltip("Menu Pop-up activate when you want to use a clue")]
    public GameObject m_MenuUseClue;

    /// <summary>
    /// Disables this component on its first frame
    /// </summary>
    private void Update()
    {
        this.enabled = false;
    }

    /// <summary>
    /// Use the clue to limit you movement
    /// </summary>
    public void UseClue()
    {
        if (m_MenuUseClue)
        {
            m_MenuUseClue.SetActive(true);
            // Pauses the game while the menu is open. Both buttons set the time scale back to 1.
            Time.timeScale = 0;
        }
        else
            Debug.LogError("There is no \"Menu Use Clue\" in \"Clue Manager\"");
    }

    /// <summary>
    /// What do you clic on Yes button
    /// </summary>
    public void Btn_YesPressed()
    {

        m_MenuUseClue.SetActive(false);

        MagiBoard board = MagiBoard.GetCurrent();
        GameObject[] clues = board.GetComponent<MagiBoard>().Clues;
        int clueNumber;
        bool isSaveExist = MagiSave.IsSaveExist();
        if(isSaveExist)
        {
            clueNumber = MagiSave.Single.GameData.CollectiblesData.NbrCollectiblesClues;
        }
        else
        {
            // Without a save, the editor test count is spent in place.
            clueNumber = m_NumberOfCluesAtStartFromEditor;
        }

        if (clueNumber > 0)
        {
            // Reveals only the first hidden clue, at a cost of one. With a save, the clue is also
            // recorded as discovered.
            foreach (GameObject clue in clues)
            {
                SpriteRenderer sprite = clue.GetComponent<SpriteRenderer>();
                if (!sprite.enabled)
                {
                    if(isSaveExist)
                    {
                        MagiSave.Single.AddClue(clue.GetComponent<MagiClue>().Data);
                    }
                    sprite.enabled = true;
                    clueNumber--;
                    break;
                }
            }
            if(isSaveExist)
            {
                // An unchanged count means every clue on the board was already visible, so nothing
                // is spent.
                if (MagiSave.Single.GameData.CollectiblesData.NbrCollectiblesClues != clueNumber)
                    MagiSave.Single.GameData.CollectiblesData.NbrCollectiblesClues = clueNumber;
                else
                    Debug.Log("There is no clue in this board");
            }
            else
            {
                if (m_NumberOfCluesAtStartFromEditor != clueNumber)
                    m_NumberOfCluesAtStartFromEditor = clueNumber;
                else
                    Debug.Log("There is no clue in this board");
            }
        }
        else
            Debug.Log("You have no clue available");

        Time.timeScale = 1;
    }

    /// <summary>
    /// What do you clic on No button
    /// </summary>
    public void Btn_NoPressed()
    {
        m_MenuUseClue.SetActive(false);
        Time.timeScale = 1;
    }
}
