/*
 * Runs a charge along the local facing direction at m_speed until a wall or enemy hits the wall
 * check, which starts a stun. A missing floor at the cliff check turns the enemy around and ends
 * the charge. m_stunDurationLeft doubles as the state: -1 means charging, and any value of zero or
 * more is the stun time left. Ending a stun, and reaching a cliff, both raise m_stunFinished,
 * which the owner must set first.
 */
using UnityEngine;

public class MagiMoveRush : MonoBehaviour
{
    public float m_speed = 6;
    public float m_brakeDistance = 5;
    public float m_stunDuration = 2;
    public Vector2 m_stunImpulse = new Vector2(-5, 10);
    public Transform m_wallCheckStart;
    public Transform m_wallCheckEnd;
    public Transform m_cliffCheckStart;
    public Transform m_cliffCheckEnd;

    float m_stunDurationLeft = -1f;
    int m_wallDetectLayers;
    int m_cliffDetectLayers;

    Rigidbody2D m_rigidBody;

    SpriteRenderer m_sprite;
    Color m_startColor;

    MagiEnemy m_enemy;

    public MagiMoveRushMsg m_stunFinished;
    public MagiMoveRushMsg m_rushFinished;

    [System.NonSerialized]
    public bool m_moveActive = true;

    void Start()
    {
        // Builds bitmasks from layer names: the wall check hits Ground or Enemies, and the cliff
        // check hits only Ground.
        m_wallDetectLayers = 1 << LayerMask.NameToLayer("Ground")
            | 1 << LayerMask.NameToLayer("Enemies");
        m_cliffDetectLayers = 1 << LayerMask.NameToLayer("Ground");
        m_rigidBody = GetComponent<Rigidbody2D>();
        m_sprite = GetComponent<SpriteRenderer>();
        m_enemy = GetComponent<MagiEnemy>();
        m_startColor = m_sprite.color;
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_moveActive) { return; }
        if (m_stunDurationLeft >= 0)
        {
            m_stunDurationLeft -= Time.deltaTime;
            if (m_stunDurationLeft < 0)
            {
                StunFinish();
            }
        }
        else
        {
            if (MagiUtils.DetectGround(
                m_wallCheckStart, m_wallCheckEnd, m_wallDetectLayers, false))
            {
                StunBegin();
            }
            else
            {
                if (!MagiUtils.DetectGround(
                    m_cliffCheckStart, m_cliffCheckEnd,
                    m_cliffDetectLayers, true))
                {
                    m_enemy.Turn(true);
                    StunFinish();
                }
                // The sign of the x scale picks the direction. Vertical velocity is kept, so
                // gravity still acts.
                float velx = transform.localScale.x > 0 ? m_speed : -m_speed;
                m_rigidBody.velocity
                    = new Vector2(velx, m_rigidBody.velocity.y);
            }
        }
    }

    public void MoveInit()
    {
        m_stunDurationLeft = -1f;
        // Marks the charge with a red sprite; StunFinish restores the color captured in Start.
        m_sprite.color= Color.red;
    }

    public void MoveStop()
    {
        if (IsStunned())
        {
            StunFinish();
        }
    }

    public bool IsStunned()
    {
        return m_stunDurationLeft >= 0;
    }

    void StunBegin()
    {
        m_enemy.KnockBack(transform.localScale.x > 0);
        m_sprite.color= Color.gray;
        // The timer is set before Damage, which can kill and deactivate the enemy.
        m_stunDurationLeft = m_stunDuration;
        m_enemy.Damage(1f, transform.localScale.x > 0);
    }

    void StunFinish()
    {
        m_sprite.color= m_startColor;
        // Clearing the timer before raising the delegate lets a handler call MoveStop without
        // ending the stun a second time.
        m_stunDurationLeft = -1f;
        m_stunFinished(this);
    }

}
