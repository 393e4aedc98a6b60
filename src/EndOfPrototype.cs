using UnityEngine;
using UnityEngine.SceneManagement;

// if character walks in portal then the next scene (gameScene loads)
public class EndOfPrototype : MonoBehaviour
{
    public string NextSceneName;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Any collider entering, not only the hero, deletes this scene's save and loads NextSceneName,
    /// which must be in the build.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D other)
    {
        MagiUtils.DeleteGameSave(gameObject.scene);
        SceneManager.LoadScene(NextSceneName);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
