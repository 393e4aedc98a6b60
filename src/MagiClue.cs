/*
 * Marks a clue shown on a board. Awake records its scene, its enclosing MagiBoard and its own
 * name, and Start reveals the sprite when a save holds an equal record among its discovered clues.
 */
using UnityEngine;

public class MagiClue : MonoBehaviour
{
    [System.Serializable]
    public class ClueData
    {
        public string LevelName;
        public string BoardName;
        public string ClueName;

        public ClueData(string a_levelName, string a_boardName, string a_clueName)
        {
            LevelName = a_levelName;
            BoardName = a_boardName;
            ClueName = a_clueName;
        }

        /// <summary>
        /// Matches on all three names, so same-named clues on different boards or levels stay
        /// distinct.
        /// </summary>
        public bool Equals(ClueData a)
        {
            return BoardName == a.BoardName && LevelName == a.LevelName && ClueName == a.ClueName;
        }
    }

    ClueData m_Data;
    public ClueData Data
    {
        get
        {
            return m_Data;
        }
    }

    private void Awake()
    {
        // Only clues under a MagiBoard get a record; others keep m_Data null.
        if(transform.GetComponentInParent<MagiBoard>() != null)
            m_Data = new ClueData(transform.gameObject.scene.name, transform.GetComponentInParent<MagiBoard>().gameObject.name, transform.gameObject.name);

    }

    private void Start()
    {
        if (MagiSave.IsSaveExist())
        {
            var listClues = MagiSave.Single.GameData.CollectiblesData.ClueDiscovered;
            foreach (ClueData clue in listClues)
            {
                if(clue.Equals(m_Data))
                {
                    transform.GetComponent<SpriteRenderer>().enabled = true;
                }
            }
        }
    }
}
