/*
 * Drives a hop cycle. While grounded, it counts down a delay and, once the ground check circle
 * overlaps ground, sets a jump velocity and marks itself airborne. Landing is detected through
 * ground contacts whose normal points up from below the body, with a downward raycast as fallback
 * after three seconds in the air; TouchGround then draws the next delay. Side contacts with ground
 * turn the owning MagiEnemy. Animator triggers get the enemy type prefix through GetTypedTrigger,
 * and Pause freezes the cycle through m_Stop.
 */
using UnityEngine;

public class MagiMoveJump : MagiMono
{
    [Tooltip("Jump pause duration seconds")]
    public float m_jumpDelay = 4;
    public Vector2 m_jumpImpulse = new Vector2(10, 20);

    public Transform m_wallCheckStart;
    public Transform m_wallCheckEnd;
    public bool RandomImpulseAndDelay;

    [Header("Sound")]
    public AudioSource audioSource;
    public AudioClip audioJump;
    
    /// <summary>
    /// Seconds after a jump before the raycast fallback may land the enemy.
    /// </summary>
    private float m_forceAiringDelay = 3;
    private float m_airingTimeStart;

    private Transform m_GroundCheck;
    /// <summary>
    /// Radius of the OverlapCircle at the GroundCheck child, which must hit ground before a jump
    /// starts.
    /// </summary>
    private const float c_GroundedRadius = 2.2f;
    private MagiEnemy m_Enemy;
    private Rigidbody2D m_RigidBody;

    private float m_JumpDelayLeft;
    private bool m_Airing;
    private bool m_Stop = false;
    private Animator m_Anim;

    public bool stop
    {
        set { m_Stop = value; }
    }

    protected override void Setup()
    {
        base.Setup();
        m_airingTimeStart= 0;
        // Needs a child named GroundCheck, plus a MagiEnemy and an Animator on the same object.
        // The Animator is fetched before TouchGround uses it.
        m_GroundCheck = transform.Find("GroundCheck");
        m_Enemy = GetComponent<MagiEnemy>();
        m_RigidBody = GetComponent<Rigidbody2D>();
        m_JumpDelayLeft = m_jumpDelay;
        m_Airing = true;
        m_Anim = GetComponent<Animator>();
        TouchGround();
    }

    protected override void Pause()
    {
        m_Stop = true;
    }

    protected override void UnPause()
    {
        m_Stop = false;
    }

    void Update()
    {
        if (m_Stop) return;

        if (!m_Airing)
        {
            m_JumpDelayLeft -= Time.deltaTime;
            
            // The delay may run below zero while no ground is under the check, so the jump fires
            // on the first frame ground is back.
            if (m_JumpDelayLeft < 0 && Physics2D.OverlapCircle(m_GroundCheck.position, c_GroundedRadius, MagiUtils.GetGroundLayerMask()) != null)
            {
                if (RandomImpulseAndDelay)
                {
                    // Random mode keeps the horizontal speed fixed and draws the vertical speed
                    // between the two impulse components, 10 to 20 with the defaults.
                    m_RigidBody.velocity = new Vector2(
                        transform.localScale.x > 0 ? m_jumpImpulse.x : -m_jumpImpulse.x,
                        Random.Range(m_jumpImpulse.x, m_jumpImpulse.y));
                    
                }
                else
                {
                    // With the defaults and a positive x scale the velocity is (10, 20); a
                    // negative scale mirrors it to (-10, 20).
                    m_RigidBody.velocity = new Vector2(
                        transform.localScale.x > 0 ? m_jumpImpulse.x : -m_jumpImpulse.x,
                        m_jumpImpulse.y);
                }
                             
                m_Airing = true;
                m_Anim.SetTrigger(m_Enemy.GetTypedTrigger("jumping"));
                m_Anim.SetBool("isAiring", m_Airing);
                m_airingTimeStart= Time.time;

                audioSource.clip = audioJump;
                audioSource.Play();
            }
        }
        else if( m_airingTimeStart + m_forceAiringDelay < Time.time)
        { // We check for ground in case the ground collision was missed.
            // The start time is only set on a jump, and to 0 in Setup. After leaving the ground
            // through OnCollisionExit, the fallback may therefore check right away.
            if(Physics2D.Raycast(transform.position, transform.up * -1f, 1.5f, MagiUtils.GetGroundLayerMask()))
            {
                TouchGround();
            }
        }
    }
    
    void randomDelay()
    {
        if (RandomImpulseAndDelay)
        {
            // Random mode draws a delay anywhere from 0 to m_jumpDelay, so a jump can follow a
            // landing at once.
            m_JumpDelayLeft = Random.Range(0, m_jumpDelay);
        }
        else
        {
            m_JumpDelayLeft = m_jumpDelay;
        }
    }

    void LateUpdate()
    {
        // The falling trigger is set on every frame the body drops faster than 5 units per second;
        // TouchGround resets it.
        if (m_RigidBody.velocity.y < -5f && m_Airing)
        {
            m_Anim.ResetTrigger(m_Enemy.GetTypedTrigger("jumping"));
            m_Anim.SetTrigger(m_Enemy.GetTypedTrigger("falling"));
        }
    }

    void OnCollisionStay2D(Collision2D a_collision)
    {
        if (a_collision.gameObject.layer == MagiUtils.GetGroundLayer())
        {
            for (int i = 0; i < a_collision.contacts.Length; ++i)
            {
                ContactPoint2D point = a_collision.contacts[i];
                Vector3 localContact = transform.InverseTransformPoint(point.point);
                // A contact counts as a landing only while airborne, with a normal pointing mostly
                // up and a contact point below the local origin.
                if (m_Airing && point.normal.y > 0.4f
                    && localContact.y < -0.2f)
                {
                    TouchGround();
                }
                // A mostly sideways contact on the local +x side turns the enemy. Turn's minimum
                // delay keeps a lasting contact from flipping it on every frame.
                if (Mathf.Abs(point.normal.x) > 0.5f && localContact.x > 0f)
                {
                    m_Enemy.Turn(true);
                }
            }
        }
    }

    void OnCollisionExit2D(Collision2D a_collision)
    {
        if (a_collision.gameObject.layer == MagiUtils.GetGroundLayer())
        {
            // Leaving any ground collider marks the enemy airborne, even if it still touches other
            // ground.
            m_Airing = true;
            m_Anim.SetBool("isAiring", m_Airing);
        }
    }

    void TouchGround()
    {
        randomDelay();
        m_Airing = false;
        m_Anim.SetBool("isAiring", m_Airing);
        m_Anim.ResetTrigger(m_Enemy.GetTypedTrigger("falling"));
    }
}
