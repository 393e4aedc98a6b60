/*
 * Drives a two-pan balance: the weight reported by the magnet under each pan moves one shared
 * value between 0 and 1, and both pans are placed between their Up and Down marker children from
 * that value, moving in opposite directions. FindObjects looks up the child transforms and
 * components once by name, and it runs from Init at runtime and from OnDrawGizmos in the editor.
 * Audio sources play while the pans travel and stop once the balance nears either end. While
 * paused, Update returns at once and nothing moves.
 */
using UnityEngine;

public class MagiBalance : MagiMono
{
    [Header("Sound")]
    public AudioSource[] audioSources;

    // Editor
    public Color m_EditionColor = Color.green;
    /// <summary>
    /// Units per second for the shared pan value m_CurLerp, which runs from 0 to 1: at 0 pan 1 sits
    /// at its Down marker and pan 2 at its Up marker, and at 1 the reverse.
    /// </summary>
    public float m_Speed = 1.0f;
    // Runtime
    float m_CurLerp = 0.0f;
    // Last Object Found
    bool m_ObjectsFound = false;
    Transform m_Pan1;
    Transform m_Pan1Up;
    Transform m_Pan1Down;
    BoxCollider2D m_Pan1Collider;
    MagiBalanceMagnet m_Pan1Magnet;
    Transform m_Pan2;
    Transform m_Pan2Up;
    Transform m_Pan2Down;
    BoxCollider2D m_Pan2Collider;
    MagiBalanceMagnet m_Pan2Magnet;
    bool pause;

    protected override void Init()
    {
        base.Init();

        FindObjects();
    }

    protected override void Setup()
    {
        base.Setup();

        // Each setup restarts the balance with pan 1 down and pan 2 up.
        m_CurLerp = 0.0f;
    }
    protected override void Pause()
    {
        pause = true;
    }

    protected override void UnPause()
    {
        pause = false;
    }

    void Update()
    {
        // Returning here freezes the pan value and leaves the audio sources playing or stopped as
        // they were.
        if (pause)
        {
            return;
        }

        // Update lerp speed if anything is on the balance pan
        float lerpSpeed = 0.0f;
        if (m_Pan1Magnet != null && m_Pan1Magnet.HasWeight())
        {
            // Weight on pan 1 pulls the value toward 0 and weight on pan 2 pulls it toward 1;
            // weight on both pans cancels to 0, so the balance holds still.
            lerpSpeed -= 1.0f;
        }
        if (m_Pan2Magnet != null && m_Pan2Magnet.HasWeight())
        {
            lerpSpeed += 1.0f;
        }

        if (lerpSpeed != 0f)
        {
            // Example: with m_Speed 1 and a 0.02 s frame, weight on pan 2 adds 0.02 per frame, so
            // a full swing takes one second; the clamp keeps the value within 0 to 1.
            m_CurLerp = Mathf.Clamp01(m_CurLerp + lerpSpeed * m_Speed * Time.deltaTime);
        }

        // Sound starts only while the pans move and sit away from both ends, and it stops near
        // either end; in between with no movement, the sources keep their current state.
        if (m_CurLerp > 0.01f && m_CurLerp < 0.99f)
        {
            if (lerpSpeed != 0f)
            {
                foreach (var src in audioSources)
                {
                    if (!src.isPlaying)
                    {
                        src.Play();
                    }
                }
            }
        }
        else
        {
            foreach(var src in audioSources)
            {
                src.Stop();
            }
        }

        if (m_Pan1 != null && m_Pan1Up != null && m_Pan1Down != null &&
            m_Pan2 != null && m_Pan2Up != null && m_Pan2Down != null)
        {
            // Pan 1 goes from Down to Up and pan 2 from Up to Down, so one pan rises as the other
            // sinks.
            m_Pan1.position = Vector3.Lerp(m_Pan1Down.position, m_Pan1Up.position, m_CurLerp);
            m_Pan2.position = Vector3.Lerp(m_Pan2Up.position, m_Pan2Down.position, m_CurLerp);
        }
    }

    void OnDrawGizmos()
    {
        FindObjects();

        Gizmos.color = m_EditionColor;
        
        // Draw balance pan position
        if (m_Pan1 != null && m_Pan1Up != null && m_Pan1Down != null && m_Pan1Collider != null)
        {
            // White marks a pan that currently bears weight.
            Gizmos.color = (m_Pan1Magnet != null && m_Pan1Magnet.HasWeight()) ? Color.white : m_EditionColor;
            MagiUtils.DrawBoxCollider2D(m_Pan1Collider, m_Pan1Up.position);
            MagiUtils.DrawBoxCollider2D(m_Pan1Collider, m_Pan1Down.position);
            // DrawBoxCollider2D leaves the collider's matrix on Gizmos, so it is reset before the
            // travel line is drawn in world space.
            Gizmos.matrix = Matrix4x4.identity;
            Gizmos.DrawLine(m_Pan1Up.position, m_Pan1Down.position);
        }

        if (m_Pan2 != null && m_Pan2Up != null && m_Pan2Down != null && m_Pan2Collider != null)
        {
            Gizmos.color = (m_Pan2Magnet != null && m_Pan2Magnet.HasWeight()) ? Color.white : m_EditionColor;
            MagiUtils.DrawBoxCollider2D(m_Pan2Collider, m_Pan2Up.position);
            MagiUtils.DrawBoxCollider2D(m_Pan2Collider, m_Pan2Down.position);
            Gizmos.matrix = Matrix4x4.identity;
            Gizmos.DrawLine(m_Pan2Up.position, m_Pan2Down.position);
        }
    }

    void FindObjects()
    {
        if (!m_ObjectsFound)
        {
            // The flag is set before the lookups, so the search runs only once per instance, even
            // if some children were missing.
            m_ObjectsFound = true;
            
            m_Pan1 = transform.Find("BalancePan1");
            m_Pan1Up = transform.Find("BalancePan1Up");
            m_Pan1Down = transform.Find("BalancePan1Down");
            if (m_Pan1 != null)
            {
                m_Pan1Collider = m_Pan1.GetComponent<BoxCollider2D>();
                m_Pan1Magnet = m_Pan1.GetComponentInChildren<MagiBalanceMagnet>();
            }

            m_Pan2 = transform.Find("BalancePan2");
            m_Pan2Up = transform.Find("BalancePan2Up");
            m_Pan2Down = transform.Find("BalancePan2Down");
            if (m_Pan2 != null)
            {
                m_Pan2Collider = m_Pan2.GetComponent<BoxCollider2D>();
                m_Pan2Magnet = m_Pan2.GetComponentInChildren<MagiBalanceMagnet>();
            }
        }
    }

    void DrawPanPos(BoxCollider2D a_panCollider, Transform a_panPos)
    {
        Gizmos.matrix = MagiExt_Matrix4x4.SetPosition(a_panCollider.transform.localToWorldMatrix, a_panPos.position);
        Gizmos.DrawWireCube(m_Pan2Collider.offset, m_Pan1Collider.size);
    }
}
