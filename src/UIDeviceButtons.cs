using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Change les sprites en fonction du périphérique
/// </summary>
public class UIDeviceButtons : MonoBehaviour
{
    [SerializeField]
    Sprite keyboardButton;
    [SerializeField]
    Sprite padButton;
    [SerializeField]
    Sprite touchButton;
    [SerializeField]
    GameObject disableOnEmpty;

    Image image = null;
    bool init = false;

    /// <summary>
    /// Guarded by init because ChangeDevice can call Awake itself before Unity does, so the Image
    /// is fetched only once.
    /// </summary>
    void Awake ()
    {
        if (init)
            return;

        init = true;

        image = GetComponent<Image>();
    }

    /// <summary>
    /// Change les sprites en fonction du périphérique courant
    /// </summary>
    /// <param name="device">Périphérique reçu</param>
    public virtual void ChangeDevice(InputDevice device)
    {
        // ChangeDevice can arrive while the object is inactive and Awake has not yet run.
        if (!init)
            Awake();

        if (!image)
            return;

        // An icon hidden for a previous device is shown again before its sprite is swapped.
        if (!gameObject.activeInHierarchy)
            gameObject.SetActive(true);

        switch (device)
        {
            case InputDevice.Keyboard:
                image.sprite = keyboardButton;
                break;
            // Mouse shares the keyboard sprite.
            case InputDevice.Mouse:
                image.sprite = keyboardButton;
                break;
            case InputDevice.Pad:
                image.sprite = padButton;
                break;
            case InputDevice.Touch:
                image.sprite = touchButton;
                break;
        }

        // A device with no sprite assigned hides the image and its companion object rather than
        // showing an empty image.
        if (image.sprite == null)
            Disabling();
        else
            Enabling();
    }

    /// <summary>
    /// Désactive l'image par défaut et appelle la fonction de désactivation de l'objet graphique.
    /// </summary>
    public void Disabling()
    {
        if (image)
            image.enabled = false;

        if (disableOnEmpty != null)
            disableOnEmpty.SetActive(false);
    }

    /// <summary>
    /// Active l'image par défaut.
    /// </summary>
    public void Enabling()
    {
        // The image is shown only when it has a sprite, so layer activation never shows an empty
        // icon.
        if (image && image.sprite != null)
            image.enabled = true;

        if (disableOnEmpty != null)
        {
            // The companion object always follows the image: hidden with no image or no sprite,
            // shown otherwise.
            if (!image || image.sprite == null)
                disableOnEmpty.SetActive(false);
            else
                disableOnEmpty.SetActive(true);
        }
    }
}
