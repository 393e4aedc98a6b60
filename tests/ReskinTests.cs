/*
 * Checks that setting a reskin's Ui_Skin swaps every matching sprite and terrain material in the
 * scene between skins. Each entry's m_Obj array holds one object per skin, with Default first and
 * Alternate second. The scene mixes a nested renderer that matches an entry, one that matches only
 * a partial entry with no alternate, a terrain, and the reskin object's own renderer.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ReskinTests : GameTest
{
	static Ferr2DT_PathTerrain Terrain(GameObject go, Ferr2DT_Material material)
	{
		var t = go.AddComponent<Ferr2DT_PathTerrain>();
		t.TerrainMaterial = material;
		return t;
	}

	static SpriteRenderer Renderer(Transform parent, string name, Sprite sprite)
	{
		var r = Wiring.Child(parent, name).AddComponent<SpriteRenderer>();
		r.sprite = sprite;
		return r;
	}

	[Fact]
	public void SpritesAndTerrainsSwapBetweenSkins()
	{
		Sprite a = Placeholders.Sprite("a"), b = Placeholders.Sprite("b"), other = Placeholders.Sprite("other");
		var mA = new Ferr2DT_Material { name = "mA" };
		var mB = new Ferr2DT_Material { name = "mB" };
		MagiReskin reskin = null;
		SpriteRenderer deep = null, unrelated = null, own = null;
		Ferr2DT_PathTerrain ground = null;
		LoadScene("level", () =>
		{
			var level = new GameObject("Level");
			deep = Renderer(Wiring.Child(level.transform, "Board").transform, "Wall", a);
			unrelated = Renderer(level.transform, "Deco", other);
			ground = Terrain(Wiring.Child(level.transform, "Ground"), mA);
			reskin = new GameObject("Reskin").AddComponent<MagiReskin>();
			own = reskin.gameObject.AddComponent<SpriteRenderer>();
			own.sprite = a;
			var sprites = new MagiReskinSpriteEntry();
			sprites.m_Obj = new[] { a, b };
			var partial = new MagiReskinSpriteEntry();
			partial.m_Obj = new[] { other, null };
			var terrains = new MagiReskinTerrainMaterialEntry();
			terrains.m_Obj = new[] { Terrain(Host.NewPrefab("TerrainA"), mA), Terrain(Host.NewPrefab("TerrainB"), mB) };
			// The list includes a null entry and a partial entry whose alternate is null. After
			// the swap the list is expected to still have three entries, with the null one
			// replaced by a non-null entry.
			reskin.m_Sprites = new List<MagiReskinSpriteEntry> { null, sprites, partial };
			reskin.m_TerrainMaterials = new List<MagiReskinTerrainMaterialEntry> { terrains };
		});
		Frames(1);

		// A renderer nested two levels down still swaps, the sprite with no alternate stays as it
		// is, and the reskin's own renderer is left alone.
		reskin.Ui_Skin = MagiSkin.Alternate;
		Assert.Same(b, deep.sprite);
		Assert.Same(other, unrelated.sprite);
		Assert.Same(mB, ground.TerrainMaterial);
		Assert.Same(a, own.sprite);
		Assert.Equal(3, reskin.m_Sprites.Count);
		Assert.NotNull(reskin.m_Sprites[0]);

		reskin.Ui_Skin = MagiSkin.Default;
		Assert.Same(a, deep.sprite);
		Assert.Same(mA, ground.TerrainMaterial);
	}
}
