using UnityEngine;

/// <summary>
/// Special class to create door with animator 
/// </summary>
public class MagiWaypointScriptDoor : MagiWaypointScript
{
    //door uniquement
    [Header("Specials door")]
    /// <summary>
    /// name of the trigger to open door
    /// </summary>
    public string openingTrigger;

    /// <summary>
    /// reference of the animator
    /// </summary>
    public Animator animator;

    /// <summary>
    /// Define is the door is open current
    /// </summary>
    public bool isOpen;

    /// <summary>
    /// Number of cubes to unlock the next world
    /// </summary>
    public int m_NbrOfCubesToUnlock;

    public TextMesh textCoast;

    protected override void Awake()
    {
        base.Awake();

        // The cost text is set once here; changing m_NbrOfCubesToUnlock later does not refresh it.
        textCoast.text = m_NbrOfCubesToUnlock.ToString();

        // If we are waking in a already open door we open the door
        if (isOpen)
        {
            // This runs in Awake, before any Start, so it relies on UnlockWaypoint fetching the
            // related script itself.
            ForcedUnlockDoor();
        }
    }

    void Update()
    {
        // While the door is open, this hides the cost text every frame, whatever turned it on.
        if (isOpen && textCoast.gameObject.activeSelf)
        {
            textCoast.gameObject.SetActive(false);
        }
    }

    public override void OnPlayerArrived()
    {
        // The cost is shown only while the door is closed and its own level is complete.
        if (!isOpen && m_IsComplet)
        {
            textCoast.gameObject.SetActive(true);
        }
    }

    public override void OnPlayerLeaved()
    {
        if (textCoast.gameObject.activeInHierarchy)
        {
            textCoast.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// open the door if we match enough complets waypoint
    /// </summary>
    public void UnlockDoor()
    {
        //au cas ou debug
        if (MagiSave.Single == null && !isOpen && m_IsComplet)
        {
            // With no save, the door opens without recording anything. Because isOpen is then
            // true, the block below is skipped.
            animator.SetTrigger(openingTrigger + "_");
            animator.SetBool(openingTrigger, true);
            isOpen = true;
            ManageMaterials();
        }

        if (!isOpen && MagiSave.Single != null)
        {
            //Open the door
            animator.SetTrigger(openingTrigger + "_");
            animator.SetBool(openingTrigger, true);
            textCoast.gameObject.SetActive(false);
            MagiSave.Single.GameData.WorldMapData.UnlockedWorldBlock.Add(m_SceneToLoad);
            
            Observer.Notify(Observer.AchievementTrigger.OpenDoor, m_SceneToLoad);

            isOpen = true;
        }

        ManageMaterials();
    }

    /// <summary>
    /// The cubes are spent only if enough are held. Example: 12 held at a cost of 10 leaves 2 and
    /// returns true; 8 held leaves 8 and returns false.
    /// </summary>
    public bool ProcessCubeBuy ()
    {
        if(MagiSave.Single.GameData.CollectiblesData.NbrCollectiblesCubes >= m_NbrOfCubesToUnlock)
        {
            MagiSave.Single.GameData.CollectiblesData.NbrCollectiblesCubes -= m_NbrOfCubesToUnlock;
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// This function should be called only for debug purpose or for a ingame cheat
    /// </summary>
    public void ForcedUnlockDoor()
    {
        animator.SetBool(openingTrigger, true);
        isOpen = true;

        //Unlock(bonus) the next waypoint
        UnlockWaypoint();
        UnlockBonus();

        ManageConnections();
        ManageMaterials();
    }

    public void OpenDoor()
    {
        // Plays the "Tower_Open" state directly. It sets no trigger, writes nothing to the save,
        // and unlocks nothing.
        animator.Play("Tower_Open");
        isOpen = true;
    }

    protected override void SynchCameraAnimation()
    {
        UnlockDoor();
    }
}
