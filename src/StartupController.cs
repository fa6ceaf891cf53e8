/*
 * Drives the startup screen, where tasks taken from the configured workers run one after another.
 * Their weighted progress is published through bindable properties registered under the name
 * Startup. autoLoadingCount limits how many tasks start without user input. When StartNextTask
 * finds the queue empty, the loading view hides and the start button shows. Pressing the button
 * hands the remaining tasks to automatic loading and switches the shown progress to the scene
 * loading task.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Gravity.DataBinding;

public class StartupController : BindableMonoBehaviour
{
    // Change Progress should trigger the property changed

    [System.Serializable]
    public class TaskConfig
    {
        public GameObject worker;
        public float weight = 1;

        /// <summary>
        /// Share of the whole bar, the weight divided by the sum of all weights: weights 1 and 3
        /// give 0.25 and 0.75.
        /// </summary>
        internal float percentage;
    }

    public TaskConfig[] configs;
    public SceneLoadingTask loadingTask;

    /// <summary>
    /// Each StartNextTask call uses one unit, and Update only moves on while it is positive, so the
    /// call from Start uses up the default of 1.
    /// </summary>
    public int autoLoadingCount = 1;

    Dictionary<ITask, TaskConfig> configDictionary;
    Queue<ITask> pendingList;

    public ICommand StartGame { get; set; }

    int loadingCount = 0;

    float progress;

    public float Progress
    {
        set
        {
            SetProperty(ref progress, value, nameof(Progress));
        }
        get => progress;
    }

    bool showLoading = false;

    public bool ShowLoading
    {
        set
        {
            SetProperty(ref showLoading, value, nameof(ShowLoading));
        }
        get => showLoading;
    }

    bool showStartGameButton = false;

    public bool ShowStartGameButton
    {
        set
        {
            SetProperty(ref showStartGameButton, value, nameof(ShowStartGameButton));
        }
        get => showStartGameButton;
    }

    float doneProgress = 0f;

    bool done;

    bool clickedBtn = false;

    public bool enableDebug = true;
    void Awake()
    {
        configDictionary = new Dictionary<ITask, TaskConfig>();
        pendingList = new Queue<ITask>();

        StartGame = new RelayCommand(StartGameFunc);

        float totalWeight = 0f;
        foreach (var config in configs)
        {
            totalWeight += config.weight;
        }

        foreach (var config in configs)
        {
            // If every weight is zero this is 0/0 and gives NaN. A worker without an ITask keeps
            // its weight in the total but is never queued.
            config.percentage = config.weight / totalWeight;
            var task = config.worker.GetComponent<ITask>();
            if (task == null)
            {
                Debug.LogErrorFormat("Invalid worker {0}", config.worker.name);
                continue;
            }

            pendingList.Enqueue(task);
            // Add throws if two configs resolve to the same task component.
            configDictionary.Add(task, config);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        StartNextTask();
        BindingManager.Instance.AddSource(this, "Startup");
    }

    void OnDestroy()
    {
        var bm = BindingManager.Instance;
        if (bm != null)
        {
            bm.RemoveSource(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (currentTask != null)
        {
            if (currentTask.IsDone && autoLoadingCount > 0)
            {
                StartNextTask();
            }
            else
            {
                var config = configDictionary[currentTask];
                // The shares of finished tasks plus this task's fraction of its own share: with
                // shares 0.25 and 0.75 and the second task half done, 0.25 + 0.5 × 0.75 = 0.625.
                Progress = doneProgress + currentTask.Progress * config.percentage;
            }
        }

        if (done && !clickedBtn)
        {
            ShowLoading = false;
            ShowStartGameButton = true;
        }

        if (clickedBtn)
        {
            // This runs after the task branch, so once the button is clicked it replaces the
            // task-based value every frame.
            Progress = loadingTask.Progress;
        }
    }

    void StartNextTask()
    {
        autoLoadingCount--;

        if (pendingList.Count == 0)
        {
            if (enableDebug)
            {
                Debug.Log("All done");
            }
            currentTask = null;
            Progress = 1f;
            done = true;
            return;
        }

        // Null only on the first call, so the first task's share is added when the second task
        // starts.
        if (currentTask != null)
        {
            var config = configDictionary[currentTask];
            doneProgress += config.percentage;
            Progress = doneProgress;
        }

        currentTask = pendingList.Dequeue();
        if (enableDebug)
        {
            var config = configDictionary[currentTask];
            Debug.LogFormat("Start next task {0}", config.worker.name);
        }

        currentTask.StartTask();
    }

    ITask currentTask;

    public void StartGameFunc()
    {
        clickedBtn = true;
        autoLoadingCount = pendingList.Count;
        ShowLoading = true;
        loadingTask.ActiveTheSceneLoadedJustNow();
    }
}
