using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Calls action when the pointer goes down on this UI object (the painter's power buttons).
/// </summary>
public class CallBackPointerDown : MonoBehaviour, IPointerDownHandler
{
    public System.Action action;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (action != null)
        {
            action();
        }
    }
}
