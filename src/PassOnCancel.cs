/*
 * On the first press of the "ClicInput" button, asks the LoadSceneCustom on the same object to
 * load the next scene.
 */
using UnityEngine;

[RequireComponent(typeof(LoadSceneCustom))]
public class PassOnCancel : MonoBehaviour
{
    private LoadSceneCustom ls;
    /// <summary>
    /// Once set, this flag stops later presses from calling LoadNextScene again.
    /// </summary>
    private bool ended;

    private void Awake()
    {
        ended = false;
        ls = GetComponent<LoadSceneCustom>();
    }

    private void Update()
    {
        if (!ended && Input.GetButtonDown("ClicInput"))
        {
            ended = true;
            ls.LoadNextScene();
        }
    }
}
