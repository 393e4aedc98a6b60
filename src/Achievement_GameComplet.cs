/// <summary>
/// Completes once the given percentage of the game's memory cubes (SaveSlot_Data.maxMemoryCube)
/// is collected; checked when a level is finished (LevelFinish) and when the watcher is added.
/// </summary>
public class Achievement_GameComplet : Achievement
{
    int m_Percent;

    public Achievement_GameComplet(string a_id, int a_percent) : base(a_id, Observer.AchievementTrigger.LevelFinish)
    {
        m_Percent = a_percent;
    }

    public override void CheckDatas()
    {
        if (CompletPercent() >= m_Percent)
            Complete();
    }

    public override void OnNotify(object infos)
    {
        CheckDatas();
    }
}
