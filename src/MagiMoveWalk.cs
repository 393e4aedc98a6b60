/*
 * Patrol walking for an enemy. Each frame it tests a wall line and a cliff line. While the enemy
 * is on ground, a hit on either makes it probe the mirrored wall line behind it, and then it
 * either turns through MagiEnemy.Turn or stops. With no obstacle, it drives horizontal speed in
 * the facing direction. Pausing clears m_moveActive so Update does nothing, and the animator and
 * the walk and landing sounds follow ground contact.
 */
using System;
using UnityEngine;

public class MagiMoveWalk : MagiMono
{
    // A vertical line to check for walls
    public Transform m_wallCheckStart;
    public Transform m_wallCheckEnd;

    // A vertical line to check for cliffs
    public Transform m_cliffCheckStart;
    public Transform m_cliffCheckEnd;

    [Header("Sound")]
    public AudioSource audioSource;
    public AudioClip audioWalk;
    public AudioClip audioLand;

    // How fast does the enemy walk
    public float m_speed = 1.0f;

    [NonSerialized] public bool m_moveActive = true;

    private int m_wallDetectLayers;
    private int m_cliffDetectLayers;

    private bool m_stop;
    private bool m_wasTouchingIsGround = true;
    public bool stop
    {
        set
        {
            m_stop = value;
        }
    }

    private Rigidbody2D m_RigidBody;
    private MagiEnemy m_Enemy;
    private Animator m_Anim;
    private Collider2D m_Collider;

    protected override void Init()
    {
        // Other enemies count as walls, while only ground counts for cliffs.
        m_wallDetectLayers = MagiUtils.GetGroundLayerMask() | MagiUtils.GetEnemiesLayerMask();
        m_cliffDetectLayers = MagiUtils.GetGroundLayerMask();

        m_RigidBody = GetComponent<Rigidbody2D>();
        m_Enemy = GetComponent<MagiEnemy>();
        m_Anim = GetComponent<Animator>();
        m_Collider = m_Enemy.GetComponent<BoxCollider2D>();
    }

    protected override void Setup()
    {
        m_stop = false;
        m_moveActive = true;
        base.Setup();
    }

    protected override void Pause()
    {
        m_moveActive = false;
        if (m_Anim != null)
        {
            // Holds the animator in its current air or ground pose with walking off; nothing here
            // runs without an Animator.
            m_Anim.SetBool("isAiring", !m_Collider.IsTouchingLayers(MagiUtils.GetGroundLayerMask()));
            m_Anim.SetBool("TypeA_walk", false);
            StopAudioWalk();
        }
    }

    protected override void UnPause()
    {
        m_moveActive = true;
    }

    // Update is called once per frame
    void Update ()
    {
        // A hit on the wall line ahead sets canTurn, and a miss on the cliff line sets
        // cliffDetected. All three tests run even while paused.
        bool canTurn = MagiUtils.DetectGround(m_wallCheckStart, m_wallCheckEnd, m_wallDetectLayers, false);
        bool cliffDetected = !MagiUtils.DetectGround(m_cliffCheckStart, m_cliffCheckEnd, m_cliffDetectLayers, true);
        bool touchingIsGround = m_Collider.IsTouchingLayers(MagiUtils.GetGroundLayerMask());

        if(!m_moveActive)
        {
            return;
        }
        if (m_stop)
        {
            // The vertical speed is kept so the enemy still falls; the else branch below can set
            // the walking speed again in the same frame.
            m_RigidBody.velocity = new Vector2(0.0f, m_RigidBody.velocity.y);
        }
			
        // Ground contact is recorded before any turn, so landing is judged against the state at
        // the start of the last frame the enemy walked.
        bool wasTouchingIsGround = m_wasTouchingIsGround;
        m_wasTouchingIsGround = touchingIsGround;
		if ((canTurn || cliffDetected) && touchingIsGround)
        {
            // Mirrors the local x of each wall check point before converting it to world space, to
            // test the side the enemy would turn toward; for example, a local x of 0.5 becomes
            // -0.5.
            bool wallDetected = MagiUtils.DetectGround(transform.TransformPoint(m_wallCheckStart.localPosition.SetX(-m_wallCheckStart.localPosition.x)), transform.TransformPoint(m_wallCheckEnd.localPosition.SetX(-m_wallCheckEnd.localPosition.x)), m_wallDetectLayers);
            // At a speed of 0.01 or less the enemy never turns; it only stops.
            if (!wallDetected && m_speed > 0.01f)
            {
                if(m_stop)
                {
                    m_stop = false;
                }
                m_Enemy.Turn(true, false);
                // Read again so the animator and sound below use the contact after the turn.
                touchingIsGround = m_Collider.IsTouchingLayers(MagiUtils.GetGroundLayerMask());
            }
            else
            {
                m_stop = true;
            }
        }
        else
        {
            // Facing comes from the sign of localScale.x: with scale -1 and m_speed 2, the x
            // velocity is -2.
            float vX = transform.localScale.x > 0 ? m_speed : -m_speed;
            m_RigidBody.velocity = new Vector2(vX, m_RigidBody.velocity.y);
        }

        if (m_Anim != null)
        {
            m_Anim.SetBool("isAiring", !touchingIsGround);
            m_Anim.SetBool("TypeA_walk", m_speed > 0);

            if(m_speed > 0 && touchingIsGround)
            {
                PlayAudioWalk();
            }
            else
            {
                StopAudioWalk();
            }
            if (!wasTouchingIsGround && touchingIsGround)
                PlayAudioLanding();

        }
	}

    private void PlayAudioWalk()
    {
        // The walk loop starts only when nothing is playing, so a landing clip finishes first.
        if(!audioSource.isPlaying)
        {
            audioSource.clip = audioWalk;
            audioSource.loop = true;
            audioSource.Play();
        }
    }

    private void StopAudioWalk()
    {
        if (audioSource.isPlaying && audioSource.clip == audioWalk)
        {
            audioSource.Stop();
        }
    }

    private void PlayAudioLanding()
    {
        // The clip stays audioLand until PlayAudioWalk swaps it, so a second landing before the
        // enemy walks again plays no sound.
        if(audioSource.clip != audioLand)
        {
            audioSource.clip = audioLand;
            audioSource.loop = false;
            audioSource.Play();
        }
        
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        if (m_wallCheckStart != null && m_wallCheckEnd != null) Gizmos.DrawLine(m_wallCheckStart.position, m_wallCheckEnd.position);
        Gizmos.color = Color.yellow;
        if (m_cliffCheckStart != null && m_cliffCheckEnd != null) Gizmos.DrawLine(m_cliffCheckStart.position, m_cliffCheckEnd.position);

        Gizmos.color = Color.cyan;
        // The cyan line shows the mirrored wall probe used before turning.
        if (m_wallCheckStart != null && m_wallCheckEnd != null) Gizmos.DrawLine(transform.TransformPoint(m_wallCheckStart.localPosition.SetX(-m_wallCheckStart.localPosition.x)), transform.TransformPoint(m_wallCheckEnd.localPosition.SetX(-m_wallCheckEnd.localPosition.x)));
    }
}
