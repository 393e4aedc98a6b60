/*
 * Swaps sprites and Ferr2D terrain materials in a scene between skin variants. Setting Ui_Skin
 * stores the skin, fills null slots in the sprite list, then walks every root object of this
 * component's scene except its own, recursing through all children. At each object, every non-null
 * entry that passes its validity check replaces references to other skins with the chosen skin,
 * using the skin value cast to int as an index into the entry's per-skin array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MagiReskin : MonoBehaviour {
	[SerializeField, HideInInspector]
	public MagiSkin m_Skin;
	
	public List<MagiReskinSpriteEntry> m_Sprites = new List<MagiReskinSpriteEntry>();
	public List<MagiReskinTerrainMaterialEntry> m_TerrainMaterials = new List<MagiReskinTerrainMaterialEntry>();

	[ExposeProperty]
	public MagiSkin Ui_Skin {
		get { return m_Skin; }
		set { 
			m_Skin = value; 
			Rectify(m_Sprites);
			Reskin(value);
		}
	}
	
	public void Rectify () {
		Rectify(m_Sprites);
		Rectify(m_TerrainMaterials);
	}
	/// <summary>
	/// Replaces each null slot with a fresh default entry so later passes don't meet null; the list
	/// length is unchanged.
	/// </summary>
	private void Rectify<T> (List<T> a_list) where T : IMagiReskinEntry, new () {
		for (int i = 0; i < a_list.Count; i++) {
			T entry = a_list[i];
			if (entry == null) {
				T newEntry = new T();
				a_list[i] = newEntry;
			}
		}
	}
	
	private void Reskin (MagiSkin a_skin) {
		// The object carrying this component is skipped, so its own hierarchy is never reskinned.
		GameObject[] roots = gameObject.scene.GetRootGameObjects();
		foreach (GameObject root in roots) {
			if (root != gameObject) {
				Reskin(a_skin, root);
			}
		}
	}
	private void Reskin (MagiSkin a_skin, GameObject a_go) {
		m_Sprites.ForEach(delegate (MagiReskinSpriteEntry entry) {
			if (entry != null) {
				entry.ApplyIfValid(m_Skin, a_go);
			}
		});
		m_TerrainMaterials.ForEach(delegate (MagiReskinTerrainMaterialEntry entry) {
			if (entry != null) {
				entry.ApplyIfValid(m_Skin, a_go);
			}
		});
		
		for (int i = 0; i < a_go.transform.childCount; i++) {
			Reskin(a_skin, a_go.transform.GetChild(i).gameObject);
		}
	}
}

[Serializable]
public class IMagiReskinEntry {
	public const int SkinCount = 2;
	
	public virtual Type GetEntryType () { return null; }
	public virtual bool CheckValid () { return true; }
	public virtual void Apply (MagiSkin a_skin, GameObject a_go) { }
	
	public void ApplyIfValid (MagiSkin a_skin, GameObject a_go) {
		if (CheckValid()) {
			Apply(a_skin, a_go);
		}
	}
}
[Serializable]
public class MagiReskinEntry<T> : IMagiReskinEntry {
	/// <summary>
	/// Holds one object per skin, indexed by the skin value cast to int.
	/// </summary>
	public T[] m_Obj = new T[SkinCount];
	
	public override System.Type GetEntryType () {
		return typeof(T);
	}
	public T GetSkin (int a_skin) {
		return m_Obj[a_skin];
	}
	/// <summary>
	/// With two skins and a_skin 0 this returns a one-element array holding m_Obj[1]; an array of
	/// length one or less gives null.
	/// </summary>
	public T[] GetOtherSkins (int a_skin) {
		if (m_Obj.Length > 1) {
			T[] retVal = new T[m_Obj.Length - 1];
			int index = 0;
			for (int i = 0; i < m_Obj.Length; i++) {
				if (i != a_skin) {
					retVal[index++] = m_Obj[i];
				}
			}
			return retVal;
		}
		return null;
	}
	
	/// <summary>
	/// An entry is valid only with exactly SkinCount non-null objects that all share the same
	/// runtime type.
	/// </summary>
	public override bool CheckValid () {
		if (m_Obj == null) {
			return false;
		}
		if (m_Obj.Length != SkinCount) {
			return false;
		}
		foreach (T s in m_Obj) {
			if (s == null) {
				return false;
			}
		}
		Type type = m_Obj[0].GetType();
		for (int i = 1; i < m_Obj.Length; i++) {
			if (!m_Obj[i].GetType().Equals(type)) {
				return false;
			}
		}
		return true;
	}
}

[Serializable]
public class MagiReskinSpriteEntry : MagiReskinEntry<Sprite> {
	public override void Apply (MagiSkin a_skin, GameObject a_go) {
		SpriteRenderer[] rends = a_go.GetComponents<SpriteRenderer>();
		foreach (SpriteRenderer rend in rends) {
			for (int i = 0; i < SkinCount; i++) {
				// A renderer showing another skin's sprite gets the chosen one; renderers showing
				// unrelated sprites are left alone.
				if (i != (int)a_skin) {
					if (rend.sprite == m_Obj[i]) {
						rend.sprite = m_Obj[(int)a_skin];
					}
				}
			}
		}
	}
}
[Serializable]
public class MagiReskinTerrainMaterialEntry : MagiReskinEntry<Ferr2DT_PathTerrain> {
	public override void Apply (MagiSkin a_skin, GameObject a_go) {
		int skin = (int)a_skin;
		Ferr2DT_PathTerrain skinMat = GetSkin(skin);
		Ferr2DT_PathTerrain[] otherSkinsMats = GetOtherSkins(skin);

		Ferr2DT_PathTerrain[] terrains = a_go.GetComponents<Ferr2DT_PathTerrain>();
		foreach (Ferr2DT_PathTerrain ter in terrains) {
			// Terrains are matched by their TerrainMaterial against the materials of the other
			// skins' terrains, not by terrain reference.
			foreach (Ferr2DT_PathTerrain otherTer in otherSkinsMats) {
				if (ter.TerrainMaterial == otherTer.TerrainMaterial) {
					ter.TerrainMaterial = skinMat.TerrainMaterial;
				}
			}
		}
	}
}
