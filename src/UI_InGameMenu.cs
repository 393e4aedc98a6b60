/*
 * Shows a quit confirmation canvas while disabling the menu's buttons. The No action hides it
 * again and re-enables them. ExitGame saves the slot before quitting.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_InGameMenu : MonoBehaviour
{
    public Button[] m_AllButtons;
    public Canvas m_QuitMenu;
    private string m_LevelName;

    private void OnEnable()
    {
        m_LevelName = transform.gameObject.scene.name;

        if (m_QuitMenu)
        {
            // Hidden on each enable, so the menu always reopens without the confirmation showing.
            m_QuitMenu.enabled = false;
        }
    }

    public void ExitButtonPressed()
    {
        if (m_QuitMenu)
        {
            m_QuitMenu.enabled = true;
        }
        // Disabling the Button components stops the menu from reacting while the confirmation is
        // open.
        foreach (Button a_button in m_AllButtons)
        {
            a_button.enabled = false;
        }
    }

    public void NoButtonPressed()
    {
        if (m_QuitMenu)
        {
            m_QuitMenu.enabled = false;
        }
        foreach (Button a_button in m_AllButtons)
        {
            a_button.enabled = true;
        }
    }

    public void ExitGame()
    {
        MagiSave.Single.SaveSlot();
        Application.Quit();
    }
}
