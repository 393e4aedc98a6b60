/// <summary>
/// Completes when the named level is finished (LevelFinish, infos = the level's name), or at once
/// when the save already has it completed.
/// </summary>
public class Achievement_LevelFinish : Achievement
{
    string m_Level;

    public Achievement_LevelFinish(string a_id, string a_level) : base(a_id, Observer.AchievementTrigger.LevelFinish)
    {
        m_Level = a_level;
    }

    public override void CheckDatas()
    {
        if (IsLevelComplet(m_Level))
            Complete();
    }

    public override void OnNotify(object infos)
    {
        if (infos as string == m_Level)
            Complete();
    }
}
