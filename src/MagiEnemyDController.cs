/*
 * Limits how many of its MagiEnemyD can be out at once. Start registers this controller with each
 * enemy, which switches off their own show check. Update counts the enemies that are not Hidden,
 * then shows hidden ones within the hero's show radius, in list order, until m_countMax is
 * reached.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MagiEnemyDController : MonoBehaviour
{
    public List<MagiEnemyD> m_controlled = new List<MagiEnemyD>();
    public int m_countMax = 1;

    void Start()
    {
        foreach (MagiEnemyD enemy in m_controlled)
        {
            enemy.SetController(this);
        }
    }
    
    void Update()
    {
        MagiHero hero = MagiHero.Single;
        if (hero == null)
        {
            return;
        }
        Vector3 heroPos = hero.transform.position;
        int countCurrent = 0;
        foreach (MagiEnemyD enemy in m_controlled)
        {
            // Showing and Hiding count too. With m_countMax 1 and one enemy still Hiding, no other
            // enemy can start showing until that one is fully hidden.
            if (enemy.GetDState() != MagiEnemyD.DState.Hidden)
            {
                ++countCurrent;
            }
        }
        for (int i = 0; i < m_controlled.Count && countCurrent < m_countMax; ++i)
        {
            MagiEnemyD enemy = m_controlled[i];
            if (enemy.GetDState() == MagiEnemyD.DState.Hidden && enemy.IsInShowRadius(heroPos))
            {
                enemy.FlipBodyToward(hero.transform.position);
                enemy.StartShowing();
                ++countCurrent;
            }
        }
    }
}
