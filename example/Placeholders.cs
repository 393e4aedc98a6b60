using UnityEngine;

/// <summary>
/// Blank placeholders for the game's art and sound, which are not part of this repository.
/// </summary>
public static class Placeholders
{
	public static Texture2D Texture(int size = 4) { return new Texture2D(size, size); }

	public static Sprite Sprite(string name = "blank")
	{
		Sprite s = UnityEngine.Sprite.Create(Texture(100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	public static AudioClip Clip(string name, float seconds = 1f)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	public static AnimationClip Animation(string name, float seconds = 0.5f)
	{
		return new AnimationClip { name = name, length = seconds };
	}

	public static Material Material(string name = "blank")
	{
		return new Material(Shader.Find("Sprites/Default")) { name = name };
	}
}
