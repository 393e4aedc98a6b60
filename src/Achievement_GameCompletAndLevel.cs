/// <summary>
/// Completes once the given percentage of the memory cubes is collected and the named level is
/// finished, in either order (LevelFinish, infos = the level's name).
/// </summary>
public class Achievement_GameCompletAndLevel : Achievement
{
    int m_Percent;
    string m_Level;
    bool m_LevelDone = false;

    public Achievement_GameCompletAndLevel(string a_id, int a_percent, string a_level) : base(a_id, Observer.AchievementTrigger.LevelFinish)
    {
        m_Percent = a_percent;
        m_Level = a_level;
    }

    public override void CheckDatas()
    {
        if (IsLevelComplet(m_Level))
            m_LevelDone = true;

        if (m_LevelDone && CompletPercent() >= m_Percent)
            Complete();
    }

    public override void OnNotify(object infos)
    {
        if (infos as string == m_Level)
            m_LevelDone = true;

        CheckDatas();
    }
}
