/// <summary>
/// The game's two skins; MagiReskin indexes its assets by the value.
/// </summary>
public enum MagiSkin {
	Default = 0,
	Alternate = 1
}
