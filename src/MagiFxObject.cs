using System.Collections;
using UnityEngine;

/// <summary>
/// On an effect prefab handed out by MagiFxPool. Launch plays it; after m_LifeTime it is stopped
/// and deactivated, which gives it back to the pool.
/// </summary>
public class MagiFxObject : MonoBehaviour
{
    public float m_LifeTime = 2f;

    public void Launch()
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        MagiFx.StopClearFxGroup(gameObject);
        MagiFx.PlayFxGroup(gameObject);
        StartCoroutine(EndAfterLifeTime());
    }

    private IEnumerator EndAfterLifeTime()
    {
        yield return new WaitForSeconds(m_LifeTime);
        MagiFx.StopClearFxGroup(gameObject);
        // An inactive copy is free for MagiFxPool to hand out again.
        gameObject.SetActive(false);
    }
}
