/*
 * The boot scene, as Unity would load it from its scene file: the GameObjects and components with
 * the values an inspector would hold. Objects are made inactive, filled, then activated, so that
 * Awake sees the inspector values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Gravity.Farm;
using UnityEngine;
using UnityEngine.UI;

public static class BootScene
{
    public const string YesBox = "MessageBoxYesPanel";
    public const string YesNoBox = "MessageBoxYesNoPanel";

    /// <summary>
    /// The CDN that MasterServer downloads its config from: FARM_CDN_URL, else stubs/cdn of this
    /// repository.
    /// </summary>
    public static string CdnUrl
    {
        get
        {
            var url = Environment.GetEnvironmentVariable("FARM_CDN_URL");
            return string.IsNullOrEmpty(url) ? "file://" + Path.Combine(EngineHost.RepoRoot, "stubs", "cdn") : url;
        }
    }

    /// <summary>
    /// The tables DataPreloadTask loads, each with the type DataManager parses it into.
    /// </summary>
    public static readonly string[,] DataList =
    {
        { "Common/KPIConfig", "Gravity.Farm.KPIContainer" },
        { "Common/CurrencyItems", "Gravity.Farm.CurrencyItemContainer" },
        { "Common/FragmentItems", "Gravity.Farm.FragmentItemContainer" },
        { "Common/PackageItemData", "Gravity.Farm.PackageItemContainer" },
        { "Common/SpecialItemData", "Gravity.Farm.SpecialItemContainer" },
        { "Common/AdvertisementData", "Gravity.Farm.AdvertisementContainer" },
        { "Common/ShopItems", "Gravity.Farm.ShopItemContainer" },
        { "Common/ProductData", "Gravity.Farm.ProductContainer" },
        { "Common/FarmData", "Gravity.Farm.FarmDataContainer" },
        { "Common/SkinData", "Gravity.Farm.SkinDataContainer" },
        { "Local/NewUserData", "Gravity.Farm.NewUserData" },
    };

    static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    static GameObject Inactive(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        return go;
    }

    /// <summary>
    /// Builds the scene; with startLogin the offline StartLogin worker stands where GameLogin is.
    /// </summary>
    public static StartupController Build(bool startLogin = false)
    {
        var services = Inactive("Services");
        Add<MasterServer>(services).cdnUrl = CdnUrl;
        var encryption = Add<EncryptionService>(services);
        encryption.password = "farm-save-key";
        encryption.passwordSalt = "farm-save-salt";
        encryption.ivPassword = "farm-save-iv";
        encryption.ivSalt = "farm-iv-salt";
        encryption.uidSalt = "farm-uid-salt";
        encryption.keySize = 32;
        encryption.ivSize = 16;

        var network = Inactive("Network");
        Add<ConnectionController>(network);
        Add<SessionController>(network);

        var ui = Inactive("UI");
        Add<MessageBoxManager>(ui);
        Add<ScreenManagerEx>(ui);
        var boxes = new GameObject("MessageBoxes");
        boxes.transform.SetParent(ui.transform);
        foreach (var box in new[] { YesBox, YesNoBox })
        {
            var view = new GameObject(box);
            view.transform.SetParent(boxes.transform);
            view.SetActive(false);
        }

        var tutorial = Inactive("Tutorial");
        var guide = Add<TutorialGuideManager>(tutorial);
        guide.tutorialConfigData = new List<TutorialGuideManager.TutorialStageState>();
        guide.unlockSystemData = new List<TutorialGuideManager.UnlockSystemConfig>();
        guide.conditionTutorialConfig = new List<TutorialGuideManager.ConditionTutorialStageState>();
        guide.overriderConfig = new List<TutorialGuideManager.TutorialStepOverrider>();
        guide.conditionOverriderConfig = new List<TutorialGuideManager.ConditionTutorialOverrider>();
        guide.renderRoot = new GameObject("RenderRoot").transform;
        guide.renderRoot.SetParent(tutorial.transform);
        guide.hand = Inactive("Hand", tutorial.transform).transform;
        guide.dragHand = Inactive("DragHand", tutorial.transform).transform;
        guide.renderCamera = Add<Camera>(new GameObject("TutorialCamera"));
        guide.renderCamera.transform.SetParent(tutorial.transform);
        guide.mask = Add<Image>(Inactive("Mask", tutorial.transform));
        guide.contentPanel = Inactive("ContentPanel", tutorial.transform);
        guide.contentText = Add<Text>(new GameObject("ContentText"));
        guide.contentText.transform.SetParent(guide.contentPanel.transform);
        guide.hintNode = Inactive("HintNode", tutorial.transform).transform;
        guide.hintText = Add<Text>(new GameObject("HintText"));
        guide.hintText.transform.SetParent(guide.hintNode);

        // The controller's object comes after its workers, so in a frame it sees what they did.
        var tasks = Inactive("Tasks");
        var download = Add<DownloadConfigTask>(Inactive("DownloadConfigTask", tasks.transform));
        var patch = Add<CheckPatchTask>(Inactive("CheckPatchTask", tasks.transform));
        patch.bundleUri = "AssetBundles";
        patch.messageBoxName = YesBox;
        var preload = Add<DataPreloadTask>(Inactive("DataPreloadTask", tasks.transform));
        preload.messageBoxName = YesBox;
        preload.dataList = new List<DataPreloadTask.DataItem>();
        for (int i = 0; i < DataList.GetLength(0); i++)
        {
            preload.dataList.Add(new DataPreloadTask.DataItem { path = DataList[i, 0], typeName = DataList[i, 1] });
        }
        var verify = Add<VerifyGameDoc>(Inactive("VerifyGameDoc", tasks.transform));
        verify.messageBoxName = YesBox;
        var loading = Add<SceneLoadingTask>(Inactive("SceneLoadingTask", tasks.transform));
        loading.sceneName = "MainMenu";
        MonoBehaviour login;
        if (startLogin)
        {
            login = Add<StartLogin>(Inactive("StartLogin", tasks.transform));
        }
        else
        {
            var gameLogin = Add<GameLogin>(Inactive("GameLogin", tasks.transform));
            gameLogin.messageBoxName = YesNoBox;
            gameLogin.loadingTask = loading;
            login = gameLogin;
        }

        var startup = Inactive("Startup");
        var controller = Add<StartupController>(startup);
        controller.loadingTask = loading;
        var workers = new MonoBehaviour[] { download, patch, preload, verify, login, loading };
        controller.configs = new StartupController.TaskConfig[workers.Length];
        for (int i = 0; i < workers.Length; i++)
        {
            controller.configs[i] = new StartupController.TaskConfig { worker = workers[i].gameObject, weight = i == 2 ? 3 : 1 };
        }
        // One more than the tasks: the last call finds the queue empty and shows the Start Game button.
        controller.autoLoadingCount = workers.Length + 1;

        foreach (var go in new[] { services, network, ui, tutorial, tasks })
        {
            go.SetActive(true);
        }
        foreach (var worker in workers)
        {
            worker.gameObject.SetActive(true);
        }
        startup.SetActive(true);
        for (int i = 0; i < boxes.transform.childCount; i++)
        {
            var view = boxes.transform.GetChild(i).gameObject;
            MessageBoxManager.Instance.Register(view.name, view);
        }
        return controller;
    }
}
