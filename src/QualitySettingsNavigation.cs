/*
 * Shows exactly one entry of SettingsTexts, the one at the current quality index actual, and hides
 * the rest. Null entries are skipped. Quality can be set directly or stepped forward and backward
 * with wraparound.
 */
using UnityEngine;

public class QualitySettingsNavigation : MonoBehaviour
{
    [SerializeField]
    private GameObject[] SettingsTexts;

    private int actual = 0;

    private void Start()
    {
        // At start, only the entry at the initial index 0 is active.
        for (int i = 0; i < SettingsTexts.Length; i++)
        {
            if (SettingsTexts[i])
            {
                SettingsTexts[i].SetActive(i == actual);
            }
        }
    }
    public int GetQuality()
    {
        return actual;
    }
    public void SetQuality(int newQuality)
    {
        // If actual is out of range, nothing changes. An out-of-range newQuality is still stored
        // with no text shown. After that, this guard makes later SetQuality calls do nothing, and
        // NextQuality and PreviousQuality return -1.
        if (actual >= 0 && actual < SettingsTexts.Length)
        {
            if (SettingsTexts[actual])
            {
                SettingsTexts[actual].SetActive(false);
            }
            if (newQuality >= 0 && newQuality < SettingsTexts.Length)
            {
                if (SettingsTexts[newQuality])
                {
                    SettingsTexts[newQuality].SetActive(true);
                }
            }
            actual = newQuality;
        }
    }
    public int NextQuality()
    {
        if (actual >= 0 && actual < SettingsTexts.Length)
        {
            if (SettingsTexts[actual])
            {
                SettingsTexts[actual].SetActive(false);
            }

            // With three entries, stepping forward from index 2 wraps to 0.
            actual = (actual + 1) % SettingsTexts.Length;

            if (SettingsTexts[actual])
            {
                SettingsTexts[actual].SetActive(true);
            }
            return actual;
        }
        return -1;
    }

    public int PreviousQuality()
    {
        if (actual >= 0 && actual < SettingsTexts.Length)
        {
            if (SettingsTexts[actual])
            {
                SettingsTexts[actual].SetActive(false);
            }

            // Stepping back from index 0 wraps to the last index, for example 2 with three
            // entries.
            actual = actual - 1 < 0 ? SettingsTexts.Length - 1 : actual - 1;

            if (SettingsTexts[actual])
            {
                SettingsTexts[actual].SetActive(true);
            }
            return actual;
        }
        return -1;
    }
}
