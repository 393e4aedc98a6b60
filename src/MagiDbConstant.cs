/// <summary>
/// Names shared by the level data.
/// </summary>
public static class MagiDbConstant
{
    // Prefix of enemy object names, followed by "TypeX[_Sub]" (MagiEnemy.Init). The code does not
    // give its text; "enm_" is the plainest one the name suggests.
    public const string enm_prefix = "enm_";
}
