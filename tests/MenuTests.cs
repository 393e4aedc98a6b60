/*
 * Builds small UI scenes in code and drives them with simulated mouse, key and pad input. The
 * tests cover input-device switching (sprites, pad-only objects, cursor, mouse processing),
 * UILayer selection rules, the in-game menu's exit confirmation and exit save, tutorial paging,
 * the wrapping quality selector, PassOnCancel scene loading and UI_Fade's animation. Ui, UiButton,
 * Layer and Icon assemble the hierarchy, and Click holds the mouse for one frame and releases it
 * on the next. The internal helpers can also be called from other test classes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
	internal static GameObject Ui(Transform parent, string name, float x = 0, float y = 0)
	{
		// Creating the object with a RectTransform makes the localPosition below act as a UI
		// position under a canvas.
		var go = new GameObject(name, typeof(RectTransform));
		// Passing false keeps the local values as given instead of preserving a world position.
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	internal static Button UiButton(Transform parent, string name, float x, float y, Navigation.Mode mode = Navigation.Mode.Explicit)
	{
		GameObject go = Ui(parent, name, x, y);
		go.AddComponent<Image>();
		Button b = go.AddComponent<Button>();
		// Explicit mode with no neighbours set. The selection test shows that a layer skips
		// Automatic buttons when it picks its first selection.
		b.navigation = new Navigation { mode = mode };
		return b;
	}

	/// <summary>
	/// Press and release fall on separate frames so the event system sees a full click at one
	/// point.
	/// </summary>
	internal static void Click(float x, float y)
	{
		Host.SetMouse(x, y);
		Host.HoldMouse(0);
		Frames(1);
		Host.HoldMouse(0, false);
		Frames(1);
	}

	static bool[] Shown(GameObject[] all) { return System.Array.ConvertAll(all, g => g.activeSelf); }

	static GameObject Layer(string name)
	{
		GameObject go = Ui(null, name);
		go.AddComponent<Canvas>();
		return go;
	}

	static Image Icon(Transform parent, Sprite keyboard, Sprite pad, GameObject companion = null)
	{
		GameObject go = Ui(parent, "Icon");
		Image image = go.AddComponent<Image>();
		// Set returns the component, so the three fields chain on one line. The companion is
		// hidden together with the icon when the current device has no sprite, as the second test
		// shows.
		go.AddComponent<UIDeviceButtons>().Set("keyboardButton", keyboard).Set("padButton", pad).Set("disableOnEmpty", companion);
		return image;
	}

	[Fact]
	public void DeviceSwitching_SwapsIconsAndObjects()
	{
		Sprite key = Placeholders.Sprite("key"), pad = Placeholders.Sprite("pad");
		Image icon = null;
		GameObject padOnly = null;
		LoadScene("menu", () =>
		{
			RootScene.EventSystem();
			GameObject layer = Layer("Layer");
			icon = Icon(layer.transform, key, pad);
			padOnly = Ui(layer.transform, "PadHint");
			padOnly.AddComponent<UIDeviceObjects>().Set("activeOnPad", true);
			layer.AddComponent<UILayer>();
		});
		Frames(1);
		Assert.Same(key, icon.sprite);
		Assert.False(padOnly.activeSelf);

		// A pad button switches the device to Pad. That swaps the sprite and shows pad-only
		// objects, and it also hides the cursor and stops mouse processing.
		Host.HoldKey(KeyCode.JoystickButton3);
		Frames(1);
		Assert.Equal(InputDevice.Pad, UIManager.lastDevice);
		Assert.Same(pad, icon.sprite);
		Assert.True(padOnly.activeSelf);
		Assert.False(Cursor.visible);
		Assert.False(StandaloneInputModuleCustom.ActivateMouseProcess);

		Host.HoldKey(KeyCode.JoystickButton3, false);
		// The button is released first, and moving the mouse then switches back to Mouse. The test
		// runs two frames for that switch.
		Host.SetMouse(300, 200);
		Frames(2);
		Assert.Equal(InputDevice.Mouse, UIManager.lastDevice);
		Assert.Same(key, icon.sprite);
		Assert.False(padOnly.activeSelf);
		Assert.True(Cursor.visible);
		Assert.True(StandaloneInputModuleCustom.ActivateMouseProcess);

		// A keyboard key switches to Keyboard and leaves mouse processing off.
		Host.HoldKey(KeyCode.X);
		Frames(1);
		Assert.Equal(InputDevice.Keyboard, UIManager.lastDevice);
		Assert.False(StandaloneInputModuleCustom.ActivateMouseProcess);
	}

	[Fact]
	public void DeviceIcons_HiddenWithoutSprite_NewLayerStartsInLastDevice()
	{
		Sprite key = Placeholders.Sprite("key"), pad = Placeholders.Sprite("pad");
		Image noPad = null, other = null;
		GameObject companion = null, otherLayer = null;
		UILayer layer = null;
		LoadScene("menu", () =>
		{
			RootScene.EventSystem();
			GameObject go = Layer("Layer");
			companion = Ui(go.transform, "Label");
			noPad = Icon(go.transform, key, null, companion);
			layer = go.AddComponent<UILayer>();
			otherLayer = Layer("Other");
			other = Icon(otherLayer.transform, key, pad);
			otherLayer.AddComponent<UILayer>();
			otherLayer.SetActive(false);
		});
		Frames(1);
		Assert.True(noPad.enabled);
		Assert.True(companion.activeSelf);

		// This icon has no pad sprite, so on Pad its Image is disabled and its companion is
		// deactivated.
		Host.HoldKey(KeyCode.JoystickButton3);
		Frames(1);
		Assert.False(noPad.enabled);
		Assert.False(companion.activeSelf);

		// The inactive layer was never updated. It takes the pad sprite as soon as it is
		// activated, without waiting for a frame.
		otherLayer.SetActive(true);
		Assert.Same(pad, other.sprite);

		// Reactivating a layer keeps the pad state instead of falling back to the keyboard.
		layer.DeactivateLayer();
		layer.ActivateLayer();
		Assert.False(noPad.enabled);
		Assert.False(companion.activeSelf);

		// Releasing the pad button and running a frame ensures that X alone decides the device.
		Host.ReleaseAll();
		Frames(1);
		Host.HoldKey(KeyCode.X);
		Frames(1);
		Assert.True(noPad.enabled);
		Assert.Same(key, noPad.sprite);
		Assert.True(companion.activeSelf);
	}

	[Fact]
	public void LayerSelection_FirstExplicitButton_MouseHover_RestoredOnKeyboard()
	{
		AudioClip tick = Placeholders.Clip("tick");
		Button automatic = null, hidden = null, first = null, last = null;
		AudioSource sound = null;
		LoadScene("menu", () =>
		{
			RootScene.EventSystem();
			GameObject layer = Layer("Layer");
			automatic = UiButton(layer.transform, "Auto", 100, 100, Navigation.Mode.Automatic);
			hidden = UiButton(layer.transform, "Hidden", 200, 100);
			hidden.gameObject.SetActive(false);
			first = UiButton(layer.transform, "First", 300, 100);
			sound = first.gameObject.AddComponent<AudioSource>();
			first.gameObject.AddComponent<SelectableSound>().Set("selected", tick);
			last = UiButton(layer.transform, "Last", 500, 100);
			layer.AddComponent<UILayer>();
		});
		Frames(1);
		// The first selection skips the Automatic button and the inactive one, and lands on the
		// first active Explicit button. Selecting it plays the tick through SelectableSound.
		Assert.Same(first.gameObject, EventSystem.current.currentSelectedGameObject);
		Assert.Same(tick, sound.lastOneShot);

		// Hovering selects the button under the mouse, and moving off clears the selection. The
		// next keyboard input then reselects the last hovered button.
		Host.SetMouse(500, 100);
		Frames(1);
		Assert.Equal(InputDevice.Mouse, UIManager.lastDevice);
		Assert.Same(last.gameObject, EventSystem.current.currentSelectedGameObject);

		Host.SetMouse(900, 900);
		Frames(1);
		Assert.Null(EventSystem.current.currentSelectedGameObject);

		Host.HoldKey(KeyCode.X);
		Frames(1);
		Assert.Same(last.gameObject, EventSystem.current.currentSelectedGameObject);
	}

	[Fact]
	public void LayerWithoutNavigation_SelectsNothing()
	{
		Button b = null;
		LoadScene("menu", () =>
		{
			RootScene.EventSystem();
			GameObject layer = Layer("Layer");
			b = UiButton(layer.transform, "B", 100, 100);
			// With keepNavigation false, the layer sets its buttons' navigation to None and
			// selects nothing on activation.
			layer.AddComponent<UILayer>().Set("keepNavigation", false);
		});
		Frames(1);
		EventSystem.current.SetSelectedGameObject(b.gameObject);
		// Turning the layer off and on reruns its activation, which clears the selection made just
		// above.
		b.gameObject.transform.parent.gameObject.SetActive(false);
		b.gameObject.transform.parent.gameObject.SetActive(true);
		Assert.Null(EventSystem.current.currentSelectedGameObject);
		Assert.Equal(Navigation.Mode.None, b.navigation.mode);
	}

	[Fact]
	public void InGameMenu_ExitAsksConfirmation()
	{
		UI_InGameMenu menu = null;
		Canvas quit = null;
		Button options = null;
		int optionsPressed = 0;
		LoadScene("level1", () =>
		{
			RootScene.EventSystem();
			GameObject root = Layer("InGameMenu");
			menu = root.AddComponent<UI_InGameMenu>();
			Button exit = UiButton(root.transform, "Exit", 100, 100);
			options = UiButton(root.transform, "Options", 300, 100);
			GameObject confirm = Ui(root.transform, "Confirm");
			quit = confirm.AddComponent<Canvas>();
			Button no = UiButton(confirm.transform, "No", 700, 100);
			exit.onClick.AddListener(menu.ExitButtonPressed);
			no.onClick.AddListener(menu.NoButtonPressed);
			options.onClick.AddListener(() => optionsPressed++);
			menu.m_AllButtons = new[] { exit, options };
			menu.m_QuitMenu = quit;
		});
		Frames(1);
		Assert.False(quit.enabled);

		// Exit shows the quit canvas and disables every listed button, so the click on Options
		// that follows must not fire it.
		Click(100, 100);
		Assert.True(quit.enabled);
		Assert.All(menu.m_AllButtons, b => Assert.False(b.enabled));
		Click(300, 100);
		Assert.Equal(0, optionsPressed);

		// No hides the confirmation again, after which Options responds.
		Click(700, 100);
		Assert.False(quit.enabled);
		Click(300, 100);
		Assert.Equal(1, optionsPressed);
	}

	[Fact]
	public void InGameMenu_ExitGameSavesSlotAndQuits()
	{
		UI_InGameMenu menu = null;
		LoadScene("root", () =>
		{
			TestRoot.Build(MagiLevelState.None);
			menu = new GameObject("InGameMenu").AddComponent<UI_InGameMenu>();
			menu.m_AllButtons = new Button[0];
		});
		Frames(1);
		MagiSave.Single.SetSlotNbr(2);
		MagiSave.Single.GameData.WorldMapData.CurrentWaypoint = "wp3";

		menu.ExitGame();
		int frame = Time.frameCount;
		Frames(5);

		// An unchanged frame count after Frames(5) shows that ExitGame stopped the host from
		// running further frames.
		Assert.Equal(frame, Time.frameCount);
		Assert.False(MagiSave.IsSlotFree(2));
		// Switching to slot 0 before loading slot 2 means the waypoint checked next can only come
		// from slot 2's save.
		MagiSave.Single.SetSlotNbr(0);
		MagiSave.Single.LoadSlot(2);
		Assert.Equal("wp3", MagiSave.Single.GameData.WorldMapData.CurrentWaypoint);
	}

	[Fact]
	public void Tutorials_PageThroughToStartPrompt()
	{
		UI__tutorials tuto = null;
		GameObject[] pages = new GameObject[3];
		Button next = null, prev = null;
		Canvas prompt = null;
		// The map scene is registered before root loads, so Yes can load it by the name set in
		// m_WorldMapName.
		TestRoot.Scene("map");
		LoadScene("root", () =>
		{
			TestRoot.Build(MagiLevelState.None).m_WorldMapName = "map";
			RootScene.EventSystem();
			GameObject root = Layer("Tutorials");
			next = UiButton(root.transform, "Next", 100, 100);
			prev = UiButton(root.transform, "Prev", 300, 100);
			prompt = Ui(root.transform, "Begin").AddComponent<Canvas>();
			for (int i = 0; i < 3; i++) pages[i] = Ui(root.transform, "Page" + i);
			tuto = root.AddComponent<UI__tutorials>();
			tuto.BtnNext = next; tuto.BtnPrev = prev; tuto.BeginGameMenu = prompt;
			tuto.image01 = pages[0]; tuto.image02 = pages[1]; tuto.image03 = pages[2];
			next.onClick.AddListener(tuto.BtnNext_press);
			prev.onClick.AddListener(tuto.BtnPrev_press);
		});
		Frames(1);
		Assert.False(prompt.enabled);
		Assert.False(prev.interactable);
		Assert.Equal(new[] { true, false, false }, Shown(pages));

		Click(100, 100);
		Assert.True(prev.interactable);
		Assert.Equal(new[] { false, true, false }, Shown(pages));
		// Three Next clicks reach the last page, show the start prompt and make both arrows
		// non-interactable. A fourth click changes nothing.
		Click(100, 100);
		Click(100, 100);
		Assert.True(prompt.enabled);
		Assert.True(pages[2].activeSelf);
		Assert.False(next.interactable);
		Assert.False(prev.interactable);
		Click(100, 100);
		Assert.True(prompt.enabled);

		tuto.Btn_No_Press();
		Assert.False(prompt.enabled);
		Assert.True(next.interactable && prev.interactable);
		// Four Prev presses from page 2 stop at the first page instead of going past it.
		for (int i = 0; i < 4; i++) tuto.BtnPrev_press();
		Assert.Equal(new[] { true, false, false }, Shown(pages));
		tuto.BtnNext_press();
		Assert.True(pages[1].activeSelf);

		// Yes loads the world map and sets the manager's state to WorldMap.
		tuto.Btn_Yes_Press();
		Frames(5);
		Assert.Equal("map", Active);
		Assert.Equal(MagiLevelState.WorldMap, MagiManageLevels.Single.State);
	}

	[Fact]
	public void QualityNavigation_ShowsOneEntryAndWraps()
	{
		GameObject[] texts = null;
		QualitySettingsNavigation nav = null;
		LoadScene("options", () =>
		{
			texts = new[] { new GameObject("Low"), new GameObject("Mid"), new GameObject("High") };
			nav = new GameObject("Quality").AddComponent<QualitySettingsNavigation>().Set("SettingsTexts", texts);
		});
		Frames(1);
		Assert.Equal(new[] { true, false, false }, Shown(texts));

		// From entry 0, Previous wraps to the last index (2), and Next from 2 wraps back to 0.
		Assert.Equal(2, nav.PreviousQuality());
		Assert.Equal(new[] { false, false, true }, Shown(texts));
		Assert.Equal(0, nav.NextQuality());
		Assert.Equal(1, nav.NextQuality());
		Assert.Equal(new[] { false, true, false }, Shown(texts));
		nav.SetQuality(0);
		Assert.Equal(0, nav.GetQuality());
		Assert.Equal(new[] { true, false, false }, Shown(texts));

		// An out-of-range index hides every entry, and Next then returns -1. An empty list returns
		// -1 in both directions.
		nav.SetQuality(7);
		Assert.Equal(new[] { false, false, false }, Shown(texts));
		Assert.Equal(-1, nav.NextQuality());

		var empty = new GameObject("Empty").AddComponent<QualitySettingsNavigation>().Set("SettingsTexts", new GameObject[0]);
		Assert.Equal(-1, empty.NextQuality());
		Assert.Equal(-1, empty.PreviousQuality());
	}

	[Fact]
	public void PassOnCancel_LoadsNextSceneThroughManager()
	{
		// The scene to load is set on the LoadSceneCustom found on the same object as
		// PassOnCancel.
		TestRoot.Scene("intro", () => new GameObject("Skip").AddComponent<PassOnCancel>().GetComponent<LoadSceneCustom>().Set("nextScene", "menu"));
		TestRoot.Scene("menu");
		LoadScene("root", () =>
		{
			MagiManageLevels levels = TestRoot.Build(MagiLevelState.Intro);
			levels.m_Intro = "intro";
			levels.m_MainMenu = "menu";
		});
		Frames(5);
		Assert.Equal("intro", Active);

		// With the level manager present, Escape loads menu additively next to root, unloads intro
		// and sets the state to MainMenu.
		Host.HoldKey(KeyCode.Escape);
		Frames(5);
		Assert.Equal("menu", Active);
		Assert.Equal(MagiLevelState.MainMenu, MagiManageLevels.Single.State);
		Assert.True(SceneManager.GetSceneByName("root").isLoaded);
		Assert.False(SceneManager.GetSceneByName("intro").isLoaded);
	}

	[Fact]
	public void PassOnCancel_WithoutManagerLoadsSingleScene()
	{
		int loads = 0;
		Host.RegisterScene("next", () => { loads++; new GameObject("NextMarker"); });
		LoadScene("intro", () => new GameObject("Skip").AddComponent<PassOnCancel>().GetComponent<LoadSceneCustom>().Set("nextScene", "next"));
		Frames(1);
		// With no manager, a mouse press loads the next scene exactly once, replacing intro as the
		// only scene.
		Host.HoldKey(KeyCode.Mouse0);
		Frames(3);
		Assert.Equal(1, loads);
		Assert.Equal(1, SceneManager.sceneCount);
		Assert.Equal("next", Active);
	}

	[Fact]
	public void UIFade_FadesInThenOut()
	{
		CanvasGroup group = null;
		UI_Fade fade = null;
		LoadScene("menu", () =>
		{
			GameObject go = Ui(null, "Popup");
			group = go.AddComponent<CanvasGroup>();
			fade = go.AddComponent<UI_Fade>();
		});
		// Expected scale as a function of alpha. For example, alpha 0.25 gives 0.0625 / (0.0625 +
		// 0.5625) = 0.1.
		float Ease(float x) => x * x / (x * x + (1 - x) * (1 - x));
		Frames(3);
		float a = group.alpha;
		Assert.InRange(a, 0.1f, 0.5f);
		Assert.Equal(Ease(a), fade.transform.localScale.x, 4);
		Frames(1);
		// Alpha rises by 0.08 per frame, and after 12 more frames it is clamped at 1 with the
		// scale at one.
		Assert.Equal(a + 0.08f, group.alpha, 4);
		Frames(12);
		Assert.Equal(1f, group.alpha);
		Assert.Equal(Vector3.one, fade.transform.localScale);

		fade.FadeOut();
		Frames(6);
		a = group.alpha;
		Assert.InRange(a, 0.3f, 0.9f);
		Assert.Equal(Ease(a), fade.transform.localScale.y, 4);
		// Fading out brings alpha to 0 and the scale to zero within 16 frames.
		Frames(10);
		Assert.Equal(0f, group.alpha);
		Assert.Equal(Vector3.zero, fade.transform.localScale);
	}
}
