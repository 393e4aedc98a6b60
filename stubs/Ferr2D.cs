// Stand-in for the Ferr2D terrain tool (not the real thing): a path terrain that only stores its material.
using UnityEngine;

// The terrain's material asset (textures and edge settings in the tool): here only an identity.
public class Ferr2DT_Material : Object { }

public class Ferr2DT_PathTerrain : MonoBehaviour
{
	public Ferr2DT_Material TerrainMaterial;
}
