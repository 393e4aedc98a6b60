/*
 * Makes a walking enemy charge. While MagiMoveWalk is active, Update checks whether the hero is
 * inside a box in front of the enemy. If so, DelayRush switches walking off, plays the rush
 * animation, waits m_rushDelay and then starts MagiMoveRush. The rush component reports its end
 * through the delegates hooked in Setup, which hand control back to walking. Contacts with
 * barriers, from the body or from the front spikes, deal m_rushDamage.
 */
using UnityEngine;
using System.Collections;

public class MagiEnemyB : MagiEnemy
{
    public float m_rushDetectRadius = 5;
    public float m_rushDetectHeightMin = -2;
    public float m_rushDetectHeightMax = 2;
    public float m_rushDamage = 2;
    public float m_rushDelay = 1f;

    public string m_rushAnimationName = "rush";

    MagiMoveWalk m_walk;
    MagiMoveRush m_rush;

    protected override void Setup()
    {
        base.Setup();

        if (m_rush != null)
        {
            m_rush.m_stunFinished = new MagiMoveRushMsg(RushOrStunFinished);
            m_rush.m_rushFinished = new MagiMoveRushMsg(RushOrStunFinished);
        }
    }

    protected override void Init()
    {
        m_walk = GetComponent<MagiMoveWalk>();
        m_rush = GetComponent<MagiMoveRush>();
        // Both movement components must exist, since their flags are set without checks; the enemy
        // starts out walking.
        m_walk.m_moveActive = true;
        m_rush.m_moveActive = false;
        base.Init();
    }

    void Update()
    {
        if (m_walk.m_moveActive)
        {
            MagiHero hero = MagiHero.Single;
            if (hero != null && !hero.CurrentDemat
                && DetectForRush(hero.transform.position))
            {
                // StartCoroutine runs DelayRush up to its first yield at once. Walking is
                // therefore already off, and no further rush is started on the next frame.
                StartCoroutine(DelayRush());
            }
        }
    }

    IEnumerator DelayRush()
    {
        m_walk.m_moveActive = false;
        if (animator != null)
        {
            animator.Play(m_rushAnimationName);
        }
        yield return new WaitForSeconds(m_rushDelay);

        m_rush.m_moveActive = true;
        m_rush.MoveInit();
    }

    public bool DetectForRush(Vector3 a_worldPos)
    {
        // The test runs in local space, so the box follows the transform's position, rotation,
        // scale and flip. With radius 5 and heights -2 to 2, a hero at local (3, 1) triggers a
        // rush, while one at (-1, 0) or (3, 2) does not.
        Vector3 relativePos = transform.InverseTransformPoint(a_worldPos);
        return relativePos.x > 0 && relativePos.x < m_rushDetectRadius
            && relativePos.y > m_rushDetectHeightMin
            && relativePos.y < m_rushDetectHeightMax;
    }

    void RushOrStunFinished(MagiMoveRush a_rush)
    {
        // MoveStop only acts while stunned. When this runs from the stun callback, the stun is
        // already cleared, so it does not fire again.
        m_rush.MoveStop();
        m_rush.m_moveActive = false;
        m_walk.m_moveActive = true;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Vector3 bl = transform.TransformPoint(new Vector3(0, m_rushDetectHeightMin, 0));
        Vector3 tl = transform.TransformPoint(new Vector3(0, m_rushDetectHeightMax, 0));
        Vector3 tr = transform.TransformPoint(
            new Vector3(m_rushDetectRadius, m_rushDetectHeightMax, 0));
        Vector3 br = transform.TransformPoint(
            new Vector3(m_rushDetectRadius, m_rushDetectHeightMin, 0));
        Gizmos.DrawLine(bl, tl);
        Gizmos.DrawLine(tl, tr);
        Gizmos.DrawLine(tr, br);
        Gizmos.DrawLine(br, bl);
        Gizmos.DrawLine(bl, tl);
    }

    void OnCollisionEnter2D(Collision2D a_collision)
    {
        GameObject go = a_collision.collider.gameObject;
        if (go.tag == "MagiBarrier")
        {
            MagiBareer barrier = go.GetComponentInParent<MagiBareer>();
            if (barrier != null)
            {
                OnHitBarrier(barrier);
            }
        }
    }

    public void OnHitBarrier(MagiBareer a_barrier)
    {
        a_barrier.Damage(m_rushDamage);
    }
}
