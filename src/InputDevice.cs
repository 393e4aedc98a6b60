/// <summary>
/// Périphérique d'entrée utilisé par le joueur
/// </summary>
public enum InputDevice
{
    Keyboard,
    Mouse,
    Pad,
    Touch
}
