/*
 * Lazily created singleton that holds idle bullets in queues keyed by the hash of the object name;
 * the first read of single builds a "Bullet Pool" object carrying this component. GetBullet reuses
 * a queued bullet or instantiates the model under the pool, then always calls Init. MagiBullet.End
 * hands bullets back through AddBullet.
 */
using System.Collections.Generic;
using UnityEngine;

public class MagiBulletPool : MonoBehaviour
{
    //Bullets available for reuse, by hash of the model name
    private Dictionary<int, Queue<MagiBullet>>  _used;

    public static MagiBulletPool single
    {
        get
        {
            if (_single == null)
            {
                MagiBulletPoolInit();
            }

            return _single;
        }
    }

    private void Awake()
    {
        _used = new Dictionary<int, Queue<MagiBullet>>();

    }

    public GameObject GetBullet(GameObject bulletModel)
    {
        int hashCode = bulletModel.name.GetHashCode();
        MagiBullet result;
        if (_used.ContainsKey(hashCode) && _used[hashCode].Count > 0)
        {
            result = _used[hashCode].Dequeue();
            // A bullet may come back mirrored, so a negative x scale is made positive; for
            // example, -1 becomes 1.
            if (result.transform.localScale.x < 0f)
                result.transform.localScale = result.transform.localScale.SetX(-result.transform.localScale.x);
            result.gameObject.SetActive(true);
        }
        else
        {
            result = GameObject.Instantiate<GameObject>(bulletModel).GetComponent<MagiBullet>();
            // Instantiate adds "(Clone)" to the name. Copying the model name makes AddBullet file
            // the bullet under the same key that GetBullet looks up.
            result.name = bulletModel.name;
            result.transform.parent = this.transform;
            result.gameObject.SetActive(true);
        }
        result.Init();
        return result.gameObject;
    }

    /// <summary>
    /// Add a bullet to the queue, so it can be reused
    /// </summary>
    public void AddBullet(MagiBullet bullet)
    {
        int hashCode = bullet.name.GetHashCode();
        if (!_used.ContainsKey(hashCode))
        {
            _used[hashCode] = new Queue<MagiBullet>();
        }
        _used[hashCode].Enqueue(bullet);
    }

    private static void MagiBulletPoolInit()
    {
        GameObject io = new GameObject("Bullet Pool");
        _single = io.AddComponent<MagiBulletPool>();
    }

    private static MagiBulletPool _single = null;
}
