using UnityEngine;

// <summary>
// All zone that damage the character must have this component
// </summary>
[ExecuteInEditMode]
public class MagiDamageZone : MonoBehaviour
{
    public bool VisibleZone;

    public float Damage = 1f; //!< amount of damage
    public bool DamagesPlayer = true; //!< does this zone damage the player ?
    public bool DamagesEnnemy = true; //!< does this zone damage the ennemies ?

    private BoxCollider2D m_Collider;

    private Color m_EditionColor = Color.red;

    //! get the box collider
    void Awake()
    {
        m_Collider = GetComponent<BoxCollider2D>();
    }

    // <summary>
    // Try to get the MagiHero from the colliding object (or the hero itself if the object is on the PlayerHit layer), otherwise a MagiEnemy component
    // Call the damage function of the found component
    // </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Find the player
        if (DamagesPlayer)
        {
            // The player is checked first. The return means one trigger entry never damages both a
            // player and an enemy.
            MagiHero player = null;
            // On the PlayerHit layer, damage goes to MagiHero.Single instead of looking up a
            // component on the object.
            if (other.gameObject.layer == LayerMask.NameToLayer("PlayerHit")) player = MagiHero.Single;
            else player = other.gameObject.GetComponent<MagiHero>();
            if (player != null)
            {
                Debug.Log("hit");
                player.InflicDamage(Damage);
                return;
            }
        }
        if (DamagesEnnemy)
        {
            // The MagiEnemy component must sit on the collider's own object. Parents are not
            // searched.
            MagiEnemy enemy = other.gameObject.GetComponent<MagiEnemy>();
            if (enemy != null)
            {
                enemy.Damage(Damage, true);
                return;
            }
        }

    }
}
