using UnityEngine;

/// <summary>
/// Manager des interfaces
/// </summary>
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Dernier périphérique utilisé, partagé par tous les calques pour qu'un calque affiché
    /// démarre dans le mode courant.
    /// </summary>
    public static InputDevice lastDevice = InputDevice.Keyboard;
}
