/*
 * Runs the paint mode of a board: the player picks a power, places it on the board as a zone
 * object, drags it, and can erase it, while a per-power count limits how many can be placed.
 * Pointer input arrives through OnSelectDown, OnSelectStay and OnSelectUp, which share the
 * selected zone, its grab offset and the chosen power model. Placing a zone takes one from
 * mCurrentPowersCount, and removing or rejecting one gives it back. ResetPaintLevel sets both
 * count tables and needs the power buttons that OnEnable builds. The class also fills the cube
 * collectible slots, runs the restart dialog and saves or loads painted zones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityInput = UnityEngine.Input;

public class MagiPainter2 : MonoBehaviour
{
	public GameObject	WrongPlaceModel;
	/// <summary>
	/// One shared instance of WrongPlaceModel, moved onto the selected zone and shown while that
	/// zone overlaps another painted zone.
	/// </summary>
	private GameObject	modelWrongInstantiate;

	[Header("Gui")]
	public GameObject	m_RestartDialog;
	public Texture	GuiUIBKGTexture;
	public Texture	GuiSelectedPowerTexture;
	public Color	GuiTextColor = Color.black;
	/// <summary>
	/// Format string for the IMGUI power label: {0} is the count and {1} is the power name. With
	/// count 3 and power Fire it gives "3x Fire".
	/// </summary>
	public string	GuiPowerText = "{0}x {1}";
	public GameObject[]	BtnPaintActive;
	public GameObject[]	BtnPaintNotActive;

	[Header("UI Powers")]
	public HorizontalLayoutGroup	PowerUIRoot;
	public GameObject	prefabUiSpells;
	public Sprite[]		spells;
	public GameObject[]	m_PowerZoneModels;
	/// <summary>
	/// Widgets for one power button, indexed by the (int) value of its MagiPower. Slots 0 and 1
	/// stay null because InitBoardPowers starts at index 2.
	/// </summary>
	class PowersUI
	{
		public Text		quantity;
		public Image	img;
		public GameObject rootPower;
	}
	PowersUI[]		_powersUI;
	public GameObject	deleteSpellOutline;

	[Header("FX UI power")]
	public GameObject FxGrab;
	public GameObject FxRelease;

	[Header("Collectibles")]
	public GameObject collectibleRoot;
	public Sprite CollectibleSilouette;
	public Sprite CollectibleImage;

	[Header("Sound")]
	public AudioSource audioPower2d;
	public AudioClip audioGrab;
	public AudioClip audioRelease;
	public AudioClip audioDelete;

	[Header("Change Mode")]
	public GameObject BtnPlay;
	public GameObject BtnRestart;

	[Header("Others")]
	public float	AllowOverlap = 1;
	public bool		EraseIfPresent;

	/// <summary>
	/// Set in Start when a loaded scene is named "W00_Intro". When true, the Play and Restart
	/// buttons stay hidden in every mode.
	/// </summary>
	[System.NonSerialized] public bool forceDisablePlay = false;

	public static Action NewBoardActivated;

	// Counters for painting mode
	MagiAvailablePowerSetup		mCurrentPowersCount = new MagiAvailablePowerSetup();	// List of powers we currently have
	MagiAvailablePowerSetup		mInitialPowersCount = new MagiAvailablePowerSetup();

	/// <summary>
	/// Returns the cached instance. If none is cached, it searches the scene and caches the result,
	/// which can still be null.
	/// </summary>
	public static MagiPainter2 Single
	{
		get
		{
			if ( !_instance )
			{
				_instance = FindObjectOfType<MagiPainter2>();
			}
			return _instance;
		}
	}

	public bool	InifinitePowers
	{
		get{ return mInifinitePowers; }
	}

	public bool		isErasing
	{
		get	{ return _isErasing; }
		// Acts only when the value changes. ActivateDelete and DisactivateDelete set the backing
		// field and show or hide the delete outline together.
		set
		{
			if (value != _isErasing)
			{
				if (value)
				{
					ActivateDelete();
				}
				else
				{
					DisactivateDelete();
				}
			}
		}
	}

	public bool	IsPaintActive
	{
		get { return mPaintActive; }
	}

	bool		_isErasing = false;
	
	/// <summary>
	/// One slot per MagiPower name, read by GetPowerTexture through the power's integer value.
	/// </summary>
	Texture[]	m_PowerGuiTextures;
	public const string	m_PaintedFolderName = "Painted";
	Transform	m_PaintedFolder;

	private int cubeConsumeQt;

	/// <summary>
	/// Can run before Unity's own Start, because AddCubeForStart and CollectCube call it. The init
	/// flag makes every later call return at once.
	/// </summary>
	void Start()
	{
		if (init)
		{
			return;
		}

		forceDisablePlay = false;

		// Checks every loaded scene, not only the active one, so the flag is also set when the
		// intro scene is loaded additively.
		for (int i = 0; i < SceneManager.sceneCount; ++i)
		{
			if (SceneManager.GetSceneAt(i).name == "W00_Intro")
			{
				forceDisablePlay = true;
				break;
			}
		}
		init = true;
		modelWrongInstantiate = Instantiate(WrongPlaceModel);
		if (m_RestartDialog != null)
		{
			m_RestartDialog.gameObject.SetActive(false);
		}
		m_CurrentPowerModel = null;
		StartGUI();
	}

	/// <summary>
	/// Adds one silhouette slot for each Cube collectible in the level, up to the cap in
	/// AddCubeToGUI, and starts with nothing collected and the eraser off.
	/// </summary>
	void StartGUI()
	{
		foreach (MagiCollectibles col in MagiCollectibles.All)
		{
			if (col.m_Type == MagiCollectibles.MagiCollectiblesType.Cube)
			{
				cubeConsumeQt = 0;
				AddCubeToGUI();
			}
		}
		
		DisactivateDelete();

		if (forceDisablePlay)
		{
			BtnRestart.SetActive(false);
			BtnPlay.SetActive(false);
		}
	}

	void AddCubeToGUI()
	{
		// Stops at three slots. With four cube collectibles, only three silhouettes are made.
		if (collectibleRoot.transform.childCount == 3)   //Get max cube / level for now 3
		{
			return;
		}

		GameObject cube = new GameObject("Cube");

		cube.transform.parent = collectibleRoot.transform;
		Image img = cube.AddComponent<Image>();
		img.sprite = CollectibleSilouette;
		img.preserveAspect = true;
		img.transform.localScale = Vector3.one;

	}

	/// <summary>
	/// Builds one clickable button for each MagiPower value from index 2 upward, using spells[i] as
	/// its icon. spells must therefore have at least as many entries as the enum.
	/// </summary>
	void	InitBoardPowers()
	{
		Array values = Enum.GetValues(typeof(MagiPower));
		_powersUI = new PowersUI[values.Length];
		for(int i =2; i<values.Length; ++i)
		{
			PowersUI pu = new PowersUI();

			pu.rootPower = Instantiate(prefabUiSpells);
			pu.rootPower.name = ((MagiPower)i).ToString();
			pu.rootPower.transform.parent = PowerUIRoot.transform ;
			// Copies the loop index so that each click callback uses its own power value and not
			// the final value of i.
			var id = i;
			CallBackPointerDown cb = pu.rootPower.AddComponent<CallBackPointerDown>();
			cb.action = () =>{
				OnUseSpell(id);
			};

			pu.img = pu.rootPower.GetComponent<Image>();
			pu.img.sprite = spells[i];
			pu.img.transform.localScale = Vector3.one;
			pu.quantity = pu.rootPower.GetComponentInChildren<Text>();

			_powersUI[i] = pu;
		}
		// Taking the "RB" child out of the layout and putting it back makes it the last child, so
		// it sits after all the power buttons.
		Transform t = PowerUIRoot.transform.Find("RB");
		t.parent = null;
		t.parent = PowerUIRoot.transform;
	}

	public static void ActivateNewBoard()
	{
		if ( NewBoardActivated != null )
		{
			NewBoardActivated();
		}
	}

	void ActivateDelete()
	{
		_isErasing = true;
		deleteSpellOutline.SetActive(true);
	}

	void DisactivateDelete()
	{
		_isErasing = false;
		deleteSpellOutline.SetActive(false);
	}

	/// <summary>
	/// Ignored while LockInputs is set. It turns the eraser off and selects the power's model only
	/// if at least one of that power is left.
	/// </summary>
	void OnUseSpell(int power)
	{
		if (LockInputs)
		{
			return;
		}

		isErasing = false;
		if (mCurrentPowersCount.GetPower((MagiPower)power) > 0)
		{
			m_CurrentPowerModel = GetPowerModel((MagiPower)power);
		}
	}

	/// <summary>
	/// Marks the next slot as collected, for cubes that already count at level start. The slot at
	/// index cubeConsumeQt must exist.
	/// </summary>
	public void AddCubeForStart()
	{
		if (!init)
		{
			Start();
		}
		AddCubeToGUI();
		collectibleRoot.transform.GetChild(cubeConsumeQt).GetComponent<Image>().sprite = CollectibleImage;
		cubeConsumeQt++;
	}

	/// <summary>
	/// Adds a slot only when every existing slot is already filled, then fills the slot at index
	/// cubeConsumeQt.
	/// </summary>
	public void CollectCube()
	{
		if (!init)
		{
			Start();
		}

		if (cubeConsumeQt == collectibleRoot.transform.childCount)
		{
			AddCubeToGUI();
		}

		collectibleRoot.transform.GetChild(cubeConsumeQt).GetComponent<Image>().sprite = CollectibleImage;
		cubeConsumeQt++;

	}

	/// <summary>
	/// Undoes the last CollectCube by setting that slot back to the silhouette. At zero the count
	/// stays at zero and the first slot is reset.
	/// </summary>
	public void UnCollectCube()
	{
		if (cubeConsumeQt > 0)
		{
			cubeConsumeQt--;
		}
		collectibleRoot.transform.GetChild(cubeConsumeQt).gameObject.GetComponent<Image>().sprite = CollectibleSilouette;
	}
  
	/// <summary>
	/// In infinite mode the label shows 999 instead of the real count.
	/// </summary>
	string	GuiGetPowerLabel(MagiPower power)
	{
		string	powerName = Enum.GetName(typeof(MagiPower), power);
		if (InifinitePowers)
		{
			return string.Format(GuiPowerText, 999, powerName);
		}
		else
		{
			return string.Format(GuiPowerText, mCurrentPowersCount.GetPower(power) , powerName);
		}
	}

	public bool LockInputs;
	/// <summary>
	/// Draws an IMGUI button with clear backgrounds and the configured text color. If
	/// triggedByMouseDown is set, it also returns true on the frame the left mouse button goes down
	/// inside rc, instead of waiting for the release.
	/// </summary>
	bool	GuiButton(Rect rc, string text, Texture image, Texture overImage, bool triggedByMouseDown=false)
	{
		if (image != null)
		{
			GUI.DrawTexture(rc, image);
		}
		if (overImage != null)
		{
			GUI.DrawTexture(rc, overImage);
		}

		GUI.skin.button.normal.textColor	= GuiTextColor;
		GUI.skin.button.hover.textColor		= GuiTextColor;
		GUI.skin.button.active.textColor	= GuiTextColor;

		GUI.skin.button.normal.background = null;
		GUI.skin.button.hover.background = null;
		GUI.skin.button.active.background = null;

		bool	res = GUI.Button(rc, text);
		MagiManageCamera	manageCamera = MagiManageCamera.Single;
		Camera cam = manageCamera.GetMainCamera();
		if ( triggedByMouseDown && UnityInput.GetMouseButtonDown(0))
		{
			// Mouse y counts up from the bottom of the screen, but GUI rects count down from the
			// top. With pixelHeight 1080 and mouse y 1000, the compared y is 80.
			if ( UnityInput.mousePosition.x >= rc.xMin &&
				 UnityInput.mousePosition.x <= rc.xMax &&
				 cam.pixelHeight-UnityInput.mousePosition.y >= rc.yMin &&
				 cam.pixelHeight-UnityInput.mousePosition.y <= rc.yMax )
			{
				res = true;
			}
		}

		GUI.skin.button.normal.background = null;
		GUI.skin.button.hover.background = null;
		GUI.skin.button.active.background = null;
		
		return res;
	}

	bool	GuiPowerButton(Rect rc, MagiPower power, Texture image, bool active)
	{
		// A power with an initial count of zero gets no button unless infinite mode is on.
		if (!InifinitePowers && mInitialPowersCount.GetPower( power) == 0)
		{
			return false;	// Non existing power, don't draw
		}	
		Texture	overTexture = active ? GuiSelectedPowerTexture : null;
		return GuiButton(rc, GuiGetPowerLabel(power), image, overTexture, true);
	}

	/// <summary>
	/// Clears the chosen power so that OnSelectDown goes into erase mode when the eraser is on.
	/// </summary>
	public void OnEraser()
	{
		m_CurrentPowerModel = null;
		isErasing = !isErasing;
	}

	public void		OnRetryBoard()
	{
		MagiHero.Single.Die(false);
	}

	public void OnRetryQuick()
	{
		MagiHero.Single.Die(true);
	}
	public void OnRetryBoardWhitoutPower()
	{
		// Removes all power zones before the retry, unlike OnRetryQuick.
		MagiPowerZone.DeleteAllPowerZone();
		MagiHero.Single.Die(true);
	}
	public void OnPressedRestart()
	{
		if (m_RestartDialog != null)
		{
			m_RestartDialog.gameObject.SetActive(true);
		}
	}

	public void OnPressedRestartNo()
	{
		if (m_RestartDialog != null)
		{
			m_RestartDialog.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Deletes this scene's save file before reloading, so the reloaded level starts without the
	/// painted zones. If there is no level manager, the respawn point is set to the current camera
	/// position and the active scene is reloaded by build index.
	/// </summary>
	public void OnPressedRestartYes()
	{
		if (m_RestartDialog != null)
		{
			m_RestartDialog.gameObject.SetActive(false);
		}

		MagiUtils.DeleteGameSave(gameObject.scene);

		if (MagiManageLevels.Single)
		{
			MagiManageLevels.Single.Transition_Callback(MagiManageLevels.Single.ReloadCurrentLevel, TransitionCamera.ETransition.None);
		}
		else
		{
			MagiBoard.SetCurrentAsRespawn(Camera.main.transform.position);
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
		}
	}
	
	/// <summary>
	/// Finds the "Painted" child that placed and loaded zones are put under. If it is missing, new
	/// zones stay at the scene root.
	/// </summary>
	void	Awake()
	{
		Array values = System.Enum.GetNames(typeof(MagiPower));
		m_PowerGuiTextures = new Texture[values.Length];
		m_PaintedFolder =  transform.Find(m_PaintedFolderName);
	}

	/// <summary>
	/// Takes over the cached singleton if another instance holds it. The power buttons are built
	/// only once, on the first enable.
	/// </summary>
	void OnEnable()
	{
		if (Single != null && Single != this )
		{
			_instance = this;
		}
		if (_powersUI == null)
			InitBoardPowers();
	}

	/// <summary>
	/// Clears the cache only if it points to this instance.
	/// </summary>
	void OnDisable()
	{
		if (Single == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Both lookups index by the power's integer value and throw if the array is shorter than the
	/// enum.
	/// </summary>
	public Texture	GetPowerTexture(MagiPower a_power)
	{
		return m_PowerGuiTextures[(int)a_power];
	}

	public GameObject	GetPowerModel(MagiPower a_power)
	{
		return m_PowerZoneModels[(int)a_power];
	}

	/// <summary>
	/// Uses the SpriteRenderer tint of the power's model. If there is no instance, model or
	/// renderer, it falls back to white.
	/// </summary>
	public static Color	GetPowerColor(MagiPower a_power)
	{
		if (Single != null)
		{
			GameObject	model = Single.GetPowerModel(a_power);
			if (model != null)
			{
				SpriteRenderer	sprite = model.GetComponent<SpriteRenderer>();
				if (sprite != null)
				{
					return sprite.color;
				}
			}
		}
		return Color.white;
	}

	public static Color GetCurPowerColor()
	{
		if (Single != null && Single.m_CurrentPowerModel != null)
		{
			SpriteRenderer sprite = Single.m_CurrentPowerModel.GetComponent<SpriteRenderer>();
			if (sprite != null)
			{
				return sprite.color;
			}
		}
		return Color.white;
	}

	/////////////////////////////////////////////////////////
	/// Save and loading into files
	////////////////////////////////////////////////////////

	
	// Save and reload some information about the scene
	// - what powers were available for the level
	// - what was painted
	public void		SaveGame()
	{
		string	savePath = MagiUtils.GetGameSavePath(gameObject.scene);
		// Saves nothing when MagiUtils returns an empty path for this scene.
		if (savePath != string.Empty)
		{
			Debug.LogFormat(this, "Game saved to {0}.", savePath);
			SaveGameToFile(savePath);
		}
	}

	public void		LoadGame()
	{
		string	savePath = MagiUtils.GetGameSavePath(gameObject.scene);
		if (File.Exists(savePath))
		{
			// Existing painted zones are removed first so that the loaded zones don't add to them.
			DeleteAllPaintZones();
			LoadGameFromFile(savePath);
			Debug.LogFormat(this, "Game loaded from {0}.", savePath);
		}
		else
		{
			Debug.LogFormat(this, "Can't load game, can't find file {0}", savePath);
		}
	}

	////////////////////////////////////////////////////////
	/// Activate paint mode
	//////////////////////////////////////////////////

	// Exit paint mode
	public void		ExitPaintMode()
	{
		MagiCamera	cam = MagiManageCamera.Single.GetMainCamera().GetComponent<MagiCamera>();
		foreach (var btn in BtnPaintActive) {
			btn.SetActive(false);
		}
		foreach (var btn in BtnPaintNotActive){
			btn.SetActive(true);
		}
		cam.BlendTo(null);
		PowerUIRoot.gameObject.SetActive(false);

		mPaintActive = false;
		BtnRestart.SetActive(true);
		BtnPlay.SetActive(false);

		if (forceDisablePlay)
		{
			BtnRestart.SetActive(false);
			BtnPlay.SetActive(false);
		}
	}

	// Enter Paint mode
	public void EnterPaintMode(Camera a_zoomCamera)
	{
		Camera mainCamera = MagiManageCamera.Single.GetMainCamera();
		MagiCamera	cam = mainCamera.GetComponent<MagiCamera>();
		cam.ResetCamera();
		cam.BlendTo(a_zoomCamera);
		foreach (var btn in BtnPaintActive) {
			btn.SetActive(true);
		}
		foreach (var btn in BtnPaintNotActive){
			btn.SetActive(false);
		}

		mPaintActive = true;

		PowerUIRoot.gameObject.SetActive(true);
		BtnRestart.SetActive(false);
		BtnPlay.SetActive(true);

		if (forceDisablePlay)
		{
			BtnRestart.SetActive(false);
			BtnPlay.SetActive(false);
		}
	}

	// Draw wrong model if not allow a new power on zone
	bool	UpdateSelectionValidity()
	{
		// Creates the marker again if it has been destroyed, then hides it. It is shown again only
		// while there is an overlap.
		if (!modelWrongInstantiate)
		{
			modelWrongInstantiate = Instantiate(WrongPlaceModel);
		}
		modelWrongInstantiate.SetActive(false);

		if (mSelectedZone != null)
		{
			if (MagiPowerZone.GetPaintedPowerZoneAt(mSelectedZone.transform.position, mSelectedZone.Radius - AllowOverlap, mSelectedZone) != null)
			{
				modelWrongInstantiate.transform.position = mSelectedZone.transform.position;
				modelWrongInstantiate.SetActive(true);
				return false;
			}
		}
		return true;
	}

	// Handle keyboard input
	void			Update()
	{
		if (UnityInput.GetKeyDown(KeyCode.F2))
		{
			SaveGame();
		}
		if (UnityInput.GetKeyDown(KeyCode.F3))
		{
			LoadGame();
		}
		if (UnityInput.GetKeyDown(KeyCode.P))
		{
			mInifinitePowers = !mInifinitePowers;
		}
		if (UnityInput.GetKeyDown(KeyCode.Alpha1))
		{
			m_CurrentPowerModel = null;
		}
		if (UnityInput.GetKeyDown(KeyCode.Alpha2))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.Dash);
		}
		if (UnityInput.GetKeyDown(KeyCode.Alpha3))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.Fire);
		}
		if (UnityInput.GetKeyDown(KeyCode.Alpha5))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.Bareer);
		}
		if (UnityInput.GetKeyDown(KeyCode.Alpha6))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.Jet);
		}
		if (UnityInput.GetKeyDown(KeyCode.Alpha7))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.Grenade);
		}
		if (UnityInput.GetKeyDown(KeyCode.Alpha8))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.Teleport);
		}
		if (UnityInput.GetKeyDown(KeyCode.Alpha9))
		{
			m_CurrentPowerModel = GetPowerModel(MagiPower.InstantStop);
		}
		UpdateUIPowers();
	}
	/// <summary>
	/// Destroys the zone being dragged without refunding its count, and clears the chosen power.
	/// </summary>
	public void		ResetSelection()
	{
		m_CurrentPowerModel = null;
		if (mSelectedZone)
		{
			Destroy(mSelectedZone.gameObject);
		}
	}
	/// <summary>
	/// In erase mode it deletes the zone within 0.2 of the pointer and gives its count back, unless
	/// the zone is marked m_preventDelete. Otherwise it grabs the zone under the pointer and keeps
	/// the offset so the zone doesn't jump to the cursor.
	/// </summary>
	public void		OnSelectDown(Vector3 pos)
	{
		if (!IsPaintActive)
		{
			return;
		}
		SoundPowerActivation(audioGrab);

		FxGrab.transform.position = pos;
		MagiFx.PlayFxGroup(FxGrab);

		if ( m_CurrentPowerModel == null && _isErasing )
		{
			MagiPowerZone	currentPowerZone = MagiPowerZone.GetPowerZoneAt(pos, 0.2f);
			if (currentPowerZone != null && !currentPowerZone.m_preventDelete)
			{
				mCurrentPowersCount.ModifyPower(currentPowerZone.Power, 1);
				Destroy(currentPowerZone.gameObject);
			}
		}
		else
		{
			mSelectedZone = MagiPowerZone.GetPowerZoneAt(pos, 0);
			
			if ( mSelectedZone != null)
			{
				if (!mSelectedZone.m_preventDelete)
				{
					mSelectedZoneOffset = mSelectedZone.transform.position - pos;
					mSelectedZone.ChangeAlpha(1f);
				}
				else
				{
					mSelectedZone = null;
				}
			}
		}
	}
	public void		OnSelectUp(Vector3 pos)
	{
		if (!IsPaintActive)
		{
			return;
		}

		// True unless the pointer is released over the power bar or one of its children. A zone
		// dropped onto the bar is treated as a rejected drop.
		bool	PowerInRB = true;

		Transform pointedObj = StandaloneInputModuleCustom.LastPointerEventData.pointerCurrentRaycast.gameObject?StandaloneInputModuleCustom.LastPointerEventData.pointerCurrentRaycast.gameObject.transform:null;
		while(pointedObj)
		{
			if (pointedObj == PowerUIRoot.transform)
			{
				PowerInRB = false;
				break;
			}
			if (pointedObj)
				pointedObj = pointedObj.parent;
		}

		SoundPowerActivation(audioRelease);

		FxRelease.transform.position = pos;
		MagiFx.PlayFxGroup(FxRelease);

		if (mSelectedZone != null)
		{
			// A drop is rejected if the zone overlaps another painted zone, lands on the power bar
			// or falls outside the current board. A rejected zone is destroyed and its count is
			// given back. An accepted zone is dimmed to half alpha.
			if (MagiPowerZone.GetPaintedPowerZoneAt(mSelectedZone.transform.position, mSelectedZone.Radius - AllowOverlap, mSelectedZone) != null ||
				!PowerInRB || !MagiBoard.GetCurrent().IsInBoard(pos))
			{
				SoundPowerActivation(audioDelete);
				mCurrentPowersCount.ModifyPower(mSelectedZone.Power, 1);
				Destroy(mSelectedZone.gameObject);
			}
			else
			{
				mSelectedZone.ChangeAlpha(1f / 2);
			}
		}
		mSelectedZone = null;
		UpdateSelectionValidity();
	}

	/// <summary>
	/// Called while the pointer is held. It moves the grabbed zone with the pointer, or, if nothing
	/// is grabbed and a power is chosen, spends one count to create a new zone. The next calls then
	/// drag that new zone.
	/// </summary>
	public void		OnSelectStay(Vector3 pos)
	{
		if (!IsPaintActive)
		{
			return;
		}

		bool	PowerButtonPressed = true;
		Transform	pointedObj = StandaloneInputModuleCustom.LastPointerEventData.pointerCurrentRaycast.gameObject?StandaloneInputModuleCustom.LastPointerEventData.pointerCurrentRaycast.gameObject.transform:null;
		while(pointedObj)
		{
			// Holding over the power bar, Play or Restart, or any of their children, doesn't paint
			// or drag.
			if (pointedObj == PowerUIRoot.transform || pointedObj == BtnPlay.transform || pointedObj == BtnRestart.transform)
			{
				PowerButtonPressed = false;
				break;
			}
			if (pointedObj)
				pointedObj = pointedObj.parent;
		}
		
		if (!PowerButtonPressed)
		{
			return;
		}

		if (mSelectedZone != null)
		{
			Vector3		destPos = pos + mSelectedZoneOffset;
			mSelectedZone.transform.position = destPos;
			UpdateSelectionValidity();
		}
		else if (m_CurrentPowerModel != null)
		{
			MagiPowerZone zone = m_CurrentPowerModel.GetComponent<MagiPowerZone>();
			if (mCurrentPowersCount.GetPower(zone.Power) > 0)
			{
				mCurrentPowersCount.ModifyPower(zone.Power, -1);
				GameObject newModel = Instantiate(m_CurrentPowerModel);
				newModel.transform.rotation = Quaternion.AngleAxis(0.0f, Vector3.forward);
				newModel.transform.position = pos;
				if (m_PaintedFolder != null)
				{
					newModel.transform.parent = m_PaintedFolder;
				}
				mSelectedZone = newModel.GetComponent<MagiPowerZone>();
				// A new zone is created at the pointer, so it uses a zero offset and is dragged
				// with its center on the cursor.
				mSelectedZoneOffset = Vector3.zero;
				UpdateSelectionValidity();
			}
		}
	}

	/// <summary>
	/// All interaction sounds share one AudioSource, so a new clip cuts off the one still playing.
	/// </summary>
	void SoundPowerActivation(AudioClip clip, bool isLooping = false)
	{
		audioPower2d.clip = clip;
		audioPower2d.loop = isLooping;
		audioPower2d.Play();
	}

	void UpdateUIPowers()
	{
		// Skips the null slots below index 2 and any hidden buttons.
		for (int i = 0; i < _powersUI.Length; ++i)
		{
			if (_powersUI[i] != null)
			{
				if (_powersUI[i].rootPower.activeSelf == true)
				{
					_powersUI[i].quantity.text = mCurrentPowersCount.GetPower((MagiPower)i).ToString();
				}
			}
		}
	}

	////////////////////////////////////////////////////////
	/// Paint mode
	//////////////////////////////////////////////////

	void		SaveGameToFile(string a_savePath)
	{
		Debug.LogFormat(this, "Saving to {0}", a_savePath);
		SaveData	save = new SaveData();

		// The board name is stored so that loading can find the board again with GameObject.Find.
		// A duplicate name in the scene would make that lookup ambiguous.
		if ( MagiBoard.GetCurrent() != null)
		{
			// Save activated board name
			save.ActiveBoardName = MagiBoard.GetCurrent().gameObject.name;
		}
		// Save available powers
		save.Powers = new MagiAvailablePowerSetup(mCurrentPowersCount);
		// Save every zones
		foreach (MagiPowerZone t in MagiPowerZone.Painted)
		{
			MagiZoneData	zone = new MagiZoneData();
			zone.X = t.transform.position.x;
			zone.Y = t.transform.position.y;
			zone.Power = t.Power;
			save.Paint.Zones.Add(zone);
		}
		// Save to disk
		MagiUtils.WriteObjectToFile(a_savePath, save);
	}

	/// <summary>
	/// Casts the file contents to SaveData. The saved power counts are not used; counts are rebuilt
	/// from the initial setup minus one for each restored zone. With 3 Fire at start and 2 Fire
	/// zones restored, 1 Fire is left.
	/// </summary>
	void		LoadGameFromFile(string a_savePath)
	{
		Debug.LogFormat(this, "Loaded from {0}", a_savePath);
		SaveData	loadedSave = (SaveData)MagiUtils.ReadObjectFromFile(a_savePath);

		// Activate activated board
		GameObject	board = GameObject.Find(loadedSave.ActiveBoardName);
		if (board != null)
		{
			MagiBoard	magiBoard = board.GetComponent<MagiBoard>();
			if (magiBoard != null && magiBoard != MagiBoard.GetCurrent())
			{
				magiBoard.ActivateBoard(true);
			}
		}

		// Reset available powers
		MagiAvailablePowerSetup	newSetup = new MagiAvailablePowerSetup(mInitialPowersCount);

		// Restore all paint save
		foreach (MagiZoneData z in loadedSave.Paint.Zones)
		{
			GameObject model = GetPowerModel(z.Power);
			if (model != null)
			{
				// Create the path zone
				GameObject newModel = Instantiate(model);
				newModel.SetActive(true);
				MagiPowerZone newModelPowerZone = newModel.GetComponent<MagiPowerZone>();
				newModelPowerZone.transform.position = new Vector3(z.X, z.Y, 0.0f);
				if (m_PaintedFolder != null)
				{
					newModel.transform.parent = m_PaintedFolder;
				}
				// Remove one count because we are restoring the zone
				newSetup.ModifyPower(newModelPowerZone.Power, -1);
			}
		}
		if (newSetup != null)
		{
			Debug.Log("reseting powers", this);
			mCurrentPowersCount = newSetup;
		}
	}

	/// <summary>
	/// Copies the setup into both tables, then takes off the zones of each power that already exist
	/// in the scene. Powers with zero initial count have their buttons hidden. Needs _powersUI,
	/// which OnEnable builds.
	/// </summary>
	public void ResetPaintLevel(MagiAvailablePowerSetup setup)
	{
		mInitialPowersCount = new MagiAvailablePowerSetup(setup);
		mCurrentPowersCount = new MagiAvailablePowerSetup(setup);
		Array values = Enum.GetValues(typeof(MagiPower));
		for (int i = 2; i < values.Length; ++i)
		{
			mCurrentPowersCount.ModifyPower((MagiPower)i, -MagiPowerZone.GetPowerQt((MagiPower)i));
			if (mInitialPowersCount.GetPower((MagiPower)i) == 0)	// Power is not available
			{
				_powersUI[i].rootPower.SetActive(false);
			}
			else
			{
				_powersUI[i].rootPower.SetActive(true);
				_powersUI[i].quantity.text = mCurrentPowersCount.GetPower((MagiPower)i).ToString();
			}
		}
	}
	
	public void		DeleteAllPaintZones()
	{
		// Gathers the objects first and destroys them afterward, so MagiPowerZone.Painted is not
		// being iterated during the destroy calls.
		List<GameObject>	toDestroy = new List<GameObject>();
		foreach (MagiPowerZone t in MagiPowerZone.Painted)
		{
			toDestroy.Add(t.gameObject);
		}
		foreach (GameObject t in toDestroy)
		{
			Destroy(t);
		}
	}

    public void	OnSwitchToAction()
    {
        if (IsPaintActive)
        {
			ExitPaintMode();
        }
    }

	public void OnStartClick()
	{
		ExitPaintMode();
	}

	void OnApplicationQuit()
	{
	}

	public void		OnCheat_FinishLevel()
	{
		MagiEndLevel	end = FindObjectOfType<MagiEndLevel>();
		if (end != null)
		{
			end.FinishLevel();
		}
	}

	/// <summary>
	/// Cheat to skip a board: it activates the next board, or, on the last board, moves the hero to
	/// the level end.
	/// </summary>
	public void		OnCheat_Board()
	{
		MagiBoard	board = MagiBoard.GetCurrent();
		if (board)
		{
			MagiBoardEnd	boardEnd = GameActions.GetComponentHierarchy<MagiBoardEnd>(board.transform);
			if (boardEnd)
			{
				if (boardEnd.NextBoard)
				{
					// Direct set board
					boardEnd.NextBoard.ActivateBoard(true);
				}
				else 
				{
					// Because it is the last board of the level, move at the end of the level
					MagiEndLevel	end = FindObjectOfType<MagiEndLevel>();
					if (end != null)
					{
						MagiHero.Single.transform.position = end.transform.position;
					}
				}
			}
		}
	}

	public void		EnableUI()
	{
		// Takes the first Canvas among this object and its children and throws if there is none.
		GetComponentInChildren<Canvas>().enabled = true;
	}
	
	public void		DisableUI()
	{
		GetComponentInChildren<Canvas>().enabled = false;
	}

	bool mInifinitePowers = false;
	bool mPaintActive = false;

	MagiPowerZone	mSelectedZone = null;
	Vector3			mSelectedZoneOffset;

	GameObject      m_CurrentPowerModel = null;

	static MagiPainter2	_instance = null;

	bool init = false;
}
