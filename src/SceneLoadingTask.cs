/*
 * Loads sceneName asynchronously with activation held back and reports its progress. Once loading
 * reaches Unity's 0.9 hold point, it lets the scene activate and counts the task as done.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoadingTask : MonoBehaviour, ITask
{
    #region Fields
    public bool enableDebug;
    public string sceneName;

    bool done = false;
    AsyncOperation async;
    #endregion

    public float Progress
    {
        get
        {
            if (done)
            {
                return 1.0f;
            }

            if (async != null)
            {
                // Unity stops progress at 0.9 while activation is held, so adding 0.1 maps that
                // point to 1; for example, 0.45 shows as 0.55.
                return Mathf.Clamp01(async.progress + 0.1f);
            }

            return 0;
        }
    }

    public bool IsDone
    {
        get
        {
            return done;
        }
    }

    #region MonoBehavior Implements
    void Update()
    {
        if (async != null)
        {
            // Avoid floating point comparison
            if (async.progress >= 0.9f && !done)
            {
                if (enableDebug)
                {
                    Debug.LogFormat("Activate scene {0}", sceneName);
                }

                async.allowSceneActivation = true;
                // done turns true when activation is allowed, before the scene has actually
                // switched.
                done = true;
            }
        }
    }
    #endregion

    public void ActiveTheSceneLoadedJustNow()
    {
        // Before LoadScene has started there is nothing to activate.
        if (async == null)
        {
            return;
        }

        async.allowSceneActivation = true;
    }

    #region ITask implements
    public void StartTask()
    {
        // sceneName must be set before this call.
        TutorialGuideManager.Instance.Init();
        StartCoroutine(LoadScene());
    }
    #endregion
    #region Helpers
    IEnumerator LoadScene()
    {
        Application.backgroundLoadingPriority = ThreadPriority.High;
        async = SceneManager.LoadSceneAsync(sceneName);
        async.allowSceneActivation = false;

        yield return async;
    }
    #endregion
}
