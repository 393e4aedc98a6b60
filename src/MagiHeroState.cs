/// <summary>
/// What the hero's current power holds him in. None lets a new power start.
/// </summary>
public enum MagiHeroState
{
    None,
    SetupTeleport,
    InstantStop,
    Dead
}
