/*
 * Loads the main menu scene asynchronously, started once from Update, and meanwhile shows one
 * loadingText entry per elapsed second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{

    public string[] loadingText;
    public Text textmesh;
    public GameObject loadingTexture;
    private float timer;
    /// <summary>
    /// Static, so once any instance sets it, later screens skip the load unless other code clears
    /// it.
    /// </summary>
    public static bool loadStarted = false;

    // Use this for initialization
    void Start()
    {
        Debug.Log("Started");
    }
    IEnumerator Load()
    {
        Debug.Log("Starting Load...");

        AsyncOperation async = Application.LoadLevelAsync(MultiplayerManager.MAIN_MENU);
        yield return async;

        Debug.Log("Loading complete");
    }

    // Update is called once per frame
    void Update()
    {
        if (!loadStarted)
        {
            Debug.Log("Flag has not been set");
            loadStarted = true;
            Debug.Log("Flag has been set");
            StartCoroutine(Load());
        }

        timer += Time.deltaTime;

        // Truncation shows entry 0 during the first second and entry 1 during the second; after
        // the last entry, that one stays.
        if ((int)timer <= loadingText.Length - 1)
        {
            textmesh.text = loadingText[(int)timer];
        }

    }
}
