using System;

/// <summary>
/// One painted power zone in a painter save: its world position and its power.
/// </summary>
[Serializable]
public class MagiZoneData
{
	public float X;
	public float Y;
	public MagiPower Power;
}
