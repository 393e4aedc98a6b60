using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Class who manage the world map
/// </summary>
public class MagiWorldManager : MonoBehaviour
{

    /// <summary>
    /// SINGLETON (only runtime usage)
    /// </summary>
    private static MagiWorldManager _instance;

    /// <summary>
    /// Local reference of world map player
    /// </summary>
    public MagiWorldMapCharacter m_Player;

    /// <summary>
    /// Reference of the waypoints
    /// </summary>
    [NonSerialized]
    public MagiWaypointScript[] waypoints;

    /// <summary>
    /// Reference of the doors
    /// </summary>
    [NonSerialized]
    public MagiWaypointScriptDoor[] walls;

    /// <summary>
    /// The saved data at savestart
    /// </summary>
    private static WorldData datas = null;

   /// <summary>
    /// Use by the debug component to allow overwrite on the curt level
    /// </summary>
    private static Dictionary<string,string> _dataOverwritte;

    /// <summary>
    /// The singleton (only runtime usage)
    /// </summary>
    public static MagiWorldManager instance
    {
        get
        {
            return _instance;
        }
    }

	void Awake ()
    {
        // The last Awake wins. OnDestroy clears the reference, so instance is null between loads
        // of the map scene.
        _instance = this;
	}
   
	void Start ()
    {
        // Get walls & waypoint from children of the current waypoint
        walls = GameActions.GetComponentsHierarchy<MagiWaypointScriptDoor>(this.transform);
        // Doors are also MagiWaypointScript, so each door appears in both arrays.
        waypoints = GameActions.GetComponentsHierarchy<MagiWaypointScript>(this.transform);
        
        LoadWorldMap();
	}

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// On loading of gameplayug the world map
    /// </summary>
    public void LoadWorldMap()
    {
        _dataOverwritte = new Dictionary<string, string>();
        // datas is static and survives scene loads. A change of save slot clears the last finished
        // level and the pending cubes, so they are not applied to the wrong slot.
        if (datas == null)
        {
            datas = new WorldData();
        }

        if (datas.slot != MagiSave.Single.m_SaveSlotNbr)
        {
            datas.Reset();
        }

        MagiWorldMapCharacter.single.Init();


        // Stored after the check above, so the next load compares against this slot.
        datas.slot = MagiSave.Single.m_SaveSlotNbr;
        // Lecture de la sauvegarde

        for (int i = 0; i < waypoints.Length; i++)
        {
            //Init start waypoint
            if (MagiSave.Single.GameData.WorldMapData.CurrentWaypoint == waypoints[i].m_SceneToLoad && m_Player)
            {
                m_Player.StartWaypoint = waypoints[i];
            }

            //Init unlock waypoints
            foreach (string unlockedWaypoint in MagiSave.Single.GameData.WorldMapData.UnlockedWaypoints)
            {
                if (waypoints[i].m_SceneToLoad == unlockedWaypoint)
                {
                    waypoints[i].Unlock();
                }
            }

            //Init complet waypoints
            foreach (string completWaypoint in MagiSave.Single.GameData.WorldMapData.CompletWaypoints)
            {
                if (waypoints[i].m_SceneToLoad == completWaypoint)
                {
                    waypoints[i].Complet();
                }
            }

            //Init doors
            if (waypoints[i] as MagiWaypointScriptDoor != null)
            {
                foreach (string openDoor in MagiSave.Single.GameData.WorldMapData.UnlockedWorldBlock)
                {
                    if (waypoints[i].m_SceneToLoad == openDoor)
                    {
                        ((MagiWaypointScriptDoor)waypoints[i]).OpenDoor();
                    }
                }
            }
        }

        // Next step of waypoints initialisation (local parameters)
        bool firstone = false;
        for (int i = 0; i < waypoints.Length; i++)
        {
            if (!string.IsNullOrEmpty(WorldData.levelFinished))
            {
                // Skipped when the level was already complete, so replaying a finished level
                // triggers no completion. StartCoroutine runs DelayCameraAnimation up to its first
                // yield, so the unlocks and a door's UnlockDoor happen before ProcessCubeBuy.
                if (WorldData.levelFinished == waypoints[i].m_SceneToLoad && !waypoints[i].Finished())
                {
                    // Needs m_Player.StartWaypoint, which is set only when the saved
                    // CurrentWaypoint matched a waypoint in the first loop.
                    Analytics.CustomEvent("Level Finished", new Dictionary<string, object>
                    {
                        { WorldData.levelFinished, m_Player.StartWaypoint.name },
                    });

                    //On SavePoint
                    waypoints[i].WhenLevelIsFinish();

                    if (waypoints[i] as MagiWaypointScriptDoor)
                    {
                        ((MagiWaypointScriptDoor)waypoints[i]).ProcessCubeBuy();
                    }
                }
                // Runs once per load whenever levelFinished is non-empty, even for a replayed
                // level. This method does not clear levelFinished.
                if (!firstone)
                {
                    firstone = true;
                    RateMeDispatcher.LevelFinished();
                }
            }
        }

        // Manage derived states (line, unlocks...)
        for (int i = 0; i < waypoints.Length; i++)
        {
            // Runs after the save state is applied, so materials and lines reflect it.
            waypoints[i].ManageConnections();
        }

        // In case the player has no initial spawn (First time we play for instance)
        if (m_Player && waypoints != null && m_Player.StartWaypoint == null && waypoints.Length > 0)
        {
            // Falls back to the first waypoint found in the hierarchy.
            m_Player.StartWaypoint = waypoints[0];
        }

        // We push the data from the last level to the save
        if (WorldData.cubes != null)
        {
            // WorldData.cubes is left set after this. It changes only through SetCubeToRegister or
            // a slot change.
            foreach (MagiCollectibles.CollectiblesData collectiblesData in WorldData.cubes)
            {
                MagiSave.Single.AddCollectibles(collectiblesData);
            }
        }

        // Requires m_Player and a non-null StartWaypoint.
        MagiSave.Single.GameData.WorldMapData.CurrentWaypoint = m_Player.StartWaypoint.m_SceneToLoad;

        // Save the unlock
        MagiSave.Single.SaveSlot();
    }

    /// <summary>
    /// Used in debug mode to open all waypoints
    /// </summary>
    public void OpenAllWaypoint()
    {
        for (int i = 0; i < waypoints.Length; i++)
        {
            if (waypoints[i] as MagiWaypointScriptDoor != null)
            {
                ((MagiWaypointScriptDoor)waypoints[i]).ForcedUnlockDoor();
            }
            else
            {
                waypoints[i].Unlock();
                waypoints[i].ManageConnections();
            }
        }
    }

    /// <summary>
    /// Used in debug mode to open the next door
    /// </summary>
    public void OpenNextDoor()
    {
        // The current waypoint's m_MusicNumber is used as an index into walls; a value outside the
        // array throws.
        int next = m_Player.CurrentWaypoint.m_MusicNumber; 
        if (walls[next])
        {
            walls[next].ForcedUnlockDoor();
            MagiSave.Single.GameData.WorldMapData.UnlockedWorldBlock.Add(walls[next].m_SceneToLoad);
        }
    }

    private class WorldData
    {
        public int slot = -1;
        public static string levelFinished = string.Empty;
        public static MagiCollectibles.CollectiblesData[] cubes;

        public void Reset()
        {
            // The first Reset, while slot is still -1, keeps levelFinished and cubes, so data set
            // before the first map load survives it.
            if (slot == -1)
                return;

            levelFinished = string.Empty;
            cubes = null;
        }
    }

    /// <summary>
    /// Used by the debug component to override the current data for the game
    /// </summary>
    /// <param name="dataToApply"> New info </param>
    /// <param name="dataToTest"> The info about which the new one should be applied </param>
    public static void SetDatasoverwrite(string dataToApply, string dataToTest)
    {
        if (_dataOverwritte == null)
        {
            _dataOverwritte = new Dictionary<string, string>();
        }

        // The first override registered for a key wins; later calls for the same key are ignored.
        if (!_dataOverwritte.ContainsKey(dataToTest))
        {
            _dataOverwritte.Add(dataToTest, dataToApply);
        }
    }

    public static string GetLevelNameProtection(string data)
    {
        if (_dataOverwritte == null)
        {
            _dataOverwritte = new Dictionary<string, string>();
        }

        // Overrides apply only once datas exists, that is after the first LoadWorldMap. That
        // method also replaces the dictionary, dropping earlier overrides.
        if (datas != null && _dataOverwritte.ContainsKey(data))
        {
            data = _dataOverwritte[data];
        }
        return data;
    }

    /// <summary>
    /// to set the cube infop before the call of the world map. cubes are registered form the last level to the next call of the world map
    /// </summary>
    public static void SetCubeToRegister(MagiCollectibles.CollectiblesData[] cubeDatas)
    {
        WorldData.cubes = cubeDatas;
    }

    /// <summary>
    /// Used by the debug component to override the current data for the game
    /// and set the data tat should be considered as the lastlevel finished
    /// </summary>
    public static void SetDatas(string data)
    {
        if (_dataOverwritte == null)
        {
            _dataOverwritte = new Dictionary<string, string>();
        }

        if (datas != null && _dataOverwritte.ContainsKey(data))
        {
            string dataToRemove = data;
            data = _dataOverwritte[data];
            // The override is used once and then removed; GetLevelNameProtection leaves it in
            // place.
            _dataOverwritte.Remove(dataToRemove);
        }

        // temp dirty to correct wrong name on intro, ideally this should be tools level manager to convert the real data name
        if (data == "Intro")
        {
            data = "W00_Intro";
        }

        WorldData.levelFinished = data;
    }
}
