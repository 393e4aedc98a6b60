/*
 * When enabled, waits until MagiManageLevels.Single exists, passes cameraNumber to SetCamera, and
 * then removes itself.
 */
using System;
using System.Collections;
using UnityEngine;

public class WhichWorldManager : MonoBehaviour
{
    public int cameraNumber;

    private void OnEnable()
    {
        StartCoroutine(Delay());
    }

    private IEnumerator Delay()
    {
        // WaitUntil re-checks the condition every frame.
        yield return new WaitUntil(() => MagiManageLevels.Single != null);

        MagiManageLevels.Single.SetCamera(cameraNumber);
        // Destroying this removes only this component, not the GameObject, so the camera is set
        // once.
        Destroy(this);
    }
}
