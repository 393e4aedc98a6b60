/// <summary>
/// Completes once the given number of memory cubes is collected. Cubes are banked when a level is
/// finished, so the count is checked then (LevelFinish) and when the watcher is added.
/// </summary>
public class Achievement_KeyCube : Achievement
{
    int m_Count;

    public Achievement_KeyCube(string a_id, int a_count) : base(a_id, Observer.AchievementTrigger.LevelFinish)
    {
        m_Count = a_count;
    }

    public override void CheckDatas()
    {
        if (CubesCollected() >= m_Count)
            Complete();
    }

    public override void OnNotify(object infos)
    {
        CheckDatas();
    }
}
