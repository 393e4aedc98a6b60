/// <summary>
/// Completes on the hero's first death (PlayerDeath).
/// </summary>
public class Achievement_Death : Achievement
{
    public Achievement_Death(string a_id) : base(a_id, Observer.AchievementTrigger.PlayerDeath)
    {
    }

    public override void OnNotify(object infos)
    {
        Complete();
    }
}
