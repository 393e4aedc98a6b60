using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Bouton qui signale aussi l'appui (et pas seulement le clic), pour les boutons de pouvoir
/// </summary>
public class ButtonRepeatable : Button
{
    /// <summary>
    /// Raised on a left press over the button, when it is interactable.
    /// </summary>
    public UnityEvent onPointerDown = new UnityEvent();

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        if (IsActive() && IsInteractable())
            onPointerDown.Invoke();
    }
}
