/*
 * Pooled projectile whose cycle runs through MagiBulletPool. GetBullet calls Init, which arms the
 * bullet, resets its trail, lifetime and speed, and plays the throw sound. Update counts the
 * lifetime down, and Kill fires at zero or on a counted trigger hit. Kill spawns impact and
 * explosion effects, detaches the body from every MagiWind and calls End, which hides the object
 * and queues it back into the pool. Bullets with a nonzero ReboundFactor bounce on collisions and
 * are never killed by a trigger hit.
 */
using UnityEngine;

public class MagiBullet : MagiMono
{
    public GameObject Firerer = null;
    public float Damage = 1f;
    public float MaxLifeTime = 10f;

    public bool FromEnemy = false;
    public float fxLifeTime = 2f;
    public GameObject FxImpact = null;
    public GameObject ExplosionModel = null;
    public float ReboundFactor = 0f;
    public int shakeCameraParam = 0;

    [Header("Audio")]
    public AudioClip audioThrow;
    public AudioClip audioImpact;
    public AudioClip audioExplode;
    public float boundAudioCoef;
    private AudioSource _audioSource;
    
    private float mLifeTime;
    private MagiFxObject isFx;
    private Rigidbody2D m_RigidBody = null;
    TrailRenderer m_trail;
    float m_backupTrailWidth;


    /// <summary>
    /// True only between Init and End. Update and End both test it, so a bullet is handed back to
    /// the pool once per launch even if Kill and Reset both run.
    /// </summary>
    private bool _init = false;
    private bool pause = false;
    private Vector2 velocityPause;

    /// <summary>
    /// Clearing _init first leaves the bullet dormant until the pool calls Init. Trigger colliders
    /// must have ReboundFactor 0 and solid ones a nonzero value, since in this class damage goes
    /// only through the trigger path and bouncing only through the collision path.
    /// </summary>
    protected override void Setup()
    {
        _init = false;
        base.Setup();
        m_trail = GetComponentInChildren<TrailRenderer>();
        if (m_trail != null)
        {
            // Saved so Init can restore the width when the bullet is reused.
            m_backupTrailWidth = m_trail.widthMultiplier;            
        }
        if (MaxLifeTime <= 0)
        {
            Debug.LogError("Bullet MaxLifeTime needs > 0");
            return;
        }
        m_RigidBody = GetComponent<Rigidbody2D>();
        if (m_RigidBody == null)
        {
            Debug.LogError("Bullet needs a Rigidbody2D component");
            return;
        }
        Collider2D collider = GetComponent<Collider2D>();
        if (collider == null)
        {
            Debug.LogError("Bullet needs a Collider2D component");
            return;
        }
        if (collider.isTrigger)
        {
            if (ReboundFactor != 0)
            {
                Debug.LogError("Bullet needs ReboundFactor to 0 if 'isTrigger' is set on collider");
                return;
            }
        }
        else
        {
            if (ReboundFactor == 0)
            {
                Debug.LogError("Bullet needs ReboundFactor != 0 if 'isTrigger' is not set on collider");
                return;
            }
        }
        _audioSource = GetComponent<AudioSource>();
    }

    protected override void Reset()
    {
        End();
    }

    protected override void Pause()
    {
        pause = true;
        velocityPause = m_RigidBody.velocity;
        m_RigidBody.velocity = Vector2.zero;
    }

    protected override void UnPause()
    {
        pause = false;
        m_RigidBody.velocity = velocityPause;
    }

    public void Init()
    {
        _init = true;
        // Cleared so an UnPause before any Pause restores rest, not the speed from the previous
        // flight.
        velocityPause = Vector2.zero;
        if (m_trail != null)
        {
            m_trail.widthMultiplier = m_backupTrailWidth;
            m_trail.Clear();
        }
        mLifeTime = MaxLifeTime;
        // Velocity is zeroed here, and GetBullet calls Init before returning, so the launch speed
        // must be set after GetBullet.
        m_RigidBody.velocity = new Vector2();
        if (ExplosionModel)
        {
            isFx = ExplosionModel.GetComponent<MagiFxObject>();
        }
        if (audioThrow != null)
        {
            _audioSource.clip = audioThrow;
            _audioSource.volume = 1;
            _audioSource.Play();
        }
    }

    private void Update()
    {
        if (pause || !_init)
        {
            return;
        }
        mLifeTime -= Time.deltaTime;
        // life time is over
        if (mLifeTime <= 0)
        {
            Kill();

            if (ShakeCam.Single)
            {
                ShakeCam.Single.ShakeIt(0, transform.position);
            }
        }    
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        ContactPoint2D p = collision.contacts[0];

        // Check audio
        if (audioImpact != null)
        {
            _audioSource.clip = audioImpact;
            // Impact volume grows with speed: at speed 4 with boundAudioCoef 0.25 the volume is 1.
            _audioSource.volume = (m_RigidBody.velocity.magnitude) * boundAudioCoef;
            _audioSource.Play();
        }

        // Only the first contact's normal is used; for example, a normal of (0, 1) with
        // ReboundFactor 3 adds 3 to the upward speed.
        m_RigidBody.velocity += p.normal * ReboundFactor;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {

        // Bouncing bullets never take this path. HandleBulletCollision decides from the shooter
        // and FromEnemy whether the hit counts, and only then is the bullet killed.
        if (ReboundFactor == 0.0f && MagiUtils.HandleBulletCollision(gameObject, other, FromEnemy, Firerer, Damage))
        {
            Kill();
        }
    }

    private void Kill()
    {
        ShakeCam.Shake(shakeCameraParam, transform.position);
        if (FxImpact != null)
        {
            MagiFxObject impactFX = MagiFxPool.single.GetBullet(FxImpact.GetComponent<MagiFxObject>());
            impactFX.transform.position = this.gameObject.transform.position;
            impactFX.Launch();

            // Play explode sound
            if(audioExplode != null)
            {
                AudioSource fx_audioSource = impactFX.gameObject.GetComponent<AudioSource>();

                // Check audio source
                if(fx_audioSource == null)
                {
                    Debug.LogError("Fx havn't an audio source set to play the sound of the explosion");
                }
                else
                {
                    fx_audioSource.clip = audioExplode;
                    fx_audioSource.Play();
                }
            }
            else
            {
                Debug.LogError("audioImpact not define on " + name);
            }
        }
        if (ExplosionModel != null)
        {
            // isFx is cached in Init: an explosion model with a MagiFxObject is taken from the
            // effect pool, while any other model is instantiated fresh each time.
            if (isFx != null)
            {
                MagiFxObject fx = MagiFxPool.single.GetBullet(isFx);
                fx.transform.position = this.gameObject.transform.position;
                fx.Launch();
            }
            else
            {
                GameObject explo = GameObject.Instantiate<GameObject>(ExplosionModel, transform.position, transform.rotation);
                if (explo != null)
                {
                    explo.SetActive(true);
                }
            }
        }
        // Removes the body from every wind, so the hidden pooled bullet is no longer pushed.
        MagiWind.GetAll().ForEach(delegate (MagiWind wind)
        {
            wind.RemoveAppliedBody(m_RigidBody);
        });
        End();
    }

    public void End()
    {
        if(_init)
        {
            _init = false;
            if (m_trail != null)
            {
                m_trail.Clear();
            }
            m_RigidBody.velocity = Vector2.zero;
            gameObject.SetActive(false);
            MagiBulletPool.single.AddBullet(this);
        }        
    }
}
