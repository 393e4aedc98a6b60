/// <summary>
/// The hero's powers. Arrays of the painter are indexed by (int)power, so the values must stay
/// 0..10 in this order; the painters skip the first two.
/// </summary>
public enum MagiPower
{
    None = 0,
    Jump_DEPRACATED = 1,
    Dash = 2,
    Fire = 3,
    Bareer = 4,
    Jet = 5,
    Grenade = 6,
    Teleport = 7,
    InstantStop = 8,
    Demat = 9,
    Heavy = 10
}
