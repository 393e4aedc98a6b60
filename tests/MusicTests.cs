/*
 * Checks how the music manager fades its menu and map groups when the level state changes, how the
 * music and sound-effect volumes reach the mixers, the track sources and each SFXSound, and that a
 * second manager removes itself. Root builds a root scene whose managers own two groups, each
 * holding a child track at volume 0.8 that carries a FadeSound. It also creates one SFXSound
 * object before the managers and one after them.
 */
using UnityEngine;
using Xunit;

public class MusicTests : GameTest
{
	/// <summary>
	/// Returns the group object and hands back its track source. The 0.8 starting volume is both
	/// the level a track fades up to and the base that ChangeVolume scales.
	/// </summary>
	static GameObject Group(string name, out AudioSource source)
	{
		var go = new GameObject(name);
		source = Wiring.Child(go.transform, name + "Track").AddComponent<AudioSource>();
		source.volume = 0.8f;
		source.gameObject.AddComponent<FadeSound>();
		return go;
	}

	static SFXSound Sfx(string name)
	{
		var go = new GameObject(name);
		go.AddComponent<AudioSource>();
		return go.AddComponent<SFXSound>();
	}

	AudioSource menu, map;

	SFXSound a, b;

	/// <summary>
	/// Sfx A is created before the managers and B after them, and the volume test expects both to
	/// follow ChangeVolume.
	/// </summary>
	void Root(MagiLevelState onStart)
	{
		Host.RegisterScene("WorldMap", () => { });
		Host.RegisterScene("MainMenu", () => { });
		LoadScene("root", () =>
		{
			a = Sfx("A");
			SaveRig.Managers(onStart, Group("MenuMusic", out menu), Group("MapMusic", out map));
			b = Sfx("B");
		});
	}

	[Fact]
	public void StateChangeFadesGroups()
	{
		Root(MagiLevelState.None);
		Frames(5);
		Assert.False(map.isPlaying);

		MagiManageLevels.Single.LoadScene(MagiLevelState.WorldMap, TransitionCamera.ETransition.None);
		Frames(5);
		Assert.Equal(MagiLevelState.WorldMap, MagiManageLevels.Single.State);
		Assert.True(map.isPlaying);
		// Five frames into the switch the map track is already playing but is still part way
		// through its fade-in.
		Assert.InRange(map.volume, 0.01f, 0.79f);
		Frames(50);
		Assert.Equal(0.8f, map.volume, 4);

		MagiManageLevels.Single.LoadScene(MagiLevelState.MainMenu, TransitionCamera.ETransition.None);
		Frames(25);
		Assert.Equal(MagiLevelState.MainMenu, MagiManageLevels.Single.State);
		// Switching away fades the map out first, and the menu track starts only after the map has
		// stopped.
		Assert.InRange(map.volume, 0.01f, 0.79f);
		Assert.False(menu.isPlaying);
		Frames(30);
		Assert.False(map.isPlaying);
		Assert.True(menu.isPlaying);
		Frames(50);
		Assert.Equal(0.8f, menu.volume, 4);
		Assert.Equal(0f, map.volume);
	}

	[Fact]
	public void VolumesReachMixersAndSfx()
	{
		Root(MagiLevelState.WorldMap);
		Frames(60);
		Assert.Equal(0.8f, map.volume, 4);

		var music = MagiManageMusic.Single;
		music.ChangeVolume(0.5f, 0.05f);
		music.m_musicMixer.GetFloat("Volume", out float musicDb);
		music.m_sfxMixer.GetFloat("Volume", out float sfxDb);
		// The music mixer receives the linear volume converted to decibels, 20·log10(0.5) ≈ -6.02.
		// The map track becomes its 0.8 base times 0.5, which is 0.4.
		Assert.Equal(20 * Mathf.Log10(0.5f), musicDb, 3);
		Assert.Equal(-80f, sfxDb);
		Assert.Equal(0.4f, map.volume, 4);
		Assert.Equal(0.05f, a.GetComponent<AudioSource>().volume);

		// An inactive SFXSound keeps its old volume and picks up the current one when it is
		// reactivated.
		b.gameObject.SetActive(false);
		music.ChangeVolume(0.5f, 0.6f);
		Assert.Equal(0.6f, a.GetComponent<AudioSource>().volume);
		Assert.Equal(0.05f, b.GetComponent<AudioSource>().volume);
		b.gameObject.SetActive(true);
		Assert.Equal(0.6f, b.GetComponent<AudioSource>().volume);

		// With the menu group reference cleared, ChangeVolume still scales the map track to 0.8 ×
		// 0.25 = 0.2 and still updates the sound effects.
		music.m_MainMenuMusic = null;
		music.ChangeVolume(0.25f, 0.5f);
		Assert.Equal(0.2f, map.volume, 4);
		Assert.Equal(0.5f, a.GetComponent<AudioSource>().volume);
	}

	[Fact]
	public void SecondManagerRemovesItself()
	{
		Root(MagiLevelState.WorldMap);
		Frames(2);
		var second = new GameObject("Music2").AddComponent<MagiManageMusic>();
		Frames(1);
		// Unity's overloaded == reports a destroyed component as null, so this checks that the new
		// manager removed itself within one frame. The original on Managers stays the singleton.
		Assert.True(second == null);
		Assert.Equal("Managers", MagiManageMusic.Single.name);
	}
}
