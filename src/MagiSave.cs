using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class used to save everything needed in the game Magi<br/>
/// 
/// Handle save and load of everything
/// </summary>
public class MagiSave : MonoBehaviour
{
    /// <summary>
    /// Only the first MagiSave to run Awake becomes Single; later instances still work but cannot
    /// be reached through it.
    /// </summary>
    static MagiSave m_Single = null;
    public static MagiSave Single
    {
        get { return m_Single; }
    }

    #region save data class
    /// <summary>
    /// All the save data related to the collectibles
    /// </summary>
    [System.Serializable]
    public class CollectiblesSaveData
    {
        public int NbrEnemiesKill; // Number of enemies killed in the game, not used right now
        public int NbrCollectiblesCubes; // Number of collectibles cubes picked in the game
        public int NbrCollectiblesClues; // Number of Collectibles clues picked in the game
        public int CollectiblesCluesUsed; // Number of Collectibles Clues used in the game  

        //Savinng the collectibles obtain
        public List<MagiCollectibles.CollectiblesData> CollectiblesGathered = new List<MagiCollectibles.CollectiblesData>();
        public List<MagiClue.ClueData> ClueDiscovered = new List<MagiClue.ClueData>();
    }

    [System.Serializable]
    public class SoundOptionData
    {
        public float SoundVolume = 1;
        public float SFXVolume = 1;


        public SoundOptionData()
        {
            SoundVolume = 1;
            SFXVolume = 1;
        }
    }

    [System.Serializable]
    public class AchievementData
    {
        public List<string> AchievementDone = new List<string>();
    }
    

    [System.Serializable]
    public class GraphicOptionData
    {
        public int QualityLevel = 0; // Current quality level
        public int ResolutionWidth = 0;
        public int ResolutionHeight = 0;
        public bool isFullScreen;
        public float sensibilityPad = 0.5f;
    }

    [System.Serializable]
    public class WorldMapData
    {
        public string CurrentWaypoint;
        public List<string> UnlockedWaypoints = new List<string>();
        public List<string> CompletWaypoints = new List<string>();
        public List<string> UnlockedWorldBlock = new List<string>();
    }

    /// <summary>
    /// All the data we need to save for the game Magi
    /// </summary>
    [System.Serializable]
    public class SlotData
    {
        public int SlotNbr = 0;
        public float TimePlayed = 0;

        public WorldMapData WorldMapData = new WorldMapData();
        public CollectiblesSaveData CollectiblesData = new CollectiblesSaveData();
    }

    [System.Serializable]
    public class ConfigData
    {
        public SoundOptionData SoundData = new SoundOptionData();
        public GraphicOptionData GraphicData = new GraphicOptionData();
    }

    #endregion
    private const string m_NameSaveSlot = "SaveSlot";
    private const string m_NameOptionSlot = "Config";
    private const string m_NameAchievementlot = "Tmp";

    SlotData m_GameData = new SlotData();
    AchievementData m_AchievementData = new AchievementData();
    [System.NonSerialized]
    [HideInInspector]
    public int m_SaveSlotNbr = -1; // Number of the slot Save
    ConfigData m_OptionsData = new ConfigData();

    private string m_SavePath; // PATH to the directory save
    MagiManageLevels m_scriptManagerLevels;

    #region accesseurs publics
    /// <summary>
    /// All the Data we need to save to make the game magi (check region save data class to know all save data)
    /// </summary>
    public SlotData GameData
    {
        get { return m_GameData; }
    }

    /// <summary>
    /// All the data our options need (sound volume, graphic quality, resolution, etc...)
    /// </summary>
    public ConfigData OptionsData
    {
        get { return m_OptionsData; }
    }

    /// <summary>
    /// All the achievement the player can achieve in the game
    /// </summary>
    public AchievementData Achievement
    {
        get { return m_AchievementData; }
    }
    #endregion

    #region monoBehaviour fncs
    /// <summary>
    ///  called for initialization, Check if there is already a version of the script active, and activate this one if not.
    ///  Initialize all important element needed for the save
    /// </summary>
    void Awake()
    {
        // A second instance does not replace the first, yet it still resets its own data below.
        if (m_Single == null)
        {
            m_Single = this;
        }

        // Slot data stays empty until LoadSlot reads a file or SetSlotNbr starts a new slot.
        m_GameData = new SlotData();
        m_OptionsData = new ConfigData();
    }

    void Start()
    {
        // LoadConfig calls MagiManageMusic.Single, so that singleton must already be set when
        // Start runs.
        LoadConfig();
        LoadAchievement();
    }


    /// <summary>
    /// All three files are written on quit. SaveSlot returns early when no slot is selected, and
    /// SaveSoundOption needs MagiManageMusic.Single to still exist.
    /// </summary>
    void OnApplicationQuit()
    {
        SaveSlot();
        SaveConfig();
        SaveAchievement();
    }

    void OnDestroy()
    {
        if (m_Single == this)
        {
            m_Single = null;
        }
    }
    #endregion

    /// <summary>
    /// Delete the slot, and all the data relative to it
    /// </summary>
    public void DeleteSave()
    {
        // The slot path is "<saves dir>/SaveSlot<n>.mbs", so slot 2 maps to SaveSlot2.mbs. Only
        // the file goes; the slot number and the in-memory data are kept.
        string save_path = MagiUtils.GetGameSavesDirectory() + "/" + m_NameSaveSlot + m_SaveSlotNbr.ToString() + ".mbs";
        if (System.IO.File.Exists(save_path))
        {
            System.IO.File.Delete(save_path);
        }
    }

    /// <summary>
    /// Guards TimerPlay so that only one loop adds play time at a time.
    /// </summary>
    bool timer = false;
    #region SaveSlot

    /// <summary>
    /// Make the timer for the gameplay playing
    /// </summary>
    public void StartTimerPlay()
    {
        StartCoroutine(TimerPlay());
    }

    /// <summary>
    /// Clears the flag and ends the running loop at once, so a StartTimerPlay in the same frame
    /// does not leave two loops running.
    /// </summary>
    public void StopTimerPlay()
    {
        timer = false;
        StopAllCoroutines();
    }

    IEnumerator TimerPlay()
    {
        // A repeated StartTimerPlay ends here, so time is never counted twice per frame.
        if (timer) yield break;

        timer = true;
        while (timer)
        {
            // Time.deltaTime is scaled time, so setting Time.timeScale to 0 stops the count.
            m_GameData.TimePlayed += Time.deltaTime;

            yield return null;
        }
    }
    #region Saving

    /// <summary>
    /// Permit to save all the data relative to the 
    /// </summary>
    public void SaveSlot()
    {
        // -1 means no slot is chosen; only SetSlotNbr or a successful LoadSlot change it.
        if (m_SaveSlotNbr < 0)
        {
            // check to not save the game if none selected
            return;
        }
        m_SavePath = MagiUtils.GetGameSavesDirectory() + "/" + m_NameSaveSlot + m_SaveSlotNbr.ToString() + ".mbs";
        SlotData slotSaveData = new SlotData();
        slotSaveData.SlotNbr = m_SaveSlotNbr;

        SaveWorldMapData(slotSaveData);
        SaveCollectiblesData(slotSaveData);
        SaveStatisticsData(slotSaveData);
        

        MagiUtils.WriteObjectToFile(m_SavePath, slotSaveData);
    }

    public void SaveWorldMapData(SlotData a_saveData)
    {
        // The same object is assigned, not a copy, so both SlotData share one WorldMapData.
        a_saveData.WorldMapData = GameData.WorldMapData;
    }

    public void SaveCollectiblesData(SlotData a_saveData)
    {
        a_saveData.CollectiblesData = GameData.CollectiblesData;
    }

    public void SaveStatisticsData(SlotData a_saveData)
    {
        a_saveData.TimePlayed = GameData.TimePlayed;
    }
    #endregion

    #region Loading

    public void LoadSlot(int a_slotNbr)
    {
        // If the file is missing, the current slot number and data stay unchanged.
        string save_path = MagiUtils.GetGameSavesDirectory() + "/" + m_NameSaveSlot + a_slotNbr.ToString() + ".mbs";
        if (System.IO.File.Exists(save_path))
        {
            m_SaveSlotNbr = a_slotNbr;
            m_SavePath = save_path;
            m_GameData = (SlotData)MagiUtils.ReadObjectFromFile(m_SavePath) ?? new SlotData();
        }
    }
    #endregion
    #endregion
    #region OptionsSave

    public void SaveConfig()
    {
        string path_config = MagiUtils.GetGameSavesDirectory() + "/" + m_NameOptionSlot + ".mbs";
        // A fresh ConfigData, so sound values come from MagiManageMusic at save time rather than
        // from m_OptionsData.
        ConfigData temp_optionsData = new ConfigData();
        SaveGraphicOption(temp_optionsData);
        SaveSoundOption(temp_optionsData);

        MagiUtils.WriteObjectToFile(path_config, temp_optionsData);
    }


    public void SaveAchievement()
    {
        // Achievements are kept in their own file, "Tmp.mbs", apart from the slots.
        string path_config = MagiUtils.GetGameSavesDirectory() + "/" + m_NameAchievementlot + ".mbs";

        MagiUtils.WriteObjectToFile(path_config, m_AchievementData);
    }

    public void SaveGraphicOption(ConfigData a_saveData)
    {
        GraphicOptionData opt = new GraphicOptionData();
        opt.ResolutionHeight        = Screen.currentResolution.height;
        opt.ResolutionWidth         = Screen.currentResolution.width;
        opt.QualityLevel            = QualitySettings.GetQualityLevel();
        opt.isFullScreen            = Screen.fullScreen;
        opt.sensibilityPad          = OptionsData.GraphicData.sensibilityPad;

        a_saveData.GraphicData = opt;

    }

    public void SaveSoundOption(ConfigData a_saveData)
    {
        // MagiManageMusic.Single must be set whenever the config is saved.
        a_saveData.SoundData.SoundVolume = MagiManageMusic.Single.MusicVolume;
        a_saveData.SoundData.SFXVolume = MagiManageMusic.Single.SFXVolume;
    }

    public void LoadConfig()
    {
        string path_config = MagiUtils.GetGameSavesDirectory() + "/" + m_NameOptionSlot + ".mbs";
        if (System.IO.File.Exists(path_config))
        {
            // A null read falls back to defaults: volumes 1, quality 0, resolution 0x0.
            m_OptionsData = (ConfigData)MagiUtils.ReadObjectFromFile(path_config) ?? new ConfigData();
            MagiManageMusic.Single.ChangeVolume(m_OptionsData.SoundData.SoundVolume, m_OptionsData.SoundData.SFXVolume);//SOUND

            ResolutionStart.Init();
            
            // A width or height of 0 means no resolution was stored. The first entry filled by
            // ResolutionStart.Init is used, so Init must run before this.
            if (m_OptionsData.GraphicData.ResolutionWidth == 0 || m_OptionsData.GraphicData.ResolutionHeight == 0)
            {
                m_OptionsData.GraphicData.ResolutionWidth   = ResolutionStart.resolutions[0].width;
                m_OptionsData.GraphicData.ResolutionHeight  = ResolutionStart.resolutions[0].height;
            }
            
            // vSync is turned off because Unity ignores targetFrameRate while vSyncCount is
            // nonzero. The 30 fps cap is only set when a config file exists.
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 30;
            ResolutionStart.SetResolutionIndex();
           
        }
        else
        {
            // With no config file, volumes are set to full and the resolution is left to
            // ResolutionStart.Init.
            Debug.LogFormat(this, "[MagiSave LoadConfig] Can't load game, can't find file {0}", path_config);
            ResolutionStart.Init();
            MagiManageMusic.Single.ChangeVolume(1,1);//SOUND
            OptionsData.SoundData.SFXVolume = 1;
            OptionsData.SoundData.SoundVolume = 1;
        }
    }

    public void LoadAchievement()
    {
        string path_config = MagiUtils.GetGameSavesDirectory() + "/" + m_NameAchievementlot + ".mbs";
        if (System.IO.File.Exists(path_config))
        {
            // If the file is missing, the empty AchievementData from the field initializer stays;
            // a null read or a null list is replaced with an empty one.
            m_AchievementData = (AchievementData)MagiUtils.ReadObjectFromFile(path_config);
            if (m_AchievementData == null || m_AchievementData.AchievementDone == null)
                m_AchievementData = new AchievementData();


        }
    }
    #endregion

    #region Misc Fncs

    /// <summary>
    /// Static, so it can be called before any MagiSave exists. Free only means no file with that
    /// number exists.
    /// </summary>
    public static bool IsSlotFree(int a_slotNbr)
    {
        string path_config = MagiUtils.GetGameSavesDirectory() + "/" + m_NameSaveSlot + a_slotNbr.ToString() + ".mbs";
        if (System.IO.File.Exists(path_config))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Starts a blank slot in memory only; an existing file with this number is overwritten on the
    /// next SaveSlot.
    /// </summary>
    public void SetSlotNbr(int a_nbr)
    {
        m_GameData = new SlotData();
        m_SaveSlotNbr = a_nbr;
    }
    #endregion

    public void AddCollectibles(MagiCollectibles.CollectiblesData a_collectiblesData)
    {
        // Duplicates are matched on CubeName, LevelName and Type together; a repeat pickup changes
        // neither the list nor the counters.
        if (m_GameData.CollectiblesData.CollectiblesGathered.Find(x => x.CubeName == a_collectiblesData.CubeName && x.LevelName == a_collectiblesData.LevelName && x.Type == a_collectiblesData.Type) != null)
        {
            return;
        }

        // Other types are stored in the list but are not counted.
        if (a_collectiblesData.Type == MagiCollectibles.MagiCollectiblesType.Cube)
        {
            m_GameData.CollectiblesData.NbrCollectiblesCubes++;
        }
        else if (a_collectiblesData.Type == MagiCollectibles.MagiCollectiblesType.Clue)
        {
            m_GameData.CollectiblesData.NbrCollectiblesClues++;
        }

        m_GameData.CollectiblesData.CollectiblesGathered.Add(a_collectiblesData);
    }

    public void AddClue(MagiClue.ClueData a_clueData)
    {
        // A new ClueData is built from these three fields only, and no duplicate check is made
        // here.
        MagiClue.ClueData clueData = new MagiClue.ClueData(a_clueData.LevelName, a_clueData.BoardName, a_clueData.ClueName);
        m_GameData.CollectiblesData.ClueDiscovered.Add(clueData);
    }

    public static bool IsSaveExist()
    {
        // Unity's bool test on an Object is also false for a destroyed instance.
        if (MagiSave.Single) return true;
        return false;
    }
}
