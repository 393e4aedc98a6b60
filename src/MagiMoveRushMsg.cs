/// <summary>
/// Raised by MagiMoveRush when a rush or a stun ends.
/// </summary>
public delegate void MagiMoveRushMsg(MagiMoveRush a_rush);
