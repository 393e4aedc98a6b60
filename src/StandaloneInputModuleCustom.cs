using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Module d'entrée qui expose les données du pointeur au jeu, et dont le traitement de la souris
/// peut être coupé (clavier ou manette).
/// </summary>
public class StandaloneInputModuleCustom : StandaloneInputModule
{
    /// <summary>
    /// False skips the mouse processing: no pointer events, the pointer data stays as it was.
    /// </summary>
    public static bool ActivateMouseProcess = true;

    //Module actif, et les dernières données du pointeur qu'il a remplies
    static StandaloneInputModuleCustom current = null;
    static PointerEventData lastPointerEventData = null;
    static PointerEventData emptyPointerEventData = null;

    //Image déjà traitée
    int processedFrame = -1;

    /// <summary>
    /// The mouse pointer's data of this frame (what it is over, its position), or of the last frame
    /// the mouse was processed; never null. Reading it processes the current module's frame first
    /// if its event system has not done so yet, so the game reads this frame's pointer whatever
    /// the order of the Updates.
    /// </summary>
    public static PointerEventData LastPointerEventData
    {
        get
        {
            if (current && current.isActiveAndEnabled && current.eventSystem == EventSystem.current)
                current.Process();

            if (lastPointerEventData != null)
                return lastPointerEventData;

            return Empty;
        }
    }

    /// <summary>
    /// Screen position of the pointer. The stand-in's pointer is the mouse, which Unity also moves
    /// with the first touch.
    /// </summary>
    public static Vector3 LastPointerPosition
    {
        get { return Input.mousePosition; }
    }

    static PointerEventData Empty
    {
        get
        {
            if (emptyPointerEventData == null)
                emptyPointerEventData = new PointerEventData(EventSystem.current);

            return emptyPointerEventData;
        }
    }

    /// <summary>
    /// This module's mouse pointer data, or empty data before the mouse was first processed.
    /// </summary>
    public PointerEventData LastPointerData()
    {
        PointerEventData data = GetLastPointerEventData(kMouseLeftId);
        return data != null ? data : Empty;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        current = this;
        lastPointerEventData = GetLastPointerEventData(kMouseLeftId);
    }

    protected override void OnDisable()
    {
        if (current == this)
        {
            current = null;
            lastPointerEventData = null;
        }
        base.OnDisable();
    }

    /// <summary>
    /// Runs at most once a frame: the event system's Update and a read of LastPointerEventData
    /// both ask for it.
    /// </summary>
    public override void Process()
    {
        if (processedFrame == Time.frameCount)
            return;

        processedFrame = Time.frameCount;
        base.Process();
    }

    /// <summary>
    /// Skipped while ActivateMouseProcess is off, unless the mouse gave the latest input: the
    /// layers turn the flag on in their Update when they see the mouse, which may come after this
    /// in the frame where the player takes the mouse.
    /// </summary>
    protected override void ProcessMouseEvent()
    {
        if (!ActivateMouseProcess && !(InputManager.Defined && InputManager.GetDevice() == InputDevice.Mouse))
            return;

        base.ProcessMouseEvent();

        if (current == this || current == null)
        {
            current = this;
            lastPointerEventData = GetLastPointerEventData(kMouseLeftId);
        }
    }
}
