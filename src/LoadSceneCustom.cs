using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Charge la scène suivante, par le manager des niveaux s'il existe
/// </summary>
public class LoadSceneCustom : MonoBehaviour
{
    [SerializeField]
    string nextScene;
    [SerializeField]
    TransitionCamera.ETransition transition = TransitionCamera.ETransition.None;

    /// <summary>
    /// Loads the named scene through MagiManageLevels, which keeps its state and the root scene;
    /// without it, as a single scene.
    /// </summary>
    public void LoadNextScene()
    {
        if (string.IsNullOrEmpty(nextScene))
            return;

        if (MagiManageLevels.Single)
            MagiManageLevels.Single.LoadScene(nextScene, transition);
        else
            SceneManager.LoadScene(nextScene);
    }
}
