/// <summary>
/// Completes when the given number of enemies are killed in a row, each kill coming at most
/// m_MaxDelay seconds after the previous one (ennemyKill, infos = Time.time of the kill).
/// </summary>
public class Achievement_Destroy_Enemies_SameTime : Achievement
{
    /// <summary>
    /// Longest gap, in seconds of game time, between two kills of the same row.
    /// </summary>
    const float m_MaxDelay = 1f;

    int m_Count;
    int m_InARow = 0;
    float m_LastKill = float.NegativeInfinity;

    public Achievement_Destroy_Enemies_SameTime(string a_id, int a_count) : base(a_id, Observer.AchievementTrigger.ennemyKill)
    {
        m_Count = a_count;
    }

    public override void OnNotify(object infos)
    {
        float time = infos is float ? (float)infos : UnityEngine.Time.time;

        if (time - m_LastKill <= m_MaxDelay)
            m_InARow++;
        else
            m_InARow = 1;

        m_LastKill = time;

        if (m_InARow >= m_Count)
            Complete();
    }
}
