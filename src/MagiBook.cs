/*
 * Turns into a power pickup: when an object tagged Player hits it, a copy of m_CubeExplosion
 * spawns at its position, PowerZone is switched on and the book hides itself.
 */
using UnityEngine;

public class MagiBook : MagiMono
{
    [Header("Data")]
    public GameObject m_CubeExplosion;
    public GameObject PowerZone;

    private Rigidbody2D m_rigidB;

    protected override void Init()
    {
        m_rigidB = GetComponent<Rigidbody2D>();
    }

    protected override void Pause()
    {
    }

    protected override void UnPause()
    {
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Player")
        {
            Instantiate(m_CubeExplosion, gameObject.transform.position, transform.rotation);
            PowerZone.SetActive(true);
            gameObject.SetActive(false);
        }
    }
}
