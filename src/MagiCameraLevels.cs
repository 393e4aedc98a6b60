/*
 * Applies per-level image effects: on Start, when the level state is Level or AutoScroll and a
 * main camera exists, it finds the effect components in the main camera's hierarchy. It then
 * switches each one on or off from the levelsSetup entry chosen by CurrentCameraID, and sets the
 * skybox. An ID outside levelsSetup leaves the effects and the skybox unchanged.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class MagiCameraLevels : MonoBehaviour {

	// Components
    private NoiseAndGrain NoiseAndG;
    private VignetteAndChromaticAberration VandChromeAb;
	private ColorCorrectionCurves[] CCC;
    private BloomOptimized BloomOp;
    private ScreenOverlay[] ScreenOvl;
    private GlitchEffect glitch;
	private SunShafts SunSh;
    [SerializeField]
	private LevelCameraEffects[] levelsSetup;


	void Start()
	{
		InitiateCamera();
	}

	#region Init

	/// <summary>
	/// Each field may come back missing; SetupCamera skips the missing single components.
	/// </summary>
	void InitComponents()
	{
		NoiseAndG = GameActions.GetComponentHierarchy<NoiseAndGrain>(Camera.main.transform);
		VandChromeAb = GameActions.GetComponentHierarchy<VignetteAndChromaticAberration>(Camera.main.transform);
		CCC = GameActions.GetComponentsHierarchy<ColorCorrectionCurves>(Camera.main.transform);
		BloomOp = GameActions.GetComponentHierarchy<BloomOptimized>(Camera.main.transform);
		ScreenOvl = GameActions.GetComponentsHierarchy<ScreenOverlay>(Camera.main.transform);
		glitch = GameActions.GetComponentHierarchy<GlitchEffect>(Camera.main.transform);
		SunSh = GameActions.GetComponentHierarchy<SunShafts>(Camera.main.transform);
	}

    void SetupCamera()
    {
        if (NoiseAndG)
        {
            NoiseAndG.enabled = levelsSetup[MagiManageLevels.Single.CurrentCameraID].noiseAndG;
        }
        if (VandChromeAb)
        {
            VandChromeAb.enabled = levelsSetup[MagiManageLevels.Single.CurrentCameraID].vandChromeAb;
        }
        if (CCC != null)
        {
            // The i-th component found takes the i-th flag, so ccc and screenOvl need at least as
            // many entries as components found.
            for (int i = 0; i < CCC.Length; ++i)
            {
                CCC[i].enabled = levelsSetup[MagiManageLevels.Single.CurrentCameraID].ccc[i];
            }
        }

        if (ScreenOvl != null)
        {
            for (int i = 0; i < ScreenOvl.Length; ++i)
            {
                // Null entries keep their index, so the flags still line up with the component
                // order.
                if (ScreenOvl[i] != null)
                {
                    ScreenOvl[i].enabled = levelsSetup[MagiManageLevels.Single.CurrentCameraID].screenOvl[i];
                }
            }
        }

        if (BloomOp)
        {
            BloomOp.enabled = levelsSetup[MagiManageLevels.Single.CurrentCameraID].bloomOp;
        }

        if (glitch)
        {
            glitch.enabled = levelsSetup[MagiManageLevels.Single.CurrentCameraID].glitch;
        }
        if (SunSh)
        {
            SunSh.enabled = levelsSetup[MagiManageLevels.Single.CurrentCameraID].sunSh;
        }

        // The skybox is replaced whenever the ID is in range, even when item is empty.
        RenderSettings.skybox = levelsSetup[MagiManageLevels.Single.CurrentCameraID].item;
    }

    public void InitiateCamera()
    {
		// Outside play states, or without a main camera, nothing is changed.
		if ((MagiManageLevels.Single.State != MagiLevelState.Level && MagiManageLevels.Single.State != MagiLevelState.AutoScroll) || !Camera.main)
			return;

        InitComponents();

		// Standard setup
		if (MagiManageLevels.Single.CurrentCameraID >= 0 && MagiManageLevels.Single.CurrentCameraID < levelsSetup.Length)
		{
			SetupCamera();
		}
    }

    #endregion
}


/// <summary>
/// One level's effect switches and skybox material, selected by index in levelsSetup.
/// </summary>
[System.Serializable]
public class LevelCameraEffects
{
    public Material item;

    public bool noiseAndG;
    public bool vandChromeAb;
    public bool[] ccc = new bool[5];
    public bool[] screenOvl = new bool[2];
    public bool bloomOp;
    public bool glitch;
    public bool sunSh;
}
