/*
 * A lazily created singleton that keeps one list of Achievement watchers per AchievementTrigger
 * value. AddWatcher skips achievements already recorded in MagiSave, has each remaining one check
 * its data, and registers only those still incomplete. Notify passes the infos object to every
 * watcher of one trigger, then removes those that report completion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Observer
{

    public enum AchievementTrigger
    {
        /// <summary>
        /// These values index watchers directly, and the constructor creates exactly four lists,
        /// one for each value listed here.
        /// </summary>
        ennemyKill = 0, 
        LevelFinish = 1,
        PlayerDeath = 2,
        OpenDoor = 3
    }
    List<List<Achievement>> watchers;

    private static Observer _single;
    private Observer()
    {
        watchers = new List<List<Achievement>>();
        for (int i = 0; i < 4; i++)
        {
            watchers.Add(new List<Achievement>());
        }
    }

    public static Observer single
    {
        get
        {
            if (_single == null)
            {
                _single = new Observer();

            }
            return _single;
        }
    }

    public static void AddWatcher(Achievement _w)
    {
        if (!IsAchievementAlreadyDone(_w.achievement_ID))
        {
            // CheckDatas runs before the completeness test, so an achievement already satisfied by
            // existing data is never registered. Registering the same achievement twice adds it
            // twice.
            _w.CheckDatas();
            if (!_w.isComplet)
            {
                single.Register(_w, (int)_w.trigger);
            }
        }
        else
        {
            Debug.Log("Achievement " + _w.achievement_ID + " is already done");
        }
    }
    void Register(Achievement watcher, int triggerID)
    {
        watchers[triggerID].Add(watcher);
    }

    static bool IsAchievementAlreadyDone(string achievement)
    {
        bool isAlreadyDone;
        isAlreadyDone = MagiSave.Single.Achievement.AchievementDone.Contains(achievement);
        return isAlreadyDone;
    }
    public static void Notify(AchievementTrigger trigger, System.Object infos)
    {
        // Completed watchers are collected first and removed in a second loop, so removal does not
        // shift indices and skip watchers during notification.
        List<Achievement> toRemove = new List<Achievement>();
        for (int i = 0; i < single.watchers[(int)trigger].Count; i++)
        {
            single.watchers[(int)trigger][i].OnNotify(infos);
            if ((single.watchers[(int)trigger][i].isComplet))
            {
                toRemove.Add(single.watchers[(int)trigger][i]);
            }
        }
        for (int i = 0; i < toRemove.Count; i++)
        {
            single.watchers[(int)trigger].Remove(toRemove[i]);
        }
    }
}
