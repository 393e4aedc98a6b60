using UnityEngine;

/// <summary>
/// The screen resolutions offered by the options, and the one the options store.
/// </summary>
public static class ResolutionStart
{
    /// <summary>
    /// The screen's resolutions, as Screen.resolutions gives them; filled by Init.
    /// </summary>
    public static Resolution[] resolutions = new Resolution[0];

    /// <summary>
    /// Index in resolutions of the resolution last applied, or -1.
    /// </summary>
    public static int index = -1;

    public static void Init()
    {
        resolutions = Screen.resolutions;
        // A screen that lists nothing still offers its current resolution.
        if (resolutions == null || resolutions.Length == 0)
            resolutions = new Resolution[] { Screen.currentResolution };
    }

    /// <summary>
    /// Applies the resolution and full screen mode stored in the options. A stored size that the
    /// screen does not list is applied as it is.
    /// </summary>
    public static void SetResolutionIndex()
    {
        if (!MagiSave.Single)
            return;

        MagiSave.GraphicOptionData data = MagiSave.Single.OptionsData.GraphicData;
        if (data.ResolutionWidth <= 0 || data.ResolutionHeight <= 0)
            return;

        index = -1;
        for (int i = 0; i < resolutions.Length; i++)
        {
            if (resolutions[i].width == data.ResolutionWidth && resolutions[i].height == data.ResolutionHeight)
            {
                index = i;
                break;
            }
        }

        Screen.SetResolution(data.ResolutionWidth, data.ResolutionHeight, data.isFullScreen);
    }
}
