using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;

/// <summary>
/// Plays one music group per level state. The old group fades out fully before the new one fades
/// in, and volumes are forwarded to the mixers.
/// </summary>
public class MagiManageMusic : MonoBehaviour {
	//THE MENU'S MUSICS
	public GameObject m_MainMenuMusic;
	public GameObject m_WorldMapMusic;
	public GameObject m_Intro;

	//LEVELS' MUSICS
	public GameObject[] m_WorldsMusic;

	//CINEMATICS
	public GameObject[] m_Cinematics;

	//AutoScrolls
	public GameObject[] m_AutoScrolls;

	public AudioMixer m_musicMixer;
	public AudioMixer m_sfxMixer;

    // Singleton
    private static MagiManageMusic m_Single = null;
    public static MagiManageMusic Single
    {
        get
        {
            if (m_Single == null)
            {
                m_Single = FindObjectOfType<MagiManageMusic>();
            }
            return m_Single;
        }
        private set
        {
            if (m_Single == null)
            {
                m_Single = value;
            }
        }
    }


	//The current group or musique of the level
	GameObject m_CurrentGroup;
	Dictionary<GameObject, FadeSound[]> audioFades;
	List<SFXSound> audioSFX;

	GameObject oldGroup;
	MagiLevelState m_CurrentState;

	//Volume Percentage on change
	float m_MusicVolume = 1f;
	float m_SFXVolume = 1f;

	/// <summary>
	/// These setters update only the mixer; ChangeVolume also rescales the FadeSound groups.
	/// </summary>
	public float MusicVolume { get { return m_MusicVolume; } set { m_MusicVolume = value; m_musicMixer.SetFloat("Volume", PercentToDecibel(value)); } }
	public float SFXVolume { get { return m_SFXVolume; } set { m_SFXVolume = value; m_sfxMixer.SetFloat("Volume", PercentToDecibel(value)); } }

    /// <summary>
    /// Converts a linear ratio to decibels using the base-10 log. An input of 1 gives 0, and 0.5
    /// gives about -6. Anything below 0.1 is floored at -80.
    /// </summary>
    float PercentToDecibel(float linear)
    {
        if (linear < 0.1f)
            return -80;
        return 20 * Mathf.Log10(linear);
    }

    #region Base Function
    // Set the instance of the manager if is not instanced yet
    void Awake()
    {
        // The setter assigns only when empty, so a second instance sees another value and destroys
        // this component.
        Single = this;
        if (m_Single != this)
        {
            Destroy(this);
            return;
        }

		audioFades = new Dictionary<GameObject, FadeSound[]>();
		audioSFX = new List<SFXSound>();
    }

	//Check the Level Manager
	void Start()
	{
		m_CurrentState = MagiManageLevels.Single.State;
		CheckStateMusic();

		StartCoroutine(CheckStates());
	}

	//On destroy, reset to null the Instance
	void OnDestroy()
	{
		if (m_Single == this)
			m_Single = null;
	}

	//Check in real time if there is an update on state of the map. so we can change the musics
	IEnumerator CheckStates()
	{
		for(;;)
		{
			// Polls each frame until the level manager's state differs from the one last handled.
			yield return new WaitUntil(delegate { return !(MagiManageLevels.Single.State == m_CurrentState); });

			CheckStateMusic();
		}
	}
	#endregion

	#region SFX
	public void RegisterSFX(SFXSound sfx)
	{
		if (!audioSFX.Contains(sfx))
		{
			// Duplicates are ignored. A new sound gets the current SFX volume when it is
			// registered.
			sfx.ChangeVolume(m_SFXVolume);
			audioSFX.Add(sfx);
		}
	}
	public void UnregisterSFX(SFXSound sfx)
	{
		audioSFX.Remove(sfx);
	}
	#endregion

	#region Music Function
	
	//Get the current state of the level. If it's a level scene, changed to the right music
	void CheckStateMusic()
	{
		m_CurrentState = MagiManageLevels.Single.State;
		switch (m_CurrentState)
		{
		case MagiLevelState.SplashScreen:
		case MagiLevelState.MainMenu:
			ChangeMusicGroup(m_MainMenuMusic);
			break;
		case MagiLevelState.WorldMap:
			ChangeMusicGroup(m_WorldMapMusic);
			break;
		case MagiLevelState.Level:
			// The range check skips the -1 ID set by LoadScene and any ID beyond the array.
			if (m_WorldsMusic.Length > MagiManageLevels.Single.CurrentID && MagiManageLevels.Single.CurrentID >= 0)
				ChangeMusicGroup(m_WorldsMusic[MagiManageLevels.Single.CurrentID]);
			break;
		case MagiLevelState.AutoScroll:
			if (m_AutoScrolls.Length > MagiManageLevels.Single.CurrentID && MagiManageLevels.Single.CurrentID >= 0)
				ChangeMusicGroup(m_AutoScrolls[MagiManageLevels.Single.CurrentID]);
			break;
		case MagiLevelState.Intro:
			ChangeMusicGroup(m_Intro);
			break;
		case MagiLevelState.Cinematics:
			if (m_Cinematics.Length > MagiManageLevels.Single.CurrentID && MagiManageLevels.Single.CurrentID >= 0)
				ChangeMusicGroup(m_Cinematics[MagiManageLevels.Single.CurrentID]);
			break;
		}
	}
	
    void ChangeMusicGroup(GameObject a_new)
    {
        // A null group or the group already playing leaves the current music running.
        if (a_new == null || a_new == m_CurrentGroup)
        {
            return;
        }

        StopMusicGroup(m_CurrentGroup);
		oldGroup = m_CurrentGroup;
		m_CurrentGroup = a_new;

		StartCoroutine(WaitToPlay());
    }

	bool CheckEndPlay()
	{
		FadeSound[] oldFades = GetGroup(oldGroup);
		if (oldFades == null)
			return true;

		for (int i = 0; i < oldFades.Length; i++)
		{
			// The old group counts as finished only once every fade reports 1 or more.
			if (oldFades[i].FadePercentage < 1f)
				return false;
		}
		return true;
	}
	bool started = false;
	IEnumerator WaitToPlay()
	{
		//Just one exec
		if (started)
			yield break;

		//Started
		started = true;

		//Wait Till the end of the last music
		yield return new WaitUntil(CheckEndPlay);

		//Then Play
		PlayMusicGroup(m_CurrentGroup);

		//End
		started = false;
	}

	//Get the fades
	FadeSound[] GetGroup(GameObject obj)
	{
		if (obj == null)
			return null;

		FadeSound[] fades;
		if (!audioFades.TryGetValue(obj, out fades))
		{
			// Fades are cached per group on first lookup and given the current music volume at
			// that point.
			fades = GameActions.GetComponentsHierarchy<FadeSound>(obj.transform);
			audioFades.Add(obj, fades);
			SetVolumeGroup(audioFades[obj]);
		}
		return fades;
	}
	void SetVolumeGroup(FadeSound[] arr)
	{
		if (arr == null)
			return;
		foreach (FadeSound sound in arr)
			sound.ChangeMaxVolume(m_MusicVolume);
	}
	void SetVolumeSFX()
	{
		foreach (SFXSound sound in audioSFX)
			sound.ChangeVolume(m_SFXVolume);
	}

	//Play / Stop a group
	void PlayMusicGroup(GameObject a_go)
	{
		if (!a_go)
			return;

		FadeSound[] fades = GetGroup(a_go);

		foreach (FadeSound fade in fades)
		{
			fade.FadeIn();
		}
	}
	void StopMusicGroup(GameObject a_go)
	{
		if (!a_go)
			return;

		FadeSound[] fades = GetGroup(a_go);
		foreach (FadeSound fade in fades)
		{
			fade.FadeOut();
		}
	}
	#endregion

	#region PUBLIC
	public void ChangeVolume(float musicVolume, float sfxVolume)
	{
		m_MusicVolume = musicVolume;
		m_SFXVolume = sfxVolume;

		m_sfxMixer.SetFloat("Volume", PercentToDecibel(m_SFXVolume));
		m_musicMixer.SetFloat("Volume", PercentToDecibel(m_MusicVolume));

		SetVolumeGroup(GetGroup(m_MainMenuMusic));
		SetVolumeGroup(GetGroup(m_WorldMapMusic));
		foreach (GameObject mus in m_WorldsMusic)
			SetVolumeGroup(GetGroup(mus));
		SetVolumeGroup(GetGroup(m_Intro));
		foreach (GameObject mus in m_Cinematics)
			SetVolumeGroup(GetGroup(mus));
		foreach (GameObject mus in m_AutoScrolls)
			SetVolumeGroup(GetGroup(mus));

		SetVolumeSFX();
	}
	#endregion
}
