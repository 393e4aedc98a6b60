/*
 * Runs a board's paint mode. It draws an immediate-mode toolbar of power buttons and turns mouse
 * presses into placing, dragging and erasing clones of power-zone models, while keeping a count
 * per power of what may still be painted. Awake builds arrays of models and GUI textures indexed
 * by the MagiPower value, and both OnGUI and Update read them through GetPowerModel and
 * GetPowerTexture. EnterPaintMode loads the scene's saved paint, and the Start button or Return
 * saves it and leaves paint mode. Loading rebuilds the zones and recomputes the counts from the
 * budget that ResetPaintLevel set. While enabled, the instance is published in the static Single.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MagiPainter : MonoBehaviour
{
	/////////////////////
	public GameObject WrongPlaceModel;

	[Header("Gui")]
	public Texture GuiUIBKGTexture;

	public Color GuiTextColor = Color.black;
	
	/// <summary>
	/// Overlay drawn on the eraser or power button whose tool is currently selected.
	/// </summary>
	public Texture GuiSelectedPowerTexture;

	public Texture GuiEraserTexture;
	public string GuiEraserText = "ERASER";
	
	[Tooltip("Start reset board power paints")]
	public Texture GuiResetTexture;
	public string GuiResetText = "RESET";
	
	[Tooltip("Load board power paints")]
	public Texture GuiLoadTexture;
	public string GuiLoadText = "LOAD";
	
	[Tooltip("Start board")]
	public Texture GuiStartTexture;
	public string GuiStartText = "START";

	[Tooltip("Restart level at first board (erase all game saves)")]
	public Texture GuiRestartTexture;
	public string GuiRestartText = "RESTART";

	[Tooltip("Retry current board")]
	public Texture GuiRetryTexture;
	public string GuiRetryText = "RETRY";

	/// <summary>
	/// {0} receives the remaining count, or 999 in infinite mode, and {1} the enum member name,
	/// giving for example "3x Fire".
	/// </summary>
	public string GuiPowerText = "{0}x {1}";
	
	public bool EraseIfPresent = false;

	[Header("Others")]
	public float AllowOverlap = 1f; // how close can one zone be to another

	/////////////////////
	public const string m_ModelsFolderName = "PowerModels";
	Transform m_ModelsFolder;
	/// <summary>
	/// Indexed by (int)MagiPower and filled in Awake from children named after the enum members; an
	/// entry stays null where no child matches.
	/// </summary>
	GameObject[] m_PowerZoneModels; // models available to paint
	Texture[] m_PowerGuiTextures;

	public const string m_PaintedFolderName = "Painted";
	/// <summary>
	/// Parent for clones made by painting or loading; when it is null, the clones stay at the scene
	/// root.
	/// </summary>
	Transform m_PaintedFolder; // where we put idle clones of models

	/////////////////////
	GameObject m_CurrentPowerModel; // selected from a above

	/////////////////////
	// available to use in paint mode
	MagiAvailablePowerSetup mCurrentPowersCount = new MagiAvailablePowerSetup();
	/// <summary>
	/// Budget set by ResetPaintLevel; it decides which power buttons appear and is the base for the
	/// counts rebuilt after a load.
	/// </summary>
	MagiAvailablePowerSetup mInitialPowersCount = new MagiAvailablePowerSetup();
	
	bool mPaintActive = false;
	/// <summary>
	/// Set on a press over a zone, or right after painting a new one, and cleared on release.
	/// </summary>
	MagiPowerZone mSelectedZone = null; // for moving models
	Vector3 mSelectedZoneOffset; // not to put one model at the center of another cursor. 
	/// <summary>
	/// Toggled by the P key.
	/// </summary>
	bool mInifinitePowers = false;

	/// <summary>
	/// Found in Awake under UI/UI__RestartDialog; every use checks it for null.
	/// </summary>
	Canvas m_RestartDialog;
	
	public bool InifinitePowers
	{
		get { return mInifinitePowers; }
	}
	/////////////////////

	void Start()
	{
		// Awake has already looked the dialog up, so it can be hidden here.
		if (m_RestartDialog != null)
		{
			m_RestartDialog.gameObject.SetActive(false);
		}
		
		m_CurrentPowerModel = null;
	}


	/////////////////////
	string GuiGetPowerLabel(MagiPower power)
	{
		string powerName = Enum.GetName(typeof(MagiPower), power);
		
		if (InifinitePowers)
		{
			return string.Format(GuiPowerText, 999, powerName);
		}
		else
		{
			return string.Format(
				GuiPowerText,
				mCurrentPowersCount.GetPower(power),
				powerName
			);
		}
	}

	/// <summary>
	/// Draws the image and the optional overlay, then a text-only button with no background over
	/// the same rect. With triggedByMouseDown it also returns true on the frame the left button
	/// goes down inside rc, instead of waiting for the release as GUI.Button does.
	/// </summary>
	bool GuiButton(Rect rc, string text, Texture image, Texture overImage = null, bool triggedByMouseDown = false)
	{
		if (image != null)
		{
			GUI.DrawTexture(rc, image);
		}
		
		if (overImage != null)
		{
			GUI.DrawTexture(rc, overImage);
		}

		// These writes go to the shared GUI.skin, so they also change every later GUI.Button that
		// uses it.
		GUI.skin.button.normal.textColor = GuiTextColor;
		GUI.skin.button.hover.textColor = GuiTextColor;
		GUI.skin.button.active.textColor = GuiTextColor;
		GUI.skin.button.normal.background = null;
		GUI.skin.button.hover.background = null;
		GUI.skin.button.active.background = null;

		bool res = GUI.Button(rc, text);
		
		Camera cam = MagiManageCamera.Single.GetMainCamera();

		if (triggedByMouseDown && Input.GetMouseButtonDown (0))
		{
			// we triggered button, but press event is already unprocessed by UIframework
			
			float mouse_x = Input.mousePosition.x;
			if (mouse_x >= rc.xMin)
			{
				if (mouse_x <= rc.xMax)
				{
					// Input.mousePosition counts y from the bottom while GUI rects count from the
					// top; with pixelHeight 1080 and mouse y 1000 this gives 80, which lies inside
					// a rect starting at 10 that is at least 70 high.
					float mouse_y_from_top = cam.pixelHeight - Input.mousePosition.y;
					if (mouse_y_from_top >= rc.yMin)
					{
						if (mouse_y_from_top <= rc.yMax)
						{
							res = true;
						}
					}
				}
			}
		}
		
		GUI.skin.button.normal.background = null;
		GUI.skin.button.hover.background = null;
		GUI.skin.button.active.background = null;

		return res;
	}

	bool GuiPowerButton(Rect rc, MagiPower power, Texture image, bool active)
	{
		// A power whose initial budget is zero gets no button outside infinite mode, and the false
		// return means it cannot be selected here.
		if ((!InifinitePowers) && (mInitialPowersCount.GetPower(power) == 0))
		{
			return false; // do not provide non-available power buttons.
		}
		
		Texture over = (active) ? GuiSelectedPowerTexture : null;

		// Power buttons fire on the press, so the selection changes as soon as the button goes
		// down.
		return GuiButton(rc, GuiGetPowerLabel(power), image, over, true);
	}

	void OnGUI()
	{
		// Both sizes come from Screen.width, so the buttons are square at 5% of the width, for
		// example 96 pixels on a 1920-wide screen.
		float size_y = Screen.width * 0.05f;
		float size_x = Screen.width * 0.05f;
		
		if (IsPaintActive)
		{
			if (GuiButton(
				new Rect(Screen.width * 0f, 10f, size_x, size_y),
				GuiEraserText,
				GuiEraserTexture,
				(m_CurrentPowerModel == null)?GuiSelectedPowerTexture:null
			))
			{
				m_CurrentPowerModel = null;
			}
			
			// Enum.GetValues lists every member, including the two skipped below.
			foreach (MagiPower power in Enum.GetValues(typeof(MagiPower)))
			{
				if (power == MagiPower.None)
				{
					continue;
				}
				
				if (power == MagiPower.Jump_DEPRACATED)
				{
					continue;
				}
				
				GameObject PowerModel = GetPowerModel(power);
				
				if (GuiPowerButton(
					new Rect(Screen.width * (0.2f + 0.05f * (int)power), 10f, size_x, size_y),
					power,
					GetPowerTexture(power),
					(m_CurrentPowerModel == PowerModel)
				))
				{
					m_CurrentPowerModel = PowerModel;
				}
			}
			
			if (GuiButton(
				new Rect(Screen.width * 0.85f, 10f, size_x, size_y),
				GuiResetText,
				GuiResetTexture
			))
			{
				// This only opens the dialog; OnPressedRestartYes performs the reset.
				if (m_RestartDialog != null)
				{
					m_RestartDialog.gameObject.SetActive(true);
				}
			}
			
			if (GuiButton(
				new Rect(Screen.width * 0.9f, 10f, size_x, size_y),
				GuiStartText,
				GuiStartTexture
			))
			{
				// Saving first lets the next EnterPaintMode reload this paint through LoadGame.
				SaveGame();
				ExitPaintMode();
			}
		}
		else
		{
			if (GuiButton(
				new Rect(Screen.width * 0.9f, 10f, size_x, size_y),
				GuiRestartText,
				GuiRestartTexture
			))
			{
				OnPressedRestart();
			}

			if (GuiButton(
				new Rect(Screen.width * 0.85f, 10f, size_x, size_y),
				GuiRetryText,
				GuiRetryTexture
			))
			{
				// Unlike Restart, Retry leaves the save file in place. Without a level manager,
				// the camera position is stored as the respawn point and the active scene is
				// reloaded by build index.
				if (MagiManageLevels.Single != null)
				{
					MagiManageLevels.Single.Transition_Callback(MagiManageLevels.Single.ReloadCurrentLevel, TransitionCamera.ETransition.None);
				}
				else
				{
					MagiBoard.SetCurrentAsRespawn(MagiManageCamera.Single.GetMainCamera().transform.position);
					UnityEngine.SceneManagement.SceneManager.LoadScene (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().buildIndex);
				}
			}
		}
	}

	/// <summary>
	/// Shows the dialog and waits for an answer. If there is no dialog, or it is still inactive in
	/// the hierarchy after SetActive(true) because a parent is inactive, the restart runs at once.
	/// </summary>
	void OnPressedRestart()
	{
		if (m_RestartDialog != null)
		{
			m_RestartDialog.gameObject.SetActive(true);

			if (m_RestartDialog.gameObject.activeInHierarchy)
			{
				return;
			}
		}

		OnPressedRestartYes();
	}

	public void OnPressedRestartNo()
	{
		if (m_RestartDialog != null)
		{
			m_RestartDialog.gameObject.SetActive(false);
		}
	}

	public void OnPressedRestartYes()
	{
		if (m_RestartDialog != null)
		{
			m_RestartDialog.gameObject.SetActive(false);
		}

		// we are restarting current level not the whole game!
		MagiUtils.DeleteGameSave(this.gameObject.scene);

		if (MagiManageLevels.Single)
		{
			MagiManageLevels.Single.Transition_Callback(MagiManageLevels.Single.ReloadCurrentLevel, TransitionCamera.ETransition.None);
		}
		else
		{
			MagiBoard.SetCurrentAsRespawn(Camera.main.transform.position);
			UnityEngine.SceneManagement.SceneManager.LoadScene (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().buildIndex);
		}
	}

	public bool IsPaintActive
	{
		get { return mPaintActive; }
	}
	/////////////////////
	void Awake()
	{
		// initialize list of available power sources
		m_ModelsFolder = transform.Find(m_ModelsFolderName);
		
		string[] powers = Enum.GetNames(typeof(MagiPower));
		
		m_PowerZoneModels = new GameObject[powers.Length];
		m_PowerGuiTextures = new Texture[powers.Length];

		if (m_ModelsFolder != null)
		{
			for (int i = 0; i < powers.Length; i++) // filling zones
			{
				// The child is looked up by the exact member name, for example a child "Fire" for
				// MagiPower.Fire.
				Transform t = m_ModelsFolder.Find(powers[i]);
				
				if (t != null)
				{
					m_PowerZoneModels[i] = t.gameObject;
					
					MagiPowerZone zone = t.GetComponent<MagiPowerZone>();
					if (zone != null)
					{
						m_PowerGuiTextures[i] = zone.m_GuiTexture;
					}
				}
			}
		}
		
		m_PaintedFolder = transform.Find(m_PaintedFolderName);

		Transform uiTransform = transform.Find("UI");
		if (uiTransform != null)
		{
			Transform restartDialogTransform = uiTransform.Find("UI__RestartDialog");
			if (restartDialogTransform != null)
			{
				m_RestartDialog = restartDialogTransform.GetComponent<Canvas>();
			}
		}
	}

	public const bool m_ManualReload = false;
	/////////////////////
	void OnEnable()
	{
		// The last instance enabled wins, and disabling any instance clears Single.
		MagiPainter.Single = this;
	}
	
	void OnDisable()
	{
		MagiPainter.Single = null;
	}
	
	public static MagiPainter Single = null;

	/////////////////////
	public Texture GetPowerTexture(MagiPower a_power)
	{
		// Returns null when Awake found no matching child or the child has no MagiPowerZone.
		return m_PowerGuiTextures[(int)a_power];
	}
	
	public GameObject GetPowerModel(MagiPower a_power)
	{
		return m_PowerZoneModels[(int)a_power];
	}
	
	/// <summary>
	/// Returns white when no painter is enabled, the power has no model, or the model has no
	/// SpriteRenderer.
	/// </summary>
	public static Color GetPowerColor(MagiPower a_power)
	{
		if (Single != null)
		{
			GameObject go = Single.GetPowerModel(a_power);
			if (go != null)
			{
				SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
				if (sr != null)
				{
					return sr.color;
				}
			}
		}

		return Color.white;
	}

	/// <summary>
	/// Returns white for the eraser as well, since its model is null.
	/// </summary>
	public static Color GetCurPowerColor()
	{
		if (Single != null && Single.m_CurrentPowerModel != null)
		{
			SpriteRenderer sr = Single.m_CurrentPowerModel.GetComponent<SpriteRenderer>();
			if (sr != null)
			{
				return sr.color;
			}
		}

		return Color.white;
	}

	public void SaveGame()
	{
		string savePath = MagiUtils.GetGameSavePath(this.gameObject.scene);
		// An empty path means the scene has no save location, so nothing is written.
		if (savePath != string.Empty)
		{
			Debug.LogFormat(this, "Game saved to {0}.", savePath);
			SaveGameToFile(savePath);
		}
	}

	public void LoadGame()
	{
		string savePath = MagiUtils.GetGameSavePath(this.gameObject.scene);
		if (System.IO.File.Exists(savePath))
		{
			// destroy all paint zones
			DeleteAllPaintZones();
			LoadGameFromFile(savePath);

			Debug.LogFormat(this, "Game loaded from {0}.", savePath);
		}
		else
		{
			Debug.LogFormat(this, "Can't load game, can't find file {0}", savePath);
		}
	}

	public void ExitPaintMode()
	{
		// Mirrors EnterPaintMode: restores the tilt-shift blur to 4 and blends back from the zoom
		// camera.
		MagiCamera mc = MagiManageCamera.Single.GetMainCamera().GetComponent<MagiCamera>();
		
		UnityStandardAssets.ImageEffects.TiltShift ts = MagiManageCamera.Single.GetMainCamera().GetComponent<UnityStandardAssets.ImageEffects.TiltShift>();
		if (ts != null)
		{
			ts.blurArea = 4.0f;
		}
		
		mc.BlendTo(null); // back to main camera
		mPaintActive = false;
	}

	public void EnterPaintMode(Camera a_zoomCamera)
	{
		Camera mainCam = MagiManageCamera.Single.GetMainCamera();
		
		UnityStandardAssets.ImageEffects.TiltShift ts = mainCam.GetComponent<UnityStandardAssets.ImageEffects.TiltShift>();
		if (ts != null)
		{
			ts.blurArea = 0.0f;
		}
		
		MagiCamera mc = mainCam.GetComponent<MagiCamera>();
		
		mc.BlendTo(a_zoomCamera);

		// LoadGame rebuilds the counts from mInitialPowersCount, so ResetPaintLevel must already
		// have run for the counts to be right.
		LoadGame();

		mPaintActive = true;
	}

	// returns true on success, false if error
	bool UpdateSelectionValidity()
	{
		WrongPlaceModel.SetActive(false);

		if (mSelectedZone != null)
		{
			MagiPowerZone other = MagiPowerZone.GetPaintedPowerZoneAt (mSelectedZone.transform.position,
			                                                          mSelectedZone.Radius - AllowOverlap, mSelectedZone);
			if (other != null)
			{
				WrongPlaceModel.transform.position = mSelectedZone.transform.position;
				WrongPlaceModel.SetActive(true);
				
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Hotkeys are read first, and the number keys change the tool even outside paint mode; mouse
	/// painting is handled only while paint mode is active.
	/// </summary>
	void Update ()
	{
		//////////////////////////////
		// controls
		
		if (Input.GetKeyDown(KeyCode.F12))
		{
			SaveGame();
		}
		
		if (Input.GetKeyDown(KeyCode.F11))
		{
			LoadGame();
		}
		
		if (Input.GetKeyDown(KeyCode.P))
		{
			mInifinitePowers = ! mInifinitePowers;
		}
		
		if (Input.GetKeyDown(KeyCode.Return))
		{
			if (IsPaintActive)
			{
				SaveGame();
				ExitPaintMode();
			}
		}

		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			m_CurrentPowerModel = null;
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.Dash);
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha3))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.Fire);
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.Bareer);
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha5))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.Jet);
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha6))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.Grenade);
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha7))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.Teleport);
		}
		
		if (Input.GetKeyDown(KeyCode.Alpha8))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.InstantStop);
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}

		if (IsPaintActive)
		{
			Vector3 screenPos = Input.mousePosition;
			// With integer arithmetic, a 1080-high screen gives 1080*18/20 = 972. Since mouse y
			// counts from the bottom, presses in the top tenth, where the toolbar is, are ignored,
			// but release frames still pass so a drag that ends over the toolbar is still dropped.
			if (screenPos.y < Screen.height * 18 / 20 || Input.GetKeyUp(KeyCode.Mouse0)) // not a user interface, or a release
			{
				// The depth is the camera's distance to z = 0; a camera at z = -10 gives depth 10,
				// which lands the point on the z = 0 plane when the camera faces along +z.
				screenPos.z = -MagiManageCamera.Single.GetMainCamera().transform.position.z;
				Vector3 worldPos = MagiManageCamera.Single.GetMainCamera().ScreenToWorldPoint(screenPos);
				
				if (Input.GetKeyDown(KeyCode.Mouse0))
				{
					if (m_CurrentPowerModel == null) // erase
					{
						// The eraser searches with radius 0.2, while the move search uses 0, which
						// only matches zones right under the cursor.
						MagiPowerZone zone = MagiPowerZone.GetPowerZoneAt(worldPos, 0.2f);
						if (zone != null)
						{
							mCurrentPowersCount.ModifyPower(zone.Power, +1);
							Destroy(zone.gameObject);
						}
					}
					else // move
					{
						// With a tool selected, a press on an existing zone of any power drags it;
						// a press on empty space leaves this null, so the held-button branch in
						// the same frame paints a new zone.
						mSelectedZone = MagiPowerZone.GetPowerZoneAt(worldPos, 0);
						if (mSelectedZone != null)
						{
							mSelectedZoneOffset = mSelectedZone.transform.position - worldPos;
						}
					}
				}
				
				// Handled before the held-button branch; on the release frame GetKey is false, so
				// nothing new is painted.
				if (Input.GetKeyUp(KeyCode.Mouse0))
				{
					if (mSelectedZone != null)
					{
						// A drop that overlaps another painted zone is undone: the zone is
						// destroyed and its power refunded.
						if (MagiPowerZone.GetPaintedPowerZoneAt(
							mSelectedZone.transform.position,
							mSelectedZone.Radius - AllowOverlap,
							mSelectedZone) != null
						)
						{
							mCurrentPowersCount.ModifyPower(mSelectedZone.Power, +1);
							Destroy(mSelectedZone.gameObject);
						}
					}

					mSelectedZone = null;
					UpdateSelectionValidity();
				}
				
				// A new zone becomes the selection, so the following frames drag it instead of
				// painting more, which places one zone per press.
				if (Input.GetKey(KeyCode.Mouse0))
				{
					if (mSelectedZone != null)
					{
						Vector3 newZonePos = worldPos + mSelectedZoneOffset;
						
						mSelectedZone.transform.position = newZonePos;
						UpdateSelectionValidity();
					}
					else
					if (m_CurrentPowerModel != null)
					{
						MagiPowerZone zone = m_CurrentPowerModel.GetComponent<MagiPowerZone>();
						// Painting always spends from mCurrentPowersCount; in infinite mode the count
						// may go below zero.
						if (InifinitePowers || mCurrentPowersCount.GetPower(zone.Power) > 0)
						{
							mCurrentPowersCount.ModifyPower(zone.Power, -1);
							
							GameObject newZone = Instantiate(m_CurrentPowerModel);
							// Random turn about the z axis, from 0 to 360 degrees.
							newZone.transform.rotation = Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.forward);
							newZone.transform.position = worldPos;
							if (m_PaintedFolder != null)
							{
								newZone.transform.parent = m_PaintedFolder;
							}
							
							mSelectedZone = newZone.GetComponent<MagiPowerZone>();
							mSelectedZoneOffset = Vector3.zero;
							UpdateSelectionValidity();
						}
					}
				}
			}
		}
	}

	////////////////////
	// painting serialization support
	
	void SaveGameToFile(string a_savePath)
	{
		// This can be used to save the game to disk.
		Debug.LogFormat(this, "Saving to {0}", a_savePath);
		
		// Stores the current board name, a copy of the remaining counts, and the x and y of each
		// painted zone with its power; z is not stored and loads as 0.
		SaveData data = new SaveData();

		if (MagiBoard.GetCurrent() != null)
		{
			data.ActiveBoardName = MagiBoard.GetCurrent ().gameObject.name;
		}
	
		data.Powers = new MagiAvailablePowerSetup(mCurrentPowersCount);

		foreach (MagiPowerZone zone in MagiPowerZone.Painted)
		{
			MagiZoneData zono = new MagiZoneData();
			zono.X = zone.transform.position.x;
			zono.Y = zone.transform.position.y;
			zono.Power = zone.Power;
			
			data.Paint.Zones.Add(zono);
		}
		
		// Save to file.
		MagiUtils.WriteObjectToFile(a_savePath, data);
	}
	
	void LoadGameFromFile(string a_savePath)
	{
		Debug.LogFormat(this, "Loaded from {0}", a_savePath);
		
		// Load from file.
		SaveData data = (SaveData)MagiUtils.ReadObjectFromFile(a_savePath);
		
		// The board is matched by object name and activated only when it differs from the current
		// one.
		GameObject go = GameObject.Find(data.ActiveBoardName);
		if (go != null)
		{
			MagiBoard board = go.GetComponent<MagiBoard>();
			if (board != null)
			{
				if (board != MagiBoard.GetCurrent())
				{
					board.ActivateBoard(true);
				}
			}
		}

		// Counts are rebuilt from the initial budget minus each loaded zone, and data.Powers is
		// not read; for example, a Fire budget of 5 with 3 Fire zones in the file leaves 2.
		MagiAvailablePowerSetup remainingPowers = new MagiAvailablePowerSetup(mInitialPowersCount);
		
		foreach (MagiZoneData dat in data.Paint.Zones)
		{
			GameObject modelPrefab = GetPowerModel(dat.Power);
			if (modelPrefab != null)
			{
				GameObject zoneObject = Instantiate(modelPrefab) as GameObject;
				// Instantiate copies the active state, so a clone of an inactive model has to be
				// switched on.
				zoneObject.SetActive(true); // should be after Instantiate
				MagiPowerZone zone = zoneObject.GetComponent<MagiPowerZone>();
				
				zone.transform.position = new Vector3(dat.X, dat.Y, 0f);
				if (m_PaintedFolder != null)
				{
					zoneObject.transform.parent = m_PaintedFolder;
				}
				// Zones whose power has no model are skipped above and are not counted.
				remainingPowers.ModifyPower(zone.Power, -1);
			}
		}
		
		if (remainingPowers != null)
		{
			Debug.Log("reseting powers", this);
			mCurrentPowersCount = remainingPowers;
		}
	}

	public void ResetPaintLevel(MagiAvailablePowerSetup setup)
	{
		// Copies are made so that painting never changes the caller's setup; both counts start out
		// equal.
		mInitialPowersCount = new MagiAvailablePowerSetup(setup);
		mCurrentPowersCount = new MagiAvailablePowerSetup(setup);
	}

	public void DeleteAllPaintZones()
	{
		//delete all drawings
		List<GameObject> xtoDelete = new List<GameObject>();
		
		// The game objects are gathered first so that the Painted collection is not changed while
		// it is being enumerated; Unity's Destroy takes effect at the end of the frame.
		foreach (MagiPowerZone zone in MagiPowerZone.Painted)
		{
			xtoDelete.Add(zone.gameObject);
		}
		
		foreach (GameObject go in xtoDelete)
		{
			Destroy(go);
		}
	}
}
