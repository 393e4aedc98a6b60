/*
 * Logs an error on every call, with a message chosen by whether MagiManageLevels.Single is set.
 */
using System;
using UnityEngine;

public class UI_ActivateMenu : MonoBehaviour
{
    public void ActivateMenu(bool a_enabled)
    {
        if (MagiManageLevels.Single != null)
        {
            Debug.LogError("NotImplemented");
        }
        else
        {
            Debug.LogError("You need a root scene to use Menu");
        }
    }
}
