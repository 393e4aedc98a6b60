/// <summary>
/// Data shown for a save slot.
/// </summary>
public static class SaveSlot_Data
{
    /// <summary>
    /// Number of memory cubes in the whole game. The code does not give the real count: 100, the
    /// plainest value, so that a cube is one percent of the game.
    /// </summary>
    public static int maxMemoryCube = 100;
}
