using UnityEngine;

/// <summary>
/// Counts the levels finished in this session and, once the count reaches the threshold, asks the
/// player to rate the game. The store's rating dialog is a platform service: here it is only
/// logged.
/// </summary>
public static class RateMeDispatcher
{
    // Finished levels before the request is made.
    private const int m_LevelsBeforeRequest = 3;

    private static int m_LevelsFinished = 0;
    private static bool m_Requested = false;

    public static void LevelFinished()
    {
        m_LevelsFinished++;
        if (!m_Requested && m_LevelsFinished >= m_LevelsBeforeRequest)
        {
            m_Requested = true;
            Debug.Log("RateMe: " + m_LevelsFinished + " levels finished, the store's rating dialog would open here");
        }
    }
}
