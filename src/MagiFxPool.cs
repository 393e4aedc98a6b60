using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A singleton created on first access, like MagiBulletPool. It keeps the copies of each effect
/// model; a copy is free again once it has deactivated itself (MagiFxObject).
/// </summary>
public class MagiFxPool : MonoBehaviour
{
    // Copies made so far, by model
    private Dictionary<MagiFxObject, List<MagiFxObject>> _copies;

    public static MagiFxPool single
    {
        get
        {
            if (_single == null)
            {
                MagiFxPoolInit();
            }

            return _single;
        }
    }

    private void Awake()
    {
        _copies = new Dictionary<MagiFxObject, List<MagiFxObject>>();
    }

    /// <summary>
    /// An active copy of the model: a free one when there is one, else a new one.
    /// </summary>
    public MagiFxObject GetBullet(MagiFxObject fxModel)
    {
        if (fxModel == null)
        {
            Debug.LogError("MagiFxPool: no effect model");
            return null;
        }

        List<MagiFxObject> copies;
        if (!_copies.TryGetValue(fxModel, out copies))
        {
            copies = new List<MagiFxObject>();
            _copies[fxModel] = copies;
        }
        // Copies destroyed with their scene are dropped.
        copies.RemoveAll(copy => copy == null);

        MagiFxObject result = copies.Find(copy => !copy.gameObject.activeSelf);
        if (result == null)
        {
            result = Instantiate<MagiFxObject>(fxModel);
            result.name = fxModel.name;
            result.transform.parent = transform;
            copies.Add(result);
        }
        result.gameObject.SetActive(true);
        return result;
    }

    private static void MagiFxPoolInit()
    {
        // AddComponent runs Awake at once, so _copies exists before the pool is returned.
        GameObject io = new GameObject("Fx Pool");
        _single = io.AddComponent<MagiFxPool>();
    }

    private static MagiFxPool _single = null;
}
