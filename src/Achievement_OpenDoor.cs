/// <summary>
/// Completes when the named door (world block) is opened (OpenDoor, infos = the door's
/// m_SceneToLoad), or at once when the save already has it open.
/// </summary>
public class Achievement_OpenDoor : Achievement
{
    string m_Door;

    public Achievement_OpenDoor(string a_id, string a_door) : base(a_id, Observer.AchievementTrigger.OpenDoor)
    {
        m_Door = a_door;
    }

    public override void CheckDatas()
    {
        if (MagiSave.Single && MagiSave.Single.GameData.WorldMapData.UnlockedWorldBlock.Contains(m_Door))
            Complete();
    }

    public override void OnNotify(object infos)
    {
        if (infos as string == m_Door)
            Complete();
    }
}
