/*
 * Checks that pressing F12 in a level with a hero writes exactly one new PNG into the screenshots
 * folder. Files present before the key press are excluded, and the new file's first eight bytes
 * must match the PNG signature. Any new files are deleted afterwards, even when an assertion
 * fails.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScreenshotTests : GameTest
{
	[Fact]
	public void F12WritesPngIntoScreenshotsFolder()
	{
		LoadScene("level", () =>
		{
			var hero = new GameObject("Hero");
			hero.AddComponent<Rigidbody2D>();
			hero.AddComponent<CapsuleCollider2D>();
			hero.AddComponent<Animator>();
			foreach (string child in new[] { "HeroHitBox", "GroundCheck", "CeilingCheck" })
				Wiring.Child(hero.transform, child);
			// MagiHero is added after its body, collider, animator and named check children, and
			// its audio fields are filled in before the first frame runs.
			var h = hero.AddComponent<MagiHero>();
			h.audioWalks = new[] { Placeholders.Clip("walk") };
			h.audioLands = new[] { Placeholders.Clip("land") };
			h.audioPower2d = hero.AddComponent<AudioSource>();
			h.audioSourceMovment = hero.AddComponent<AudioSource>();
		});
		Frames(2);
		string dir = MagiUtils.GetScreenshotsDirectory();
		string[] before = Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];

		Host.HoldKey(KeyCode.F12);
		Frames(1);
		string[] shots = Directory.GetFiles(dir, "*.png").Except(before).ToArray();
		try
		{
			Assert.Single(shots);
			byte[] png = File.ReadAllBytes(shots[0]);
			// These are the standard eight PNG signature bytes.
			Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
		}
		finally
		{
			foreach (string s in shots) File.Delete(s);
		}
	}
}
