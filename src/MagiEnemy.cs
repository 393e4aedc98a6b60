/*
 * Holds the shared life, hit and death logic for enemies. Init caches the Animator and Rigidbody2D
 * and reads a type and subtype out of the object name. Setup restores full life, clears knockback
 * and tint, and zeroes velocity, so Init has to run before Setup touches the rigidbody. Damage
 * either kills the enemy or applies a knockback impulse, a blinking tint coroutine and the hit
 * sound. Kill spawns a death effect, counts the kill, notifies the achievement observer and
 * deactivates the object without destroying it, so a later Setup can reactivate it.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MagiEnemy : MagiMono
{
    public float LifePoints = 1;
    
    public bool m_AffectedByMagnets = true;
    public float m_TurnMinimumDelay = 1;

    [Header("if Hit")]
    public Vector2 m_stunImpulse = new Vector2(-5, 10);

    /// <summary>
    /// Tint used on the hit steps of SwapColor; the steps in between go back to white.
    /// </summary>
    public Color colorHit = new Color(160 / 255f, 50 / 255f, 50 / 255f);
    public float timeBetweenHits= 0.12f;
    /// <summary>
    /// Number of steps SwapColor runs, alternating the hit color and white; with 5 steps of 0.12 s
    /// the blink lasts 0.6 s.
    /// </summary>
    public int colorSwapingQt= 5;

    [Header("Fx")]
    public GameObject FxEnemyDeath;

    [Header("other")]
    public Animator animator;
    
    [Header("Sound")]
    public AudioClip audioDeath;
    public AudioClip audioHit;
    public AudioSource audioSource;

    private GameObject instantiateFXEnemyDeath;


    private string m_NameType = string.Empty;
    private string m_NameSubType = string.Empty;
    
    private float m_InitGravityScale = 1;
    private Rigidbody2D m_RigidBody = null;
    float m_CurLifePoints;
    float m_LastTurnDate;

    /// <summary>
    /// A counter rather than a flag, because SwapColor coroutines can overlap. Each one adds one on
    /// start and removes one on end, so isInKnockBack stays true until the last one ends.
    /// </summary>
    int _isInKnockBack= 0;
    bool m_isjumper;

    public string NameType { get { return m_NameType; } }
    public string NameSubType { get { return m_NameSubType; } }

    /// <summary>
    /// Prefixes an animator trigger with the parsed type: "TypeA" and "jumping" give
    /// "TypeA_jumping". When the name did not parse, the result starts with a bare "_".
    /// </summary>
    public string GetTypedTrigger(string a_val)
    {
        return m_NameType + "_" + a_val;
    }

    public bool isInKnockBack
    {
        get{ return _isInKnockBack>0; }
    }

    protected override void Reset()
    {
        // Stopping coroutines halts any running SwapColor blink before Setup sets the knockback
        // counter back to zero. Clearing the stored velocity keeps an old pause velocity from
        // being reused.
        velocityTemp = Vector2.zero;
        StopAllCoroutines();
        Setup();
    }
    
    protected override void Setup()
    {
        base.Setup();
        m_InitGravityScale = 1;
        m_CurLifePoints = LifePoints;
        m_LastTurnDate = Time.time;
        // Brings back an enemy that Kill deactivated, so the same object can be reused.
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(true);
        }
        if (audioSource == null) {
            audioSource= GetComponent<AudioSource>();
        }
        if(audioSource == null){
            Debug.LogError("No AudioSource find on ennemie named "+name);
        }
        _isInKnockBack= 0;

        m_RigidBody.velocity= Vector2.zero;
        // Undoes any tint left by an interrupted hit blink.
        ApplyRecurcifColor(transform, Color.white);
    }

    Vector2 velocityTemp;
    protected override void Pause()
    {
        // Going kinematic stops gravity and collisions from moving the body while paused.
        m_RigidBody.isKinematic = true;
        velocityTemp = m_RigidBody.velocity;
        m_RigidBody.velocity = Vector2.zero;
    }

    protected override void UnPause()
    {
        m_RigidBody.isKinematic = false;
        m_RigidBody.velocity = velocityTemp;
    }

    protected override void Init()
    {
        animator = GetComponent<Animator>();
        m_RigidBody = GetComponent<Rigidbody2D>();
        if (m_RigidBody != null)
        {
            m_InitGravityScale = m_RigidBody.gravityScale;
        }

        // Name parsing: after the prefix, the rest must start with "Type" and be longer than five
        // characters. The first five characters become the type, and anything after a '_' at index
        // 5 becomes the subtype. "TypeA_Small" gives "TypeA" and "Small", "TypeAB" gives "TypeA"
        // with no subtype, and "TypeA" alone leaves both empty.
        if (name.StartsWith(MagiDbConstant.enm_prefix))
        {
            string name = this.name.Substring(MagiDbConstant.enm_prefix.Length);
            if (name.StartsWith("Type") && name.Length > "Type".Length + 1)
            {
                m_NameType = name.Substring(0, "Type".Length + 1);
                if (name["Type".Length + 1] == '_')
                {
                    m_NameSubType = name.Substring("Type".Length + 2);
                }
            }
        }
        
        // Only enemies that also carry MagiMoveJump play the fall animation in Turn.
        m_isjumper= GetComponent<MagiMoveJump>()!=null;

        _isInKnockBack= 0;
        base.Init();
    }

    /// <summary>
    /// Walks the hits in the order LinecastAll returns them and gives back the first whose collider
    /// is not a trigger. Returns null when nothing is hit or every hit is a trigger.
    /// </summary>
    public static RaycastHit2D? LineCastNoTrigger(Vector2 a_start, Vector2 a_end)
    {
        foreach (RaycastHit2D hit in Physics2D.LinecastAll(a_start, a_end))
        {
            if (!hit.collider.isTrigger)
            {
                return hit;
            }
        }
        return null;
    }

    // If a_forceDelay is false, there is a minimum delay between two turns. A
    // turn that occurs while there is not enough delay is ignored.
    public bool Turn(bool a_includingVelocity, bool a_forceDelay = false)
    {
        float time = Time.time;
        // Example with the default 1 s delay and a last turn at 10.0 s: a call at 10.4 s returns
        // false and changes nothing, while one at 11.0 s flips and records 11.0. A zero or
        // negative delay lets every call turn.
        if (a_forceDelay || m_TurnMinimumDelay <= 0
            || time - m_LastTurnDate >= m_TurnMinimumDelay)
        {
            m_LastTurnDate = time;
            MagiUtils.FlipHorizontal(gameObject, a_includingVelocity);
            if(m_isjumper){
                animator.Play("TypeA_fall");
            }
            return true;
        }
        return false;
    }

    public void Damage(float damage, bool knockBackDirection)
    {
        Debug.Log($"Ennemy {gameObject.name} was {m_CurLifePoints} HP. It's taking {damage} damage. {m_CurLifePoints - damage} hp remaining.");
        // Example: 1 life point and 1 damage leaves 0, which counts as dead because the test is <=
        // 0.
        m_CurLifePoints -= damage;
        if (m_CurLifePoints <= 0)
        {
            Kill();
        }
        else
        {
            KnockBack(knockBackDirection);
            AnimationHit();

            // Relies on Setup having found an AudioSource; the hit clip replaces whatever clip was
            // there before.
            audioSource.clip= audioHit;
            audioSource.loop= false;
            audioSource.Play();
        }
    }
    
    public void KnockBack(bool isInBack)
    {
        // The horizontal push is mirrored by comparing the facing sign with isInBack. With the
        // default impulse (-5, 10), a match gives x = 5 and a mismatch gives x = -5; y is always
        // 10.
        m_RigidBody.velocity = new Vector2((transform.forward.x > 0) == isInBack ? - m_stunImpulse.x : m_stunImpulse.x, m_stunImpulse.y);
        StartCoroutine(SwapColor(colorHit));
    }

    IEnumerator SwapColor(Color cl)
    {
        _isInKnockBack++;
        Color toApply= cl;
        // With 5 steps the order is tint, white, tint, white, tint, each held for timeBetweenHits.
        // The line after the loop forces white whatever the count.
        for (int i = 0; i < colorSwapingQt; i++)
        {
            if(i%2 == 1){
                toApply= Color.white;
            }else{
                toApply= cl;
            }
            ApplyRecurcifColor(transform, toApply);

            yield return new WaitForSeconds(timeBetweenHits);
        }
        ApplyRecurcifColor(transform, Color.white);
        _isInKnockBack--;
    }

    void ApplyRecurcifColor(Transform rt, Color cl)
    {
        // Recurses depth-first through the whole hierarchy, so the root and every SpriteRenderer
        // below it get the color.
        foreach(Transform child in rt)
        {
            ApplyRecurcifColor(child, cl);
        }

        SpriteRenderer mSpriteRenderer = rt.GetComponent<SpriteRenderer>();
        if (mSpriteRenderer != null)
        {
            mSpriteRenderer.color = cl;
        }

    }

    public void AnimationHit()
    {
        if (animator != null)
        {
            animator.SetTrigger("hit");
        }
    }

    public void Kill()
    {
        if(FxEnemyDeath!= null)
        {
            // Activating the prefab before cloning makes the clone start active.
            FxEnemyDeath.SetActive(true);

            instantiateFXEnemyDeath = Instantiate(FxEnemyDeath, transform.position, transform.rotation);
            AudioSource fxAudioSource = instantiateFXEnemyDeath.GetComponent<AudioSource>();
            if (fxAudioSource == null)
            {
                Debug.LogError("No AudioSource find on ennemie fx named " + instantiateFXEnemyDeath.name);
            }
            else
            {
                fxAudioSource.clip = audioDeath;
                fxAudioSource.Play();
            }
        }

        //Achievement incrementation
        if (MagiSave.Single != null && MagiSave.Single.GameData != null)
            MagiSave.Single.GameData.CollectiblesData.NbrEnemiesKill++;
        // Raised on every kill, even when no save data existed to increment the counter above.
        Observer.Notify(Observer.AchievementTrigger.ennemyKill, Time.time);
        
        Destroy (instantiateFXEnemyDeath, 2f);
        // Deactivated rather than destroyed, so Setup can bring the same object back.
        gameObject.SetActive(false);
    }
}
