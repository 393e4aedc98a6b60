using System;
using UnityEngine;

/// <summary>
/// Détermine le périphérique qui a donné la dernière entrée du joueur
/// </summary>
public static class InputManager
{
    //Axes surveillés : les deux premiers pour la souris, les autres pour le clavier ou la manette
    static string[] axes = new string[0];
    static bool defined = false;

    //Dernier périphérique trouvé, et l'image où il a été cherché
    static InputDevice device = InputDevice.Keyboard;
    static int frame = -1;

    //Touches du clavier et boutons de manette
    static KeyCode[] keyboardKeys;
    static KeyCode[] padKeys;

    /// <summary>
    /// Indique si les axes ont été définis
    /// </summary>
    public static bool Defined
    {
        get { return defined; }
    }

    /// <summary>
    /// Autorise plusieurs touchés simultanés
    /// </summary>
    public static bool MultiTouch { get; set; }

    /// <summary>
    /// Définit les axes à surveiller : les deux premiers sont ceux de la souris, les suivants ceux
    /// du clavier ou de la manette.
    /// </summary>
    public static void DefineAxisInputs(params string[] a_axes)
    {
        axes = a_axes ?? new string[0];
        defined = true;
    }

    /// <summary>
    /// Périphérique qui a donné la dernière entrée. Searched once per frame; the device stays the
    /// same while nothing new comes in.
    /// </summary>
    public static InputDevice GetDevice()
    {
        // The clock went back (a new run): start again from the keyboard.
        if (Time.frameCount < frame)
            device = InputDevice.Keyboard;

        if (Time.frameCount != frame)
        {
            frame = Time.frameCount;
            Detect();
        }
        return device;
    }

    static void Detect()
    {
        if (keyboardKeys == null)
            SortKeys();

        //Souris : un bouton appuyé, ou un déplacement (les deux premiers axes)
        bool mouseMoved = false;
        for (int i = 0; i < axes.Length && i < 2; i++)
        {
            if (Input.GetAxis(axes[i]) != 0)
                mouseMoved = true;
        }

        if (mouseMoved || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
            device = InputDevice.Mouse;

        //Clavier et manette : une touche appuyée (plus décisive qu'un mouvement de souris)
        if (AnyDown(padKeys))
        {
            device = InputDevice.Pad;
            return;
        }
        if (AnyDown(keyboardKeys))
        {
            device = InputDevice.Keyboard;
            return;
        }

        // An axis moved with no key held to make it comes from a stick of the pad. While a key
        // is held the axis is its echo, so it changes nothing.
        for (int i = 2; i < axes.Length; i++)
        {
            if (Input.GetAxisRaw(axes[i]) != 0 && !AnyHeld(keyboardKeys) && !AnyHeld(padKeys))
            {
                device = InputDevice.Pad;
                return;
            }
        }
    }

    //Trie les touches : boutons de manette d'un côté, clavier de l'autre (la souris à part)
    static void SortKeys()
    {
        System.Collections.Generic.List<KeyCode> keyboard = new System.Collections.Generic.List<KeyCode>();
        System.Collections.Generic.List<KeyCode> pad = new System.Collections.Generic.List<KeyCode>();

        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
        {
            string keyName = key.ToString();
            if (keyName == "None" || keyName.StartsWith("Mouse"))
                continue;

            if (keyName.StartsWith("Joystick"))
                pad.Add(key);
            else
                keyboard.Add(key);
        }

        keyboardKeys = keyboard.ToArray();
        padKeys = pad.ToArray();
    }

    static bool AnyDown(KeyCode[] keys)
    {
        for (int i = 0; i < keys.Length; i++)
        {
            if (Input.GetKeyDown(keys[i]))
                return true;
        }
        return false;
    }

    static bool AnyHeld(KeyCode[] keys)
    {
        for (int i = 0; i < keys.Length; i++)
        {
            if (Input.GetKey(keys[i]))
                return true;
        }
        return false;
    }
}
