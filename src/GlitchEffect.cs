/*
 * A full-screen image effect. Every rendered frame it feeds parameters to the material from
 * ImageEffectBase and blits the source through it. Four channels run on their own timers: colour
 * flicker (filterRadius and direction), upward flip (flip_up), downward flip (flip_down) and
 * displacement (displace and scale). When a channel's timer passes a randomly drawn period, it
 * rolls against its probability. On success it sets a random value and holds it for a random stay
 * time, then returns it to neutral. If any channel fires with a value past glitchThresholdSound,
 * one glitch sound is played through SoundPlayer.
 */
using UnityEngine;
using UnityEngine.Audio;

[RequireComponent(typeof(SFXSound))]
public class GlitchEffect : UnityStandardAssets.ImageEffects.ImageEffectBase
{
    public AudioClip[] glitchSounds;
    public Texture2D[] displacementMap;

    public float glitchThresholdSound = 0.1f;

    AudioSource audiosource;
    /// <summary>
    /// Looks for an AudioSource on this object the first time it is needed, adds one if none
    /// exists, and caches it in audiosource.
    /// </summary>
    AudioSource SoundPlayer
    {
        get
        {
            if (!audiosource)
            {
                audiosource = GetComponent<AudioSource>();
                if (!audiosource)
                {
                    audiosource = gameObject.AddComponent<AudioSource>();
                }
            }
            return audiosource;
        }
    }

    [SerializeField]
    private float stayTimeMin = 0.1f;
    [SerializeField]
    private float stayTimeMax = 0.1f;

    /// <summary>
    /// In each channel, the *StayActual field counts seconds since the channel last fired, and the
    /// *StayTime field is how long its fired value is kept before being reset to neutral.
    /// </summary>
    float intensityStayActual;
    float intensityStayTime;

    float glitchUpStayActual;
    float glitchUpStayTime;

    float glitchDownStayActual;
    float glitchDownStayTime;

    float flickerStayActual;
    float flickerStayTime;


    // value for intensity must be between 0 and 1
    [Range(0.0f, 1.0f)]
    public float intensity;

    float intensityActual;
    [Range(0.0f, 1.0f)]
    public float intensityProbability = 0.5f;
    [SerializeField]
    private float intensityTimeMin = 0.1f;
    [SerializeField]
    private float intensityTimeMax = 0.1f;
    float intensityTime;


    // value for flip must be between 0 and 1
    [Range(0.0f, 1.0f)]
    public float flipIntensity;

    float glitchup;
    [Range(0.0f, 1.0f)]
    public float flipProbability = 0.5f;
    [SerializeField]
    private float glitchTimeMin = 0.1f;
    [SerializeField]
    private float glitchTimeMax = 0.1f;
    float glitchupTime;

    float glitchdown;
    float glitchdownTime;

    // value for colorIntensity must be between 0 and 1 
    /* colorIntensity == 0 no effect  
     * colorIntensity == 1 full effect 
     */
    [Range(0.0f, 1.0f)]
    public float colorIntensity;
    float flicker;
    [Range(0.0f, 1.0f)]
    public float colorProbability = 0.5f;
    [SerializeField]
    private float flickerTimeMin = 0.1f;
    [SerializeField]
    private float flickerTimeMax = 0.1f;
    float flickerTime;

    bool playSound = false;

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Cleared every frame so that a sound is requested only on a frame where at least one
        // channel fires past the threshold.
        playSound = false;
        float value = 0;
        material.SetFloat("_Intensity", intensity);
        material.SetFloat("_ColorIntensity", colorIntensity);
        // A new displacement texture is picked on every frame, not only when a channel fires.
        material.SetTexture("_DispTex", displacementMap[Random.Range(0, displacementMap.Length)]);

        flicker += Time.deltaTime;
        flickerStayActual += Time.deltaTime;
        // The period is redrawn after each roll. For example, with flickerTimeMin 0.1,
        // flickerTimeMax 0.3 and Random.value 0.5, the next roll comes after 0.2 s of accumulated
        // frame time.
        if (flicker > flickerTime)
        {
            flickerStayActual = 0.0f;
            // Zeroing the stay time means that after a failed roll, the hold check in later frames
            // keeps the radius at 0.
            flickerStayTime = 0.0f;
            if (Random.value < colorProbability)
            {
                // The radius lies in [-3, 3] scaled by colorIntensity. With a positive threshold,
                // negative radii never set playSound.
                value = Random.Range(-3.0f, 3.0f) * colorIntensity;
                material.SetFloat("filterRadius", value);
                // Rotates (1,1,1) about the z axis by an integer angle from 0 to 359, scaled by
                // colorIntensity.
                material.SetVector("direction", Quaternion.AngleAxis(Random.Range(0, 360) * colorIntensity, Vector3.forward) * Vector4.one);

                // A stay time between stayTimeMin and stayTimeMax. With both at their 0.1 defaults
                // it is always 0.1 s.
                flickerStayTime = stayTimeMin + (stayTimeMax - stayTimeMin) * Random.value;

                if (value > glitchThresholdSound)
                {
                    playSound = true;
                }
            }
            else
            {
                material.SetFloat("filterRadius", 0);
            }
            flicker = 0;
            flickerTime = flickerTimeMin + (flickerTimeMax - flickerTimeMin) * Random.value;
        }
        else
        {
            if (flickerStayActual > flickerStayTime)
            {
                material.SetFloat("filterRadius", 0);
            }
        }

        // This runs after the timer logic, so a zero colorIntensity leaves filterRadius at 0 on
        // every frame.
        if (colorIntensity == 0.0f)
        {
            material.SetFloat("filterRadius", 0);
        }


        glitchup += Time.deltaTime;
        glitchUpStayActual += Time.deltaTime;
        if (glitchup > glitchupTime)
        {
            glitchUpStayActual = 0.0f;
            glitchUpStayTime = 0.0f;

            if (Random.value < flipProbability)
            {
                // The neutral value of flip_up is 0, and a glitch raises it by up to
                // flipIntensity.
                value = Random.value * flipIntensity;
                material.SetFloat("flip_up", value);

                glitchUpStayTime = stayTimeMin + (stayTimeMax - stayTimeMin) * Random.value;

                if (value > glitchThresholdSound)
                {
                    playSound = true;
                }
            }
            else
            {
                material.SetFloat("flip_up", 0);
            }

            glitchup = 0;
            glitchupTime = glitchTimeMin + (glitchTimeMax - glitchTimeMin) * Random.value;
        }
        else
        {
            if (glitchUpStayActual > glitchUpStayTime)
            {
                material.SetFloat("flip_up", 0);
            }
        }

        if (flipIntensity == 0.0f)
        {
            material.SetFloat("flip_up", 0);
        }

        // The down channel shares flipProbability and the glitchTime bounds with the up channel,
        // but it has its own timers, so the two fire independently.
        glitchdown += Time.deltaTime;
        glitchDownStayActual += Time.deltaTime;
        if (glitchdown > glitchdownTime)
        {
            glitchDownStayTime = 0.0f;
            glitchDownStayActual = 0.0f;

            if (Random.value < flipProbability)
            {
                // The neutral value of flip_down is 1, so the glitch subtracts from 1 and the
                // sound test is mirrored. For example, with flipIntensity 0.5 and Random.value 0.4
                // the value is 0.8, which is below 1 - 0.1 = 0.9, so a sound is requested.
                value = 1 - Random.value * flipIntensity;
                material.SetFloat("flip_down", value);

                glitchDownStayTime = stayTimeMin + (stayTimeMax - stayTimeMin) * Random.value;

                if (value < 1 - glitchThresholdSound)
                {
                    playSound = true;
                }
            }
            else
            {
                material.SetFloat("flip_down", 1.0f);
            }

            glitchdown = 0;
            glitchdownTime = glitchTimeMin + (glitchTimeMax - glitchTimeMin) * Random.value;
        }
        else
        {
            if (glitchDownStayActual > glitchDownStayTime)
            {
                material.SetFloat("flip_down", 1.0f);
            }
        }
        if (flipIntensity == 0.0f)
        {
            material.SetFloat("flip_down", 1);
        }


        intensityActual += Time.deltaTime;
        intensityStayActual += Time.deltaTime;
        if (intensityActual > intensityTime)
        {
            intensityStayActual = 0.0f;
            intensityStayTime = 0.0f;

            if (Random.value < intensityProbability)
            {
                value = Random.value * intensity;
                material.SetFloat("displace", value);
                // scale uses its own random draw and is written only on a successful roll. It
                // keeps its last value when displace is reset to 0.
                material.SetFloat("scale", 1 - Random.value * intensity);
                intensityStayTime = stayTimeMin + (stayTimeMax - stayTimeMin) * Random.value;
                if (value > glitchThresholdSound)
                {
                    playSound = true;
                }
            }
            else
            {
                material.SetFloat("displace", 0);
            }

            intensityActual = 0;
            intensityTime = intensityTimeMin + (intensityTimeMax - intensityTimeMin) * Random.value;
        }
        else
        {
            if (intensityStayActual > intensityStayTime)
            {
                material.SetFloat("displace", 0);
            }
        }

        // Only one sound request is made per frame, however many channels fired, and only while
        // the application is playing.
        if (playSound && Application.isPlaying)
            GameActions.PlaySound(SoundPlayer, glitchSounds, true);

        // The blit runs every frame, whether or not any channel changed.
        Graphics.Blit(source, destination, material);
    }
}
