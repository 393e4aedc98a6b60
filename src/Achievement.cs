using UnityEngine;

/// <summary>
/// An achievement watcher. Observer registers it under its trigger and passes each notification's
/// infos to OnNotify; CheckDatas reads the save once, when the watcher is added. Completing it
/// stores its id in the save's achievement list, which Observer reads to skip finished ones.
/// </summary>
public abstract class Achievement
{
    public string achievement_ID;
    public Observer.AchievementTrigger trigger;
    public bool isComplet = false;

    protected Achievement(string a_id, Observer.AchievementTrigger a_trigger)
    {
        achievement_ID = a_id;
        trigger = a_trigger;
    }

    /// <summary>
    /// Checks what is already in the save. May complete the achievement at once.
    /// </summary>
    public virtual void CheckDatas()
    {
    }

    /// <summary>
    /// Called by Observer.Notify with the sender's infos.
    /// </summary>
    public abstract void OnNotify(object infos);

    /// <summary>
    /// Marks the achievement done and writes it to the achievements file. The store's own
    /// achievement service is a platform service: here it is only logged.
    /// </summary>
    protected void Complete()
    {
        if (isComplet)
            return;

        isComplet = true;
        Debug.Log("Achievement " + achievement_ID + " completed");

        if (MagiSave.Single)
        {
            if (!MagiSave.Single.Achievement.AchievementDone.Contains(achievement_ID))
                MagiSave.Single.Achievement.AchievementDone.Add(achievement_ID);

            MagiSave.Single.SaveAchievement();
        }
    }

    #region Save readers
    /// <summary>
    /// Memory cubes ever gathered in the current slot (the door purchases lower
    /// NbrCollectiblesCubes, not this list), plus the cubes collected in the loaded level that
    /// the save has not received yet: the world map adds them only after the level's end is
    /// notified.
    /// </summary>
    protected static int CubesCollected()
    {
        int count = 0;
        if (MagiSave.Single)
        {
            foreach (MagiCollectibles.CollectiblesData data in MagiSave.Single.GameData.CollectiblesData.CollectiblesGathered)
            {
                if (data != null && data.Type == MagiCollectibles.MagiCollectiblesType.Cube)
                    count++;
            }
        }

        foreach (MagiCollectibles coll in MagiCollectibles.All)
        {
            if (coll && coll.Collected && coll.Datas != null && coll.Datas.Type == MagiCollectibles.MagiCollectiblesType.Cube && !IsInSave(coll.Datas))
                count++;
        }
        return count;
    }

    static bool IsInSave(MagiCollectibles.CollectiblesData a_data)
    {
        if (!MagiSave.Single)
            return false;

        return MagiSave.Single.GameData.CollectiblesData.CollectiblesGathered.Find(x => x != null && x.Equals(a_data)) != null;
    }

    /// <summary>
    /// Percentage of all the game's memory cubes (SaveSlot_Data.maxMemoryCube) collected.
    /// </summary>
    protected static float CompletPercent()
    {
        if (SaveSlot_Data.maxMemoryCube <= 0)
            return 100f;

        return CubesCollected() * 100f / SaveSlot_Data.maxMemoryCube;
    }

    /// <summary>
    /// True when the level is among the completed waypoints of the current slot.
    /// </summary>
    protected static bool IsLevelComplet(string a_level)
    {
        return MagiSave.Single && MagiSave.Single.GameData.WorldMapData.CompletWaypoints.Contains(a_level);
    }
    #endregion
}
