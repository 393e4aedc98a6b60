using UnityEngine;

/// <summary>
/// Permet de pouvoir changer d'objet en fonction du périphérique
/// </summary>
public class UIDeviceObjects : UIDeviceButtons
{
    //Variable permettant de spécifier un choix spécifique pour cet objet
    [SerializeField]
    bool overrideChoices;

    //Activation des objets par périphérique
    [SerializeField]
    bool activeOnKeyboardMouse;
    [SerializeField]
    bool activeOnPad;
    [SerializeField]
    bool activeOnTouch;

    /// <summary>
    /// Active l'objet en fonction du périphérique reçu
    /// </summary>
    /// <param name="device">Périphérique reçu</param>
    public override void ChangeDevice(InputDevice device)
    {
        // The override replaces the sprite swap. Only the object's active state follows the
        // device, and Keyboard and Mouse share one flag. The Image is never touched here.
        switch (device)
        {
            case InputDevice.Keyboard:
                gameObject.SetActive(activeOnKeyboardMouse);
                break;
            case InputDevice.Mouse:
                gameObject.SetActive(activeOnKeyboardMouse);
                break;
            case InputDevice.Pad:
                gameObject.SetActive(activeOnPad);
                break;
            case InputDevice.Touch:
                gameObject.SetActive(activeOnTouch);
                break;
        }
    }
}
