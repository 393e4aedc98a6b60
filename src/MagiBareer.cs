using System;
using System.Collections.Generic;
using UnityEngine;

// MagiBareer handles the behaviour of the barrier cube.
[RequireComponent(typeof(AudioSource))]
public class MagiBareer : MonoBehaviour
{
    // Points of life the barrier has
    public float LifePoints = 5f;
    // Width of the check line
    public float CheckExistingWidth = 15f;
    // Length of the check line
    public float Length = 10f;

    /// <summary>
    /// One sprite per damage state. Index 0 shows at full life, and the index rises by one per
    /// whole point lost.
    /// </summary>
    public SpriteRenderer[] StateSprites;

    [SerializeField, Header("Particule")] private GameObject destroyedParticle;
    [SerializeField] private float timeParticle = 1f;

    [Header("Sound")]
    public AudioClip audioHit;

    private AudioSource _audioSource;

    //store initial position
    private Vector3 m_InitPos;
    private float m_CurLifePoints;

    // Static list containing all bareers
    private static List<MagiBareer> All = new List<MagiBareer>();

    //rigidbody 2D
    [NonSerialized]
    public Rigidbody2D m_RigidBody = null;

    // At awake the destroyed particle effect will be not active
    private void Awake()
    {
        m_RigidBody = GetComponent<Rigidbody2D>();
        _audioSource = GetComponent<AudioSource>();
        if (destroyedParticle) MagiFx.StopClearFxGroup(destroyedParticle);
    }

    private void Start()
    {
        m_InitPos = transform.position;
        m_CurLifePoints = LifePoints;
        UpdateSpriteState();
        // Barriers parented to a MagiHero stay out of All, so KillThemAll leaves them alone.
        if(transform.parent == null || transform.parent.GetComponent<MagiHero>() == null)
        {
            All.Add(this);
        }
    }

    private void UpdateSpriteState()
    {
        if (StateSprites.Length > 0 && LifePoints > 0)
        {
            // Lost life is truncated. For example, LifePoints 5 with 3.5 left gives state 1. Past
            // the last index, no sprite is enabled.
            int state = (int)(LifePoints - m_CurLifePoints);
            for (int i = 0; i < StateSprites.Length; i++)
            {
                StateSprites[i].enabled = i == state;
            }
        }
    }

    public void Damage(float a_damage)
    {
        m_CurLifePoints -= a_damage;
        Debug.LogFormat(this, "Bareer {0} is taking {1} damage. {2} HP left.", gameObject.name, a_damage, m_CurLifePoints);
        UpdateSpriteState();
        if(m_CurLifePoints <= 0)
        {
            Kill();           
        }
        else
        {
            _audioSource.clip = audioHit;
            _audioSource.Play();
        }
    }

    private void OnDestroy()
    {
        All.Remove(this);
    }

    // <summary>
    // Destroy barrier
    // </summary>
    public void Kill()
    {
        // First do we have the bareer destroyed ?
        if (gameObject)
        {
            // The child must be named "Sound_Destroy". It is unparented so it outlives the barrier
            // and plays where the barrier was.
            var sound = transform.Find("Sound_Destroy");
            sound.parent = null;
            sound.position = transform.position;
            sound.gameObject.SetActive(true);

            // Enable destroyed audio source
            MonoBehaviour[] scripts = sound.GetComponents<MonoBehaviour>();
            foreach(MonoBehaviour script in scripts)
            {
                script.enabled = true;
            }

            // Collisions stop during the delay before the object is destroyed.
            m_RigidBody.simulated = false;

            // do we have a particle effect ?
            if (destroyedParticle)
            {
                // activate them
                MagiFx.PlayFxGroup(destroyedParticle);
            }
            Destroy(gameObject, timeParticle);
            // Destroy is deferred, so the barrier leaves All right away. When OnDestroy runs again
            // later, Remove simply finds nothing.
            OnDestroy();
        }
    }

    // <summary>
    // Destroy barrier
    // </summary>
    private void CleanBarrier()
    {
        // First do we have the bareer destroyed ?
        if (gameObject)
        {
            Destroy(gameObject);
            OnDestroy();
        }
    }

    public static void KillThemAll()
    {
        if(All != null)
        {
            // Each CleanBarrier removes All[0]. The loop only ends because of that removal.
            while(All.Count > 0)
            {
                All[0].CleanBarrier();
            }
        }
    }
}
