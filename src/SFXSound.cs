using UnityEngine;

/// <summary>
/// A sound effect source: registered with MagiManageMusic while enabled, which gives it the SFX
/// volume of the options.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SFXSound : MonoBehaviour {
	void OnEnable()
	{
		Register();
	}

	// Registers again once every object of the scene is awake, in case the music manager was
	// not there yet when this was enabled.
	void Start()
	{
		Register();
	}

	void OnDisable()
	{
		if (MagiManageMusic.Single)
			MagiManageMusic.Single.UnregisterSFX(this);
	}

	void Register()
	{
		if (MagiManageMusic.Single)
			MagiManageMusic.Single.RegisterSFX(this);
	}

	/// <summary>
	/// Sets the volume (0 to 1) of the AudioSources on this object.
	/// </summary>
	public void ChangeVolume(float a_volume)
	{
		foreach (AudioSource source in GetComponents<AudioSource>())
			source.volume = a_volume;
	}
}
