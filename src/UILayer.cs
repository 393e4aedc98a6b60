using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Gère les calques d'interfaces
/// </summary>
public class UILayer : MonoBehaviour
{
#region Variables Events Unity
    /// <summary>
    /// Indique s'il faut utiliser des animations pour activer l'interface
    /// </summary>
    [SerializeField]
    bool useAnimator = false;

    [SerializeField]
    DataEnum_Animation show;
    [SerializeField]
    DataEnum_Animation hide;
    #endregion

#region Variables Prefab
    //Gestion des boutons de l'interface
    UnityEngine.UI.Selectable[] buttons = null;
    //Gestion des images des boutons présents dans l'interface
    UIDeviceButtons[] deviceButtons = null;

    //Périphérique courant de cette interface
    protected InputDevice device;
    //Bouton sélectionné précédemment
    UnityEngine.UI.Selectable lastSelected = null;

    //Animator
    Animator animator = null;
    Animator Anim
    {
        get
        {
            if (!animator)
                animator = GetComponent<Animator>();

            return animator;
        }
    }
    #endregion

#region Variables Scripts
    //Manager de l'interface
    public UIManager manager;
    #endregion

#region Variables Natives
    //Détermine si cet objet à déjà été initialisé
    bool init = false;
    //Selectionnable précédemment choisit
    GameObject previousSelected = null;

    [SerializeField]
    protected bool keepNavigation = true;
    public bool KeepNavigation
    {
        get { return keepNavigation; } 
    }
    #endregion

#region Fonctions Natives
    //Initialisation de l'interface
    public void Init()
    {
        if (init)
            return;

        // Input axes are defined once, by whichever layer is initialised first.
        if (!InputManager.Defined)
        {
            InputManager.MultiTouch = true;
            InputManager.DefineAxisInputs("Mouse X", "Mouse Y", "Horizontal", "Vertical");
        }

        init = true;

        buttons = GameActions.GetComponentsHierarchy<UnityEngine.UI.Selectable>(transform);
        deviceButtons = GameActions.GetComponentsHierarchy<UIDeviceButtons>(transform);

        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i])
            {
                Navigation n = buttons[i].navigation;
                // With keepNavigation off, no selectable in this layer can move focus. Navigation
                // is a struct, so the edited copy must be assigned back.
                if (!keepNavigation)
                    n.mode = Navigation.Mode.None;

                buttons[i].navigation = n;
            }
        }

        // Clears a selection left by another layer before this layer picks its own.
        if (EventSystem.current)
            EventSystem.current.SetSelectedGameObject(null);

        ButtonNavigation(lastSelected);
        // Starts in the device last seen by any layer, so a newly shown layer matches the current
        // input.
        device = UIManager.lastDevice;
    }

    //Quand l'objet est activé
    protected virtual void OnEnable()
    {
        // Init runs once. Each later enable only restores the selection and refreshes the device
        // icons.
        if (!init)
            Init();

        ButtonNavigation(lastSelected);
        device = UIManager.lastDevice;
        UpdateDevice();
    }

    //Permet de savoir quel périphérique est actuellement utilisé par l'utilisateur
    protected virtual void Update()
    {
        // Update waits for Init, since buttons and deviceButtons are null until then.
        if (!init)
            return;

        // A handler runs only when the device differs from the stored one, not every frame.
        switch (InputManager.GetDevice())
        {
            case InputDevice.Keyboard:
                if (device != InputDevice.Keyboard)
                    OnChangeToKeyboard();
                break;
            case InputDevice.Mouse:
                if (device != InputDevice.Mouse)
                    OnChangeToMouse();
                break;
            case InputDevice.Pad:
                if (device != InputDevice.Pad)
                    OnChangeToPad();
                break;
            case InputDevice.Touch:
                if (device != InputDevice.Touch)
                    OnChangeToTouch();
                break;
        }

        UpdateSelection();
    }

    //Met à jour la sélection
    void UpdateSelection()
    {
        if (!keepNavigation)
            return;

        switch (device)
        {
            case InputDevice.Keyboard:
                break;
            case InputDevice.Pad:
                break;
            case InputDevice.Mouse:
                // In mouse mode the selection follows the hover: the first hovered object with a
                // Selectable, or null when there is none.
                if(EventSystem.current && EventSystem.current.currentInputModule as StandaloneInputModuleCustom)
                    EventSystem.current.SetSelectedGameObject((EventSystem.current.currentInputModule as StandaloneInputModuleCustom).LastPointerData().hovered.Find(x => x.GetComponent<Selectable>()));
                break;
        }

        // The selection sound plays only when the selection changes to a non-null object.
        // lastSelected keeps it so focus can be restored after a device change.
        if (EventSystem.current && EventSystem.current.currentSelectedGameObject != previousSelected)
        {
            previousSelected = EventSystem.current.currentSelectedGameObject;

            if (previousSelected != null)
            {
                lastSelected = previousSelected.GetComponent<Selectable>();

                SelectableSound s = previousSelected.GetComponent<SelectableSound>();

                if (s != null)
                    s.PlaySelected();
            }
        }
    }

    //Mise à jour du périphérique
    protected void UpdateDevice()
    {
        // Must only run after Init, because deviceButtons is still null before it.
        for (int i = 0; i < deviceButtons.Length; i++)
        {
            if (deviceButtons[i])
                deviceButtons[i].ChangeDevice(device);
        }
    }
    #endregion

#region Gestionnaires
    //Activation du calque
    public virtual void ActivateLayer()
    {
        // Buttons are enabled before the layer is shown. On the animator path, showing the object
        // is left to the show animation.
        SetInterractable(true);

        //Active l'objet de l'interface (Le bouton de lancement de l'interface est pris en compte)
        if (useAnimator)
            GameActions.PlayAnimations(show);
        else
            gameObject.SetActive(true);

        enabled = true;
    }

    /// <summary>
    /// Gère les boutons du calque
    /// </summary>
    /// <param name="action">Valeur indiquant si l'action est permise ou non</param>
    public void SetInterractable(bool action)
    {
        // Disabling the component also stops Update, so device changes are not tracked while the
        // layer is non-interactive.
        enabled = action;

        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i])
                buttons[i].enabled = action;
        }

        for (int i = 0; i < deviceButtons.Length; i++)
        {
            // Enabling still leaves an icon hidden if it has no sprite for the current device.
            if (action && deviceButtons[i])
            {
                deviceButtons[i].Enabling();
            }
            else if (deviceButtons[i])
            {
                deviceButtons[i].Disabling();
            }
        }
    }

    //Désactivation du calque
    public virtual void DeactivateLayer()
    {
        // Buttons are disabled before the hide animation or deactivation starts.
        SetInterractable(false);

        //Désactive l'objet du calque
        if (useAnimator)
            GameActions.PlayAnimations(hide);
        else
            gameObject.SetActive(false);
    }

    //Gestion de la barre de navigation
    protected void ButtonNavigation(UnityEngine.UI.Selectable toSelect = null)
    {
        //Si la navigation n'est pas conservée, on reset
        if (!keepNavigation)
        {
            if (EventSystem.current && EventSystem.current.currentInputModule)
                EventSystem.current.SetSelectedGameObject(null);

            return;
        }

        //Si l'index n'est pas valide, on prend le premier
        int i = GameActions.IndexOf<UnityEngine.UI.Selectable>(buttons, toSelect);
        // A null or unknown toSelect falls back to index 0.
        if (i < 0 || i >= buttons.Length)
            i = 0;

        //Détermine la sélection du premier bouton
        for (int j = 0; j < buttons.Length; j++)
        {
            if (j == i)
            {
                // Only a button with Explicit navigation can take the initial selection. If it is
                // inactive, the target moves on to the next index.
                if (buttons[j] && buttons[j].navigation.mode == Navigation.Mode.Explicit)
                {
                    // Turning a Selectable off and on again clears any leftover highlighted or
                    // pressed look.
                    buttons[j].enabled = false;
                    buttons[j].enabled = true;

                    if (!buttons[j].gameObject.activeInHierarchy)
                    {
                        i++;
                        buttons[j].enabled = false;
                        buttons[j].enabled = true;

                        continue;
                    }
                    else
                        buttons[j].Select();

                    continue;
                }
            }

            //Sinon on reset les boutons de navigation
            if (buttons[j])
            {
                // A target button that is not Explicit passes the choice on to the next index.
                if (j == i)
                    i++;

                buttons[j].enabled = false;
                buttons[j].enabled = true;
            }
        }

        //On sélectionne le premier bouton si écart
        if (i < 0 || i >= buttons.Length)
        {
            for (int j = 0; j < buttons.Length; j++)
            {
                if (buttons[j].navigation.mode == Navigation.Mode.Explicit)
                {
                    buttons[j].Select();
                    break;
                }
            }
        }
    }

    //Gestion des autres périphériques grâce aux boutons
    protected void OtherNavigation()
    {
        //Si on ne peut pas utiliser les boutons on force l'utilisation normale
        if (!keepNavigation)
            return;

        //On reset pour leur redonner une sélection.
        for (int i = 0; i < buttons.Length; i++)
        {
            // Mouse and touch use no focus, so every button is reset to drop highlights left by
            // keyboard or pad focus.
            if (buttons[i])
            {
                buttons[i].enabled = false;
                buttons[i].enabled = true;
            }
        }
    }

    //Lance le mode "Clavier / NoPad".
    protected virtual void OnChangeToKeyboard()
    {
        if (device != InputDevice.Keyboard || device != InputDevice.Mouse)
            Cursor.visible = true;

        // When coming from pad, the current selection is kept as it is.
        if (device != InputDevice.Pad)
            ButtonNavigation(lastSelected);

        device = InputDevice.Keyboard;
        // Stored in UIManager so other layers start in the same device.
        UIManager.lastDevice = device;
        // The custom input module processes mouse events only in mouse mode. Touch leaves this
        // flag unchanged.
        StandaloneInputModuleCustom.ActivateMouseProcess = false;

        UpdateDevice();
    }

    //Lance le mode "Souris".
    protected virtual void OnChangeToMouse()
    {
        if (device != InputDevice.Keyboard || device != InputDevice.Mouse)
            Cursor.visible = true;

        device = InputDevice.Mouse;
        UIManager.lastDevice = device;
        StandaloneInputModuleCustom.ActivateMouseProcess = true;

        OtherNavigation();

        UpdateDevice();
    }

    //Lance le mode "Pad".
    protected virtual void OnChangeToPad()
    {
        // The system cursor is hidden for pad and touch.
        if (device != InputDevice.Pad)
            Cursor.visible = false;

        // When coming from keyboard, the current selection is kept as it is.
        if (device != InputDevice.Keyboard)
            ButtonNavigation(lastSelected);

        device = InputDevice.Pad;
        UIManager.lastDevice = device;
        StandaloneInputModuleCustom.ActivateMouseProcess = false;

        UpdateDevice();
    }

    //Lance le mode "Tactile".
    protected virtual void OnChangeToTouch()
    {
        if (device != InputDevice.Touch)
            Cursor.visible = false;

        device = InputDevice.Touch;
        UIManager.lastDevice = device;

        OtherNavigation();

        UpdateDevice();
    }
    #endregion
}
