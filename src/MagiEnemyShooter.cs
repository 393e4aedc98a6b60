/*
 * Stops its walker while its weapon is active and reports a target in range. Pausing switches the
 * weapon off, and unpausing switches it back on.
 */
using UnityEngine;

public class MagiEnemyShooter : MagiEnemy
{
    public MagiWeapon m_weapon;
    public MagiMoveWalk m_walk;
    
    protected override void Init()
    {
        // base.Init runs first. A weapon not set in the inspector is looked up through
        // GameActions.GetComponentHierarchy.
        base.Init();

        if (!m_weapon)
        {
            m_weapon = GameActions.GetComponentHierarchy<MagiWeapon>(transform);
        }
    }

    protected override void Setup()
    {
        base.Setup();
        // Switching the weapon off and on makes Unity call its OnDisable and OnEnable again on
        // each Setup while its object is active. Setup needs a weapon, since there is no null
        // check here.
        m_weapon.enabled = false;
        m_weapon.enabled = true;
    }

    protected override void Pause()
    {
        base.Pause();
        if (m_weapon != null)
        {
            m_weapon.enabled = false;
        }
    }

    protected override void UnPause()
    {
        base.UnPause();
        if (m_weapon != null)
        {
            m_weapon.enabled = true;
        }
    }

    void Update()
    {
        if (m_walk != null)
        {
            m_walk.stop = m_weapon != null && m_weapon.isActiveAndEnabled && m_weapon.targetInRange;
        }
    }
}
