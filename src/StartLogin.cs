/*
 * A startup task that spreads its work over several frames: it initialises networking and the
 * global manager, requests inventory, player and state data from the server service, then begins
 * the local game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Gravity.Farm;
using Gravity.DataBinding;
using Newtonsoft.Json.Serialization;

public class StartLogin : BindableMonoBehaviour, ITask
{
    bool done = false;
    float progress = 0f;
    public float Progress => progress;
    public bool IsDone => done;

    void Start()
    {
    }

    void OnDestroy() { }

    public void StartTask()
    {
        StartCoroutine(LoadingAsync());
    }

    IEnumerator LoadingAsync()
    {
        NetworkCore.Instance.Init();

        yield return null;
        _ = GlobalManager.Instance;

        yield return null;
        var server = ClientService.Instance.ServerService;
        server.GetInventoryData();

        yield return null;
        server.GetPlayerData();

        yield return null;
        server.GetStateData();

        yield return null;
        LocalServerService.Instance.BeginGame();

        // Progress jumps straight from 0 to 1 here, and no partial value is reported in between.
        done = true;
        progress = 1f;
    }
}
