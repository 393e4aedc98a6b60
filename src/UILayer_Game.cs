using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// Calque gérant l'interface de jeu
/// </summary>
public class UILayer_Game : UILayer
{
#region Variables Unity
    //Permet de récupérer l'objet du curseur
    [SerializeField]
    GameObject cursor;
    //Permet de récupérer la taille de l'écran
    RectTransform cursorRect = null;
    //Position du curseur en 2D
    Vector3 lastOffset;

    //Défini l'élément joué lors d'une sélection
    [SerializeField]
    SelectableSound selectablePlay;

    //Récupère les altérations pour le déplacement joueur.
    [SerializeField]
    Selectable leftMove;
    [SerializeField]
    Selectable rightMove;
    [SerializeField]
    Selectable action;
    //Récupère les boutons à désactiver pour passer en mode solveur
    [SerializeField]
    GameObject[] touchInterface;

    //Variable qui correspond à la courve de décalage en fonction de la position de la finger (sur y)
    [SerializeField]
    AnimationCurve offsetCurve;

    //Variable de décalage
    [SerializeField]
    float offsetMax = 2;
    #endregion

#region Variables Native
    //Boutons de l'interface
    Selectable[] powers;

    //Store
    int currPosition = 0;
    //Indique si les boutons ont déjà été initialisés
    bool initiated = false;
    //Timer de la fonction retry
    float _retryTimer = 0;
    //Indique si un touché est actuellement en cours
    bool isDown = false;

    //Indique qu'on à un appui qui n'a pas encore été exploité
    bool justClicked = false;
    //Indique s'il nous faut utiliser le mode puzzle (mode résolution)
    bool puzzleMode = false;

    //Récupère la sensibilité du stick pour le déplacement du curseur.
    float Sensibility
    {
        get
        {
            // Falls back to 0.5 when no save object exists.
            return MagiSave.Single ? MagiSave.Single.OptionsData.GraphicData.sensibilityPad : 0.5f;
        }
    }

    //Store d'item
    class SelectState
    {
        Selectable item;
    }
    #endregion

#region Fonctions Natives
    /// <summary>
    /// Collects the power buttons under PowerUIRoot. Index 0 is never treated as a power.
    /// currPosition becomes the first active button after it, or -1 when there is none.
    /// </summary>
    void ActivateButtons ()
    {
        if(MagiPainter2.Single != null && MagiPainter2.Single.PowerUIRoot)
        {
            //Récupérer la liste des boutons dans l'interface.
            powers = GameActions.GetComponentsHierarchy<Selectable>(MagiPainter2.Single.PowerUIRoot.transform);
            //Position par défaut
            currPosition = -1;

            //Assignation des boutons
            for (int i = 0; i < powers.Length; i++)
            {
                //Permet de récupérer l'index de selection
                int temp = i;

                //Les curseurs de puissance, actifs ou non (l'index 0 n'en est pas un)
                if (i > 0)
                {
                    //Mise à jour de la dernière sélection
                    if (currPosition == -1 && powers[i].gameObject.activeInHierarchy)
                        currPosition = i;

                    // Listeners are added only on the first call that finds the power bar, so later
                    // NewBoardActivated calls do not stack them. Every power must be a
                    // ButtonRepeatable, or the cast throws. justClicked marks a press that began on a
                    // power, so the same frame's Submit does not start drawing.
                    if (!initiated)
                        ((ButtonRepeatable)powers[i]).onPointerDown.AddListener(delegate { ButtonSelected(temp); if (device == InputDevice.Touch || Application.isEditor) justClicked = true; });
                }
                else if(!initiated)
                    ((ButtonRepeatable)powers[i]).onPointerDown.AddListener(delegate { MagiPainter2.Single.ResetSelection(); ButtonSelected(temp); });
            }

            initiated = true;
        }
    }

    //Natives
    protected override void OnEnable()
    {
        // Rebuilds the power list each time a new board is activated.
        MagiPainter2.NewBoardActivated += ActivateButtons;

        // Forced off before base.OnEnable, so this layer never holds UI focus. The powers drive
        // selection instead.
        keepNavigation = false;

        base.OnEnable();

        if(device == InputDevice.Pad)
            cursor.SetActive(true);
        else
            cursor.SetActive(false);

        //Récupérer les informations de taille d'écran
        Camera c = MagiManageCamera.Single.GetMainCamera();

        // The pad cursor starts at the viewport centre (0.5, 0.5).
        lastOffset = new Vector3(0.5f, 0.5f, 0);
        cursorRect = cursor.transform.parent.transform as RectTransform;
        cursor.transform.position = new Vector3(cursorRect.sizeDelta.x * 0.5f, cursorRect.sizeDelta.y * 0.5f);

        ActivateButtons();
        SetInputsHero(true);
    }

    void SetInputsHero(bool value)
    {
        if (leftMove)
            leftMove.gameObject.SetActive(value);

        if (rightMove)
            rightMove.gameObject.SetActive(value);

        if (action)
            action.gameObject.SetActive(value);
    }

    protected override void Update()
    {
        base.Update();

        // Puzzle mode follows the painter's paint mode, whatever switched it.
        if (MagiPainter2.Single && puzzleMode != MagiPainter2.Single.IsPaintActive)
            SetGameMode(MagiPainter2.Single.IsPaintActive);

        //Gestion de la partie style solveur / score d'attaque
        if (puzzleMode)
        {
            //Annulation pour le mode score d'attaque.
            if (!MagiHero.Single || !MagiHero.Single.Dying)
            {
                //UI
                if (Input.GetButtonDown("Play"))
                {
                    // Play leaves puzzle mode through the painter.
                    if (selectablePlay)
                        selectablePlay.PlaySubmit();

                    MagiPainter2.Single.OnSwitchToAction();
                }


                //Gestion des curseurs
                Vector3 point = Vector3.zero;

                //liste des informartiosn à connaître par rapport à la souris
                if (device == InputDevice.Pad)
                {
                    //Déplacement de la souris
                    Camera c = MagiManageCamera.Single.GetMainCamera();
                    // The pad cursor is moved in viewport units (0 to 1), and lastOffset.z holds
                    // the camera's distance used by ViewportToWorldPoint.
                    if (cursor != null)
                    {
                        //Active le curseur
                        if (cursor.activeInHierarchy == false)
                            cursor.SetActive(true);

                        //Point d'ajustement pour la déformation de la direction gauche droite
                        float adjust = (float)Mathf.Max(c.pixelHeight, c.pixelWidth) / (float)Mathf.Min(c.pixelWidth, c.pixelHeight);

                        //Gestion de l'offset pour la mise à jour
                        float offsetX = Input.GetAxis("Horizontal") * Sensibility / 100.0f;
                        // The step is per frame, not per second. Example: Sensibility 0.5 and full
                        // stick gives 0.005 per frame. At 1920x1080, adjust is about 1.78, so Y
                        // moves 0.0089, and both axes travel about 9.6 px.
                        float offsetY = Input.GetAxis("Vertical") * Sensibility / 100.0f;

                        //Algorithme d'ajustement
                        if (c.pixelHeight > c.pixelWidth)
                            offsetX *= adjust;
                        else
                            offsetY *= adjust;

                        //Mise à jour du curseur
                        lastOffset = new Vector3(Mathf.Clamp01(lastOffset.x + offsetX), Mathf.Clamp01(lastOffset.y + offsetY), -c.transform.position.z);
                        cursor.transform.position = new Vector3(lastOffset.x * cursorRect.sizeDelta.x, lastOffset.y * cursorRect.sizeDelta.y);
                    }

                    //Navigation dans les powers
                    if (Input.GetButtonDown("PowerNavigation"))
                    {
                        // Starts at the current index, so a zero axis leaves the selection
                        // unchanged.
                        int match = currPosition;

                        //Getion de la navigation standard
                        if (Input.GetAxisRaw("PowerNavigation") < 0)
                            match = GetNextIndex(currPosition, false);
                        else if (Input.GetAxisRaw("PowerNavigation") > 0)
                            match = GetNextIndex(currPosition, true);

                        if (match != currPosition)
                        {
                            //Réinitialisation des bouton pour trigger les bonnes transitions
                            if (currPosition >= 0 && currPosition < powers.Length)
                            {
                                // Resets the old power's look before the selection moves.
                                powers[currPosition].enabled = false;
                                powers[currPosition].enabled = true;
                            }

                            currPosition = match;
                            SetButton();
                        }
                    }

                    //Déclarer le point d'emplacement sur la terre
                    point = c.ViewportToWorldPoint(lastOffset);

                    //Appui sur la touche d'interation
                    if (Input.GetButtonDown("Cancel"))
                    {
                        // Cancel sends one press at the cursor between two OnEraser calls. It then
                        // sends the current power's pointer-down again.
                        MagiPainter2.Single.OnEraser();
                        MagiPainter2.Single.OnSelectDown(point);
                        MagiPainter2.Single.OnEraser();

                        if (currPosition >= 0 && currPosition < powers.Length)
                            powers[currPosition].GetComponent<CallBackPointerDown>().OnPointerDown(new PointerEventData(EventSystem.current));
                    }
                }
                else if (cursor != null)
                    cursor.SetActive(false);

                //Déclara le point d'emplacement sur la terre pour les autres périphériques
                if (device == InputDevice.Mouse || device == InputDevice.Keyboard || device == InputDevice.Touch)
                {
                    // For pointer devices, z is set to the camera's distance so ScreenToWorldPoint
                    // returns a board point.
                    point = StandaloneInputModuleCustom.LastPointerPosition;
                    point.z = -MagiManageCamera.Single.GetMainCamera().transform.position.z;
                    point = MagiManageCamera.Single.GetMainCamera().ScreenToWorldPoint(point);
                }

                //Gestion des touches
                //Premier clique, on marque la position et en second on envoi la commande.
                if (Input.GetButtonDown("Submit") || Input.GetButtonDown("Select"))
                {
                    // A press that landed on a power button this frame does not start drawing.
                    if (justClicked)
                    {
                        Vector3 offset = MagiManageCamera.Single.GetMainCamera().WorldToViewportPoint(new Vector3(point.x, 0, point.z));
                        point = MagiManageCamera.Single.GetMainCamera().ViewportToWorldPoint(new Vector3(offset.x, 0.8f, offset.z));
                    }
                    else
                    {
                        isDown = true;
                        MagiPainter2.Single.OnSelectDown(point);
                    }
                }
                else if (Input.GetButtonUp("Submit") || Input.GetButtonUp("Select"))
                {
                    if (isDown)
                    {
                        if (device == InputDevice.Touch || Application.isEditor)
                        {
                            Vector3 offset = MagiManageCamera.Single.GetMainCamera().WorldToViewportPoint(point);
                            // diff rises from 0 to 1 over the lower half of the view and falls
                            // back over the upper half. Example: y 0.3 gives 0.6, and y 0.8 gives
                            // (0.5 - 0.3) / 0.5 = 0.4.
                            bool addMax = ((int)((offset.y) / 0.5f) % 2 != 0);

                            //Calcul par animation curve ( de 0 à 0.5, puis de 0.5 à 1).
                            float diff = (addMax ? 0.5f - ((offset.y) % 0.5f) : ((offset.y) % 0.5f)) / (0.5f);

                            // On touch the point is lifted by up to offsetMax world units, scaled
                            // by offsetCurve.
                            point.y += offsetMax * offsetCurve.Evaluate(diff);
                        }

                        MagiPainter2.Single.OnSelectUp(point);
                        // isDown ensures that Up and Stay only follow a Down the painter received.
                        isDown = false;
                    }
                }

                if (Input.GetButton("Submit") || Input.GetButton("Select"))
                {
                    if(isDown)
                    {
                        if (device == InputDevice.Touch || Application.isEditor)
                        {
                            // Same lift as on release, so drag and release positions agree.
                            Vector3 offset = MagiManageCamera.Single.GetMainCamera().WorldToViewportPoint(point);
                            bool addMax = ((int)((offset.y) / 0.5f) % 2 != 0);

                            //Calcul par animation curve ( de 0 à 0.5, puis de 0.5 à 1).
                            float diff = (addMax ? 0.5f - ((offset.y) % 0.5f) : ((offset.y) % 0.5f)) / (0.5f);

                            point.y += offsetMax * offsetCurve.Evaluate(diff);
                        }

                        MagiPainter2.Single.OnSelectStay(point);
                    }
                }
            }
        }
        else
        {
            // Outside puzzle mode a held press is dropped, so the painter gets no stray Up.
            isDown = false;

            //Gestion des touches spécifique pour le mode SpeedRun.
            if (device == InputDevice.Pad)
            {
                // The touch interface buttons are shown on pad during action mode.
                foreach (GameObject g in touchInterface)
                    g.SetActive(true);
            }

            if (Input.GetButtonDown("Restart"))
                _retryTimer = Time.time;
            else if (Input.GetButtonUp("Restart"))
            {
                // A release within 0.5 s of the press gives a quick retry. Otherwise the board is
                // retried without its power. For example, held 0.3 s is quick and held 0.8 s is
                // full.
                if (Time.time - _retryTimer < 0.5f)
                    MagiPainter2.Single.OnRetryQuick();
                else
                    MagiPainter2.Single.OnRetryBoardWhitoutPower();
            }

            //Désactivation pur absence
            if (cursor != null)
                cursor.SetActive(false);
        }

        //Indique qu'on a tapé récemment
        justClicked = false;

        //Mise à niveau de la position verticale
        SetButton();
    }
    #endregion

#region Fonctions
    //Fonction permettant de désactiver les gestion de touché brutes pour le solveur
    public void SetGameMode(bool defaultPuzzle)
    {
        //Changer le boolean de contrôle
        puzzleMode = defaultPuzzle;

        //Mise à jour du periphérique
        UpdateDevice();

        //Dans le cas où on ne serait pas en mode PAD
        foreach (GameObject g in touchInterface)
            g.SetActive(false);

        // Hero controls are shown only outside puzzle mode.
        SetInputsHero(!puzzleMode);

        //Changement de réglages
        if (defaultPuzzle)
        {
            cursor.transform.position = new Vector3(lastOffset.x * cursorRect.sizeDelta.x, lastOffset.y * cursorRect.sizeDelta.y);

            //Update de la sélection
            if (currPosition >= 1 && currPosition < powers.Length)
            {
                // Clearing first makes Select take effect even when the button is already
                // selected.
                EventSystem.current.SetSelectedGameObject(null);
                powers[currPosition].Select();
                powers[currPosition].GetComponent<CallBackPointerDown>().OnPointerDown(new PointerEventData(EventSystem.current));
            }

            // Only the pad gets a default focus when puzzle mode starts.
            if (device == InputDevice.Pad)
                ButtonNavigation();
        }
    }

    /// <summary>
    /// Défini la valeur horizontale du personnage.
    /// </summary>
    /// <param name="value">Valeur horizontale.</param>
    public void MovementSet(float value)
    {
        MagiHero.Single.MovementSet(value);
    }

    /// <summary>
    /// Applique le signal de saut du héro.
    /// </summary>
    /// <param name="pressed">Determine si le signal de jump est appliqué ou non</param>
    public void UseAction(bool pressed)
    {
        MagiHero.Single.UseAction(pressed);
    }

    /// <summary>
    /// Récupère l'élément suivant pour le focus.
    /// </summary>
    /// <param name="current">Sélection actuelle.</param>
    /// <param name="asc">Ordre ascendant.</param>
    int GetNextIndex(int current, bool asc)
    {
        //Index de départ
        int result = asc ? current + 1 : current - 1;

        // The walk stops after powers.Length steps with no active button found, and returns
        // current.
        int loopermaxtest = 0;
        //On cherche un bouton à extraire.
        while (result != current)
        {
            //Upadate des index
            if (result <= 0)
                result = powers.Length - 1;
            else if (result >= powers.Length)
                result = (result % powers.Length) + 1;

            //On trouve un powers allumé, on s'en sert.
            if (powers[result].gameObject.activeInHierarchy)
                return result;

            //On peut comparer.
            result = asc ? result + 1 : result - 1;

            //sécurité
            loopermaxtest++;
            // With 5 powers, ascending from 4 wraps to 1, and descending from 1 wraps to 4. Index
            // 0 is skipped either way.
            if (loopermaxtest > powers.Length)
                return current;
        }

        return result;
    }

    /// <summary>
    /// Permet de modifier le curseur si un power est allumé par la souris.
    /// </summary>
    /// <param name="index">Index du bouton allumé.</param>
    void ButtonSelected(int index)
    {
        if (currPosition == index || currPosition < 0 || currPosition >= powers.Length)
            return;

        //Reset du sélectionnable précédent (redémarrage de la transition)
        powers[currPosition].enabled = false;
        // Restarts the previous button's transition before the index moves.
        powers[currPosition].enabled = true;
        currPosition = index;
    }

    /// <summary>
    /// Met à jour le bouton sélectionné puis applique l'action du bouton.
    /// </summary>
    void SetButton()
    {
        // Runs at the end of every Update, so the current power is reselected and its pointer-down
        // resent each frame. Index 0 is never used.
        if (currPosition >= 1 && currPosition < powers.Length)
        {
            powers[currPosition].Select();
            powers[currPosition].GetComponent<CallBackPointerDown>().OnPointerDown(new PointerEventData(EventSystem.current));
        }
    }
    #endregion
}
