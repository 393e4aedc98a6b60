using System;
using System.Collections.Generic;

/// <summary>
/// The painter's layout save (F2 writes it, F3 reads it back): the active board, the powers left
/// and the painted zones. Written with MagiUtils.WriteObjectToFile; it lives in the game's assembly
/// so that MagiUtils' SaveGameBinder lets it load.
/// </summary>
[Serializable]
public class SaveData
{
	[Serializable]
	public class PaintData
	{
		public List<MagiZoneData> Zones = new List<MagiZoneData>();
	}

	public string ActiveBoardName;
	public MagiAvailablePowerSetup Powers;
	public PaintData Paint = new PaintData();
}
