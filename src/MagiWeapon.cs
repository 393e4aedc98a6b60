/*
 * Fires pooled bullets from this object, either along its parent's right axis or at the hero, on a
 * cooldown and in bursts. Each frame, Update clears and recomputes hero detection in a box in
 * front of the weapon, counts down the burst interval and the main cooldown, and calls Fire when
 * the cooldown ends and firing is allowed. Fire starts a burst and fires its first part at once;
 * Update fires the later parts through FireBurstPart.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class MagiWeapon : MonoBehaviour
{
    [Header("Gameplay")]
    public GameObject BulletModel;
    [Tooltip("Should be an enemy or hero")]
    public GameObject Firerer;
    public bool AutoFire;
    public bool AutoAim;
    [FormerlySerializedAs("FireOnlyInAimRadius")]
    public bool FireOnlyIfDetected;

    [Header("Detection")]
    [FormerlySerializedAs("AutoAimRadius")]
    public float DetectRadius = 5.0f;
    public float DetectHeightMin = -3;
    public float DetectHeightMax = 2;

    public float BulletCooldown = 5.0f;
    public float BulletSpeed = 1000.0f;
    public float BulletSpread = 0.1f;
    public int BulletCount = 1;
    public int BulletBurst = 1;
    public float BulletBurstInterval = 0.1f;

    [Header("Fx")]
    public GameObject MuzzleFlash;

    Color m_startColor;

    #region Public interface
    public float AutoAimRadius { set { DetectRadius = value; } get { return DetectRadius; } }
    public bool FireOnlyInAimRadius { set { FireOnlyIfDetected = value; } get { return FireOnlyIfDetected; } }
    public bool targetInRange { get {return m_targetDetected; } }
    public Vector3 targetPosition { get { return m_detectedTargetPosition; } }
    #endregion

    /// <summary>
    /// Set only for non-hero weapons; its knockback flag holds back firing.
    /// </summary>
    MagiEnemy m_ifEnnemy;
    float m_bulletCoodownLeft;
    int m_burstCountLeft;
    float m_burstCoodownLeft;
    bool m_targetDetected;
    Vector3 m_detectedTargetPosition;
    public bool isHeroWeapon;

    #region Unity Methods
    void Start()
    {
        // The weapon starts on a full cooldown, as OnEnable also sets each time the weapon is
        // enabled.
        m_bulletCoodownLeft = BulletCooldown;
        m_startColor = GetComponent<SpriteRenderer>().color;

        // A muzzle flash that is not already a child is treated as a template: a copy is made and
        // attached at the weapon's origin.
        if (MuzzleFlash != null && MuzzleFlash.transform.parent != transform)
        {
            MuzzleFlash = GameObject.Instantiate(MuzzleFlash);
            MuzzleFlash.transform.parent = transform;
            MuzzleFlash.transform.localPosition = Vector3.zero;
        }

        if (MagiHero.Single != null)
        {
            isHeroWeapon =  Firerer == MagiHero.Single.gameObject;
        }
        // Non-hero weapons need a Firerer that carries MagiEnemy, since its knockback flag is read
        // before firing.
        if(!isHeroWeapon)
        {
            m_ifEnnemy = Firerer.GetComponent<MagiEnemy>();
        }
    }

    void Update()
    {
        // Variables updated through gameplay
        m_targetDetected = false;
        m_detectedTargetPosition = Vector3.zero;

        if (FireOnlyIfDetected && MagiHero.Single != null)
        {
            Vector3 worldPosToHero = MagiHero.Single.transform.position - GetWorldPosition();
            // InverseTransformVector also divides out the weapon's scale, so the zone is measured
            // in local units and follows a flipped weapon. Example: with radius 5 and heights from
            // -3 to 2, local (3, 1) is detected, while (3, 2.5) and (-1, 0) are not.
            Vector3 localPosToHero = transform.InverseTransformVector(worldPosToHero);
            if (localPosToHero.x > 0 && localPosToHero.x < DetectRadius &&
                localPosToHero.y > DetectHeightMin && localPosToHero.y < DetectHeightMax)
            {
                m_targetDetected = true;
            }
        }

        if (AutoAim && MagiHero.Single != null)
        {
            // When auto-aim is on, hero weapons lose detection, and so do enemy weapons while the
            // hero is dematerialized.
            if(!isHeroWeapon && !MagiHero.Single.CurrentDemat)
            {
                if(m_targetDetected)
                {
                    m_detectedTargetPosition = MagiHero.Single.transform.position;
                }
            }
            else
            {
                m_targetDetected = false;
            }
        }

        // Example: BulletBurst 3 with interval 0.1 fires at 0, about 0.1 and about 0.2 s. If the
        // firing enemy is in knockback when the interval ends, the timer stays at or below zero
        // and the rest of that burst is not fired.
        if (m_burstCountLeft > 0 && m_burstCoodownLeft > 0)
        {
            m_burstCoodownLeft -= Time.deltaTime;
            if (m_burstCoodownLeft <= 0)
            {
                if (isHeroWeapon || !m_ifEnnemy.isInKnockBack)
                {
                    FireBurstPart();
                }
            }
        }

        if (m_bulletCoodownLeft > 0)
        {
            m_bulletCoodownLeft -= Time.deltaTime;
        }
        // Fire checks CanFire again and restarts the cooldown; for example, BulletCooldown 5 gives
        // one burst about every five seconds.
        if (m_bulletCoodownLeft <= 0)
        {
            if (AutoFire || (m_targetDetected && FireOnlyIfDetected && !m_ifEnnemy.isInKnockBack))
            {
                Fire();
            }
        }

        // Fx
        GetComponent<SpriteRenderer>().color = (m_targetDetected) ? Color.red : m_startColor;
    }

    void OnDrawGizmos()
    {
        if (FireOnlyIfDetected)
        {
            Gizmos.color = Color.yellow;
            // Draws the detection box that Update tests, mapped from local to world space.
            Vector3 bottomStart = transform.TransformPoint(new Vector3(0, DetectHeightMin, 0));
            Vector3 upStart = transform.TransformPoint(new Vector3(0, DetectHeightMax, 0));
            Vector3 upEnd = transform.TransformPoint(new Vector3(DetectRadius, DetectHeightMax, 0));
            Vector3 bottomEnd = transform.TransformPoint(new Vector3(DetectRadius, DetectHeightMin, 0));

            Gizmos.DrawLine(bottomStart, upStart);
            Gizmos.DrawLine(upStart, upEnd);
            Gizmos.DrawLine(upEnd, bottomEnd);
            Gizmos.DrawLine(bottomEnd, bottomStart);

            Gizmos.DrawLine(bottomStart, upStart);
        }
    }
    #endregion

    #region Public Methods
    public bool CanFire()
    {
        // The weapon is ready once the cooldown has run out, unless the firing enemy is knocked
        // back.
        return m_bulletCoodownLeft <= 0f && (isHeroWeapon || !m_ifEnnemy.isInKnockBack);
    }

    public void Fire()
    {
        if (CanFire())
        {
            // The part fired here uses one of the BulletBurst shots.
            m_burstCountLeft = BulletBurst;
            FireBurstPart();
            m_bulletCoodownLeft = BulletCooldown;
        }
    }

    public void FireBurstPart()
    {
        if (BulletModel != null)
        {
            for (int bulletIndex = 0; bulletIndex < BulletCount; ++bulletIndex)
            {
                // Each burst part fires BulletCount bullets, each one taken from the shared pool.
                GameObject bullet = MagiBulletPool.single.GetBullet(BulletModel);

                bullet.transform.position = GetWorldPosition();

                // The bullet's x scale is passed -1 when the weapon faces left and 1 otherwise.
                MagiExt_Transform.MulLocalScaleX(bullet.transform, MagiUtils.IsFacingRight(transform) ? 1.0f : -1.0f);

                MagiBullet magiBullet = bullet.GetComponent<MagiBullet>();
                magiBullet.Firerer = Firerer;

                Vector3 bulletDir = GetWorldDirection();
                if (AutoAim && targetInRange)
                {
                    // Auto-aim points straight from the weapon at the hero position saved in
                    // Update.
                    bulletDir = m_detectedTargetPosition - transform.position;
                }
                bulletDir.Normalize();

                MagiFx.PlayFxGroup(MuzzleFlash);

                Vector2 bulletForce = new Vector2(bulletDir.x, bulletDir.y);
                bulletForce *= BulletSpeed;

                if(BulletSpread != 0.0f)
                {
                    // (y, -x) is perpendicular to the force. Example: speed 1000 and spread 0.1
                    // push the bullet up to 100 sideways, about 5.7 degrees off.
                    Vector2 bulletNormal = new Vector2(bulletForce.y, -bulletForce.x);
                    bulletForce += bulletNormal * Random.Range(-1.0f, 1.0f) * BulletSpread;
                }

                bullet.GetComponent<Rigidbody2D>().AddForce(bulletForce);
            }
        }

        // The burst counts down even when BulletModel is unset, so a burst still ends.
        m_burstCountLeft--;
        m_burstCoodownLeft = BulletBurstInterval;
    }
    #endregion Public Methods

    void OnEnable()
    {
        m_burstCoodownLeft = BulletBurstInterval;
        m_bulletCoodownLeft = BulletCooldown;
    }

    #region Private Methods
    Vector3 GetWorldPosition()
    {
        return transform.position;
    }
    Vector3 GetWorldDirection()
    {
        // Vector3.right converts with w 0, so only the parent's rotation and scale apply, not its
        // position; the weapon needs a parent.
        return (Vector3)(transform.parent.localToWorldMatrix * (Vector3.right));
    }
    void SetWorldDirection(Vector3 dir)
    {
        transform.parent.rotation = Quaternion.LookRotation(dir);
    }

    float GetDistanceToHero()
    {
        if (MagiHero.Single == null)
        {
            // MaxValue stands for no hero, so any range test fails.
            return float.MaxValue;
        }
        else
        {
            return (MagiHero.Single.gameObject.transform.position - GetWorldPosition()).magnitude;
        }
    }

    bool IsHeroInRange()
    {
        if (MagiHero.Single == null)
        {
            return false;
        }
        else
        {
            // Comparing squared values skips a square root: a radius of 5 compares against 25.
            return (MagiHero.Single.gameObject.transform.position - GetWorldPosition()).sqrMagnitude < AutoAimRadius * AutoAimRadius;
        }
    }
    #endregion
}
