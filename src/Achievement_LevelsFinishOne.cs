/// <summary>
/// Completes once any one of the listed levels is finished: completed in the save, or notified
/// (LevelFinish, infos = the level's name).
/// </summary>
public class Achievement_LevelsFinishOne : Achievement
{
    string[] m_Levels;

    public Achievement_LevelsFinishOne(string a_id, string[] a_levels) : base(a_id, Observer.AchievementTrigger.LevelFinish)
    {
        m_Levels = a_levels;
    }

    public override void CheckDatas()
    {
        foreach (string level in m_Levels)
        {
            if (IsLevelComplet(level))
            {
                Complete();
                return;
            }
        }
    }

    public override void OnNotify(object infos)
    {
        string level = infos as string;
        if (level != null && System.Array.IndexOf(m_Levels, level) >= 0)
            Complete();
    }
}
