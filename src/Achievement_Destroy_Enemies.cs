/// <summary>
/// Completes after the given number of enemy kills (ennemyKill, infos = Time.time of the kill).
/// Kills are counted from the start of the session.
/// </summary>
public class Achievement_Destroy_Enemies : Achievement
{
    int m_Count;
    int m_Kills = 0;

    public Achievement_Destroy_Enemies(string a_id, int a_count) : base(a_id, Observer.AchievementTrigger.ennemyKill)
    {
        m_Count = a_count;
    }

    public override void OnNotify(object infos)
    {
        m_Kills++;
        if (m_Kills >= m_Count)
            Complete();
    }
}
