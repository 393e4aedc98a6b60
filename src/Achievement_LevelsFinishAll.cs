using System.Collections.Generic;

/// <summary>
/// Completes once every listed level is finished: completed in the save, or finished since the
/// watcher was added (LevelFinish, infos = the level's name).
/// </summary>
public class Achievement_LevelsFinishAll : Achievement
{
    string[] m_Levels;
    List<string> m_Finished = new List<string>();

    public Achievement_LevelsFinishAll(string a_id, string[] a_levels) : base(a_id, Observer.AchievementTrigger.LevelFinish)
    {
        m_Levels = a_levels;
    }

    public override void CheckDatas()
    {
        foreach (string level in m_Levels)
        {
            if (!m_Finished.Contains(level) && !IsLevelComplet(level))
                return;
        }
        Complete();
    }

    public override void OnNotify(object infos)
    {
        string level = infos as string;
        if (level != null && System.Array.IndexOf(m_Levels, level) >= 0 && !m_Finished.Contains(level))
            m_Finished.Add(level);

        CheckDatas();
    }
}
