using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Runs scene changes with camera transitions. Scenes load additively alongside the root scene, and
/// the manager tracks the state, the world or cinematic ID and the camera effect.
/// </summary>
public class MagiManageLevels : MonoBehaviour
{
	[Header("On Start")]
	[Tooltip("The type of level to load or in hierarchy at start from Editor")]
	[SerializeField]
	private MagiLevelState m_StateOnStart;
	
	[Header("Name of Scenes")]
	public string m_SceneRacine = "root";
	public string m_WorldMapName = "test_3Dmap";
	public string m_SplashScreen = "SplashScreen";
	public string m_MainMenu = "MainMenu";
	public string m_Intro = "Introduction";
	
	// Singleton
	public static MagiManageLevels Single
	{
		get
		{
			if (m_Single == null)
			{
				m_Single = FindObjectOfType<MagiManageLevels>();
			}
			return m_Single;
		}
	}

	//State de la scene
	public MagiLevelState State
	{
		get { return m_CurrentState ; }
	}

	//Le numéro du level actuel
	public int CurrentID
	{
		get { return m_currentID; }
	}

	//Le numéro de la camera effect actuelle
	public int CurrentCameraID
	{
		get { return m_currentCameraEffect; }
	}

	//The current level scene
	public Scene CurrentLevel
	{
		set { m_currentLevel = value; }
		get { return m_currentLevel; }
	}
	
	#region Base Functions
	// Set an instance of this manager
	private void Awake()
	{
		// A second manager destroys its whole GameObject and leaves the first in charge.
		if (m_Single != null)
		{
			Destroy(gameObject);
			return;
		}

		m_Single = this;

		m_cameraLevelManager = GameActions.GetComponentHierarchy<MagiCameraLevels>(gameObject.transform);

		m_currentID = -1;
		// When AutoLoadRoot exists, the level is treated as already present. Otherwise the scene
		// for m_StateOnStart is loaded, and states without a scene name load nothing.
		if (AutoLoadRoot.Single != null)
		{
			m_CurrentState = MagiLevelState.Level;
		}
		else
		{
			m_CurrentState = MagiLevelState.None;
			LoadScene(m_StateOnStart, TransitionCamera.ETransition.None, TransitionCamera.ETransition.None);
		}
	}

	private void OnDestroy()
	{
		if (m_Single == this)
		{
			m_Single = null;
		}
	}
	#endregion

	#region API
	/// *********************************
	/// SETCAMERA
	/// @param: The number of the camera effect
	/// @DESC: when a level start, it setup camera positions on the level with
	/// their offsets. But also need to set the camera effect (parallax, movingWindon)
	/// on a specific level. This setup the effect on start.
	/// *********************************
	public void SetCamera(int cn)
	{
		m_currentCameraEffect = cn;
		m_CurrentState = MagiLevelState.Level;

		if (m_cameraLevelManager)
			m_cameraLevelManager.InitiateCamera();
	}

	#region Load Cinematic
	// Load Scenes of Cinematics
	public void LoadCinematic(string newCin, int cinNumber, TransitionCamera.ETransition transition)
	{
		LoadCinematic(newCin, cinNumber, transition, transition);
	}
	public void LoadCinematic(string newCin, int cinNumber, TransitionCamera.ETransition inTransition, TransitionCamera.ETransition outTransition)
	{
		if (string.IsNullOrEmpty(newCin))
			return;
		
		m_currentID = cinNumber;
		StartCoroutine(AsyncTransition(newCin, MagiLevelState.Cinematics, inTransition, outTransition));
	}
	#endregion

	#region Load AutoScroll
	// Load AutoScrolls
	public void LoadAutoScroll(string newLevel, int worldNumber, int cam, TransitionCamera.ETransition transition)
	{
		LoadAutoScroll(newLevel, worldNumber, cam, transition, transition);
	}
	public void LoadAutoScroll(string newLevel, int worldNumber, int cam, TransitionCamera.ETransition inTransition, TransitionCamera.ETransition outTransition)
	{
		if (string.IsNullOrEmpty(newLevel))
			return;

		m_currentID = worldNumber;
		m_currentCameraEffect = cam;
		StartCoroutine(AsyncTransition(newLevel, MagiLevelState.AutoScroll, inTransition, outTransition));
	}
	#endregion

	#region Load Level
	// Load Level
	public void LoadLevel(string newLevel, int worldNumber, int cam, TransitionCamera.ETransition transition)
	{
		LoadLevel(newLevel, worldNumber, cam, transition, transition);
	}
	public void LoadLevel(string newLevel, int worldNumber, int cam, TransitionCamera.ETransition inTransition, TransitionCamera.ETransition outTransition)
	{
		if (string.IsNullOrEmpty(newLevel))
			return;
		
		m_currentID = worldNumber;
		m_currentCameraEffect = cam;
		StartCoroutine(AsyncTransition(newLevel, MagiLevelState.Level, inTransition, outTransition));
	}
	#endregion

	#region Load Scene
	//Load Special Map (MAIN MENU, WORLD MAP OR SPLASH SCREEN)
	public void LoadScene(MagiLevelState newScene, TransitionCamera.ETransition transition)
	{
		LoadScene(newScene, transition, transition);
	}
	public void LoadScene(MagiLevelState newScene, TransitionCamera.ETransition inTransition, TransitionCamera.ETransition outTransition)
	{
		// Only these four states map to a scene name. Any other state leaves the string empty and
		// nothing loads.
		string nextScene = string.Empty;
		switch (newScene)
		{
		case MagiLevelState.SplashScreen: nextScene = m_SplashScreen; break;
		case MagiLevelState.MainMenu: nextScene = m_MainMenu; break;
		case MagiLevelState.WorldMap: nextScene = m_WorldMapName; break;
		case MagiLevelState.Intro: nextScene = m_Intro; break;
		}

		if (!string.IsNullOrEmpty(nextScene))
		{
			LoadScene(nextScene, inTransition, outTransition);
		}
	}

	//Load Scene By name
	public void LoadScene(string newScene, TransitionCamera.ETransition transition)
	{
		LoadScene(newScene, transition, transition);
	}
	public void LoadScene(string newScene, TransitionCamera.ETransition inTransition, TransitionCamera.ETransition outTransition)
	{
		if (string.IsNullOrEmpty(newScene))
			return;

		// An ID of -1 keeps the music manager from indexing its per-world arrays.
		m_currentID = -1;
        StartCoroutine(AsyncTransition(newScene, GetState(newScene), inTransition, outTransition));
	}
	#endregion

	/// *********************************
	/// TRANSITION_CALLBACK
	/// @param:
	///		cb: A callback function for notify the user than the transition occurre.
	///		transition: the type of transition
	/// @DESC: just make the transition without changing the scene. Add a callback to be notify
	/// when the transition occured.
	/// *********************************
	public void Transition_Callback(Action cb, TransitionCamera.ETransition transition)
	{
		Transition_Callback(cb, transition, transition);
	}
	public void Transition_Callback(Action cb, TransitionCamera.ETransition inTransition, TransitionCamera.ETransition outTransition)
	{
		// Runs once, when the intro half ends, and is then cleared. Reusing the active scene name
		// means no scene is loaded.
		callback = cb;
		StartCoroutine(AsyncTransition(SceneManager.GetActiveScene().name, m_CurrentState, inTransition, outTransition));
	}

	/// *********************************
	/// RELOAD_CURRENT_LEVEL
	/// @DESC: When you want to reload the current level.
	/// *********************************
	public void ReloadCurrentLevel()
	{
		// Resets MagiMono objects first, then reactivates the current board. Logs and stops when
		// there is none.
		MagiMono.LevelReset();

		if (MagiBoard.GetCurrent() == null)
		{
			Debug.LogError("No Current Board for the reload !");
			return;
		}
		MagiBoard.GetCurrent().ActivateBoard(true);
	}
	#endregion
	
	#region Private
	#region Private Var
	//The current camera Level manager 
	private MagiCameraLevels m_cameraLevelManager;

	// Object holder
	private static MagiManageLevels m_Single;

	// The current State held
	private MagiLevelState m_CurrentState;
	//The current ID of the current state
	private int m_currentID;
	//The current CAmera id
	private int m_currentCameraEffect;
	//The current level loaded
	private Scene m_currentLevel;
	#endregion

	#region Private Functions
	//Do the Async
	IEnumerator AsyncTransition(string toLoad, MagiLevelState newState, TransitionCamera.ETransition inTransition, TransitionCamera.ETransition outTransition)
	{
		// Only one transition runs at a time; a call made during one is dropped.
		if (started)
			yield break;
		
		started = true;
		
		string unload = SceneManager.GetActiveScene().name;
		ended = false;
		
		//IN PART
		if (TransitionCamera.instance)
		{
			TransitionCamera.Intro(inTransition, IntroEnded);
		}
		else
		{
			IntroEnded();
		}
		
		yield return new WaitUntil(delegate { return ended; });
		
		//IF NEW SCENE LOAD IT
		Camera mainCamera = Camera.main;
		if (toLoad != unload)
		{
			// Additive loading keeps the root scene alive. The state is set only after the load,
			// so music changes once the new scene exists.
			yield return SceneManager.LoadSceneAsync(toLoad, LoadSceneMode.Additive);
			
			SetState(newState);

			SceneManager.SetActiveScene(SceneManager.GetSceneByName(toLoad));
			
			// The root scene is never unloaded.
			if (!string.IsNullOrEmpty(unload) && unload != m_SceneRacine)
			{
				yield return SceneManager.UnloadSceneAsync(unload);
			}
		}
		
		//Reset Main camera if needed
		if (mainCamera)
		{
			mainCamera.gameObject.SetActive(false);
        }

		// When the new scene brings no main camera, the old one is re-enabled. Otherwise the
		// camera manager sets up the new one.
		if (m_cameraLevelManager)
		{
			if (Camera.main == null)
			{
				if (mainCamera)
					mainCamera.gameObject.SetActive(true);
			}
			else
			{
				m_cameraLevelManager.InitiateCamera();
			}
		}
		
		//OUT PART
		if (TransitionCamera.instance)
		{
			TransitionCamera.Outro(outTransition);
		}
		
		m_currentLevel = SceneManager.GetActiveScene();
		
		started = false;
	}
	void IntroEnded()
	{
		ended = true;

		if (callback != null)
		{
			callback();
			callback = null;
		}
	}
	
	/// <summary>
	/// Unknown scene names map to None.
	/// </summary>
	private MagiLevelState GetState(string scene)
	{
		if (scene == m_MainMenu)
			return MagiLevelState.MainMenu;
		if (scene == m_SplashScreen)
			return MagiLevelState.SplashScreen;
		if (scene == m_WorldMapName)
			return MagiLevelState.WorldMap;
		if (scene == m_Intro)
			return MagiLevelState.Intro;
		return MagiLevelState.None;
	}
	
	void SetState(MagiLevelState newState)
	{
		if (newState != m_CurrentState)
		{
			m_CurrentState = newState;
		}
	}
	#endregion
    bool started = false;

	System.Action callback = null;
	bool ended = false;
	#endregion
}
