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
    /// The forced tutorial, stage by stage: a step is done when its element's counter reaches 1. The
    /// first step of a stage opens the text panel; a follow-up step shows its text as the hint by the
    /// hand.
    /// </summary>
    static List<TutorialGuideManager.TutorialStageState> TutorialStages()
    {
        var stages = new List<TutorialGuideManager.TutorialStageState>();
        void Stage(GuideStageType type, params GuideStepType[] steps)
        {
            var stage = new TutorialGuideManager.TutorialStageState(type);
            for (int i = 0; i < steps.Length; i++)
            {
                stage.stepList.Add(new TutorialGuideManager.TutorialGuideStepItem
                {
                    stepType = steps[i], targetValue = 1, completeFunction = KPICompleteFunction.Always,
                    disableContent = i > 0, hint = i > 0 ? TutorialGuideManager.TutorialLoacalize + steps[i] : null,
                    hintPosition = new Vector2(0, 150),
                });
            }
            stages.Add(stage);
        }
        Stage(GuideStageType.EnterFarm, GuideStepType.ClickFarm);
        Stage(GuideStageType.UnlockSpecies, GuideStepType.ClickUnlockSpecies);
        Stage(GuideStageType.ChooseSpecies, GuideStepType.ClickSpecies, GuideStepType.ChooseSpecies);
        Stage(GuideStageType.Claim, GuideStepType.Claim);
        Stage(GuideStageType.ChoosePond, GuideStepType.ClickFarm, GuideStepType.ClickSpecies, GuideStepType.ChooseSpecies);
        Stage(GuideStageType.PondClaim, GuideStepType.Claim);
        return stages;
    }

    /// <summary>
    /// The one-time guides: shown while the element's condition value equals extraValue (1 for an
    /// open shop, else the species action it teaches, 0 where there is none); the last step saves
    /// the guide's bit. Each step opens the text panel, then points at its element.
    /// </summary>
    static List<TutorialGuideManager.ConditionTutorialStageState> ConditionGuides()
    {
        var guides = new List<TutorialGuideManager.ConditionTutorialStageState>();
        void Guide(ConditionTutorialStage type, int extraValue, params GuideStepType[] steps)
        {
            var guide = new TutorialGuideManager.ConditionTutorialStageState(type);
            for (int i = 0; i < steps.Length; i++)
            {
                guide.stepList.Add(new TutorialGuideManager.ConditionTutorialStepItem
                {
                    stepType = steps[i], ralateConditionStage = type, targetValue = 1, extraValue = extraValue,
                    completeFunction = KPICompleteFunction.Always, autoMoveNext = i < steps.Length - 1,
                    savePoint = i == steps.Length - 1,
                });
            }
            guides.Add(guide);
        }
        const int none = 0, shopOpen = 1;
        Guide(ConditionTutorialStage.EnterShop, shopOpen, GuideStepType.ClickShop);
        Guide(ConditionTutorialStage.SellProduct, none, GuideStepType.ClickProduct1, GuideStepType.ClickProduct2, GuideStepType.ClickProduct3);
        Guide(ConditionTutorialStage.Water, (int)SpeciesAction.Water, GuideStepType.Drag);
        Guide(ConditionTutorialStage.Food, (int)SpeciesAction.Food, GuideStepType.Drag);
        Guide(ConditionTutorialStage.Sunshine, (int)SpeciesAction.Sunshine, GuideStepType.Drag);
        Guide(ConditionTutorialStage.PondClean, (int)SpeciesAction.Clean, GuideStepType.Drag);
        Guide(ConditionTutorialStage.PondFood, (int)SpeciesAction.Food, GuideStepType.Drag);
        Guide(ConditionTutorialStage.PondSunshine, (int)SpeciesAction.Sunshine, GuideStepType.Drag);
        Guide(ConditionTutorialStage.PondCook, none, GuideStepType.ClickStart);
        Guide(ConditionTutorialStage.UnlockPond, none, GuideStepType.ClickUnlockSpecies);
        Guide(ConditionTutorialStage.Invade, (int)SpeciesAction.Invade, GuideStepType.Drag);
        Guide(ConditionTutorialStage.PondInvade, (int)SpeciesAction.Invade, GuideStepType.Drag);
        Guide(ConditionTutorialStage.Destroy, (int)SpeciesAction.Detroy, GuideStepType.Drag);
        Guide(ConditionTutorialStage.Caterpillar, (int)SpeciesAction.Invade, GuideStepType.ToCaterpillar, GuideStepType.ToBottle);
        return guides;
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

        // The connection, the session and the cloud save sync outlive the boot scene: online play
        // goes on in the next.
        var network = Inactive("Network");
        UnityEngine.Object.DontDestroyOnLoad(network);
        Add<ConnectionController>(network);
        Add<SessionController>(network);
        Add<CloudStorageService>(network).syncPeriod = 10;

        var ui = Inactive("UI");
        Add<MessageBoxManager>(ui);
        Add<GameLanguageManager>(ui);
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
        guide.tutorialConfigData = TutorialStages();
        guide.unlockSystemData = new List<TutorialGuideManager.UnlockSystemConfig>();
        guide.conditionTutorialConfig = ConditionGuides();
        guide.overriderConfig = new List<TutorialGuideManager.TutorialStepOverrider>();
        guide.conditionOverriderConfig = new List<TutorialGuideManager.ConditionTutorialOverrider>();
        // The overlay draws its children in order: the mask, the lifted elements (inserted after
        // the mask), the hand with its hint, the drag hand and the text panel.
        guide.renderRoot = new GameObject("RenderRoot").transform;
        guide.renderRoot.SetParent(tutorial.transform);
        guide.renderCamera = Add<Camera>(new GameObject("TutorialCamera"));
        guide.renderCamera.transform.SetParent(tutorial.transform);
        guide.mask = Add<Image>(Inactive("Mask", guide.renderRoot));
        guide.mask.color = new Color(0, 0, 0, 0.6f);
        guide.hand = Inactive("Hand", guide.renderRoot).transform;
        guide.hintNode = new GameObject("HintNode").transform;
        guide.hintNode.SetParent(guide.hand);
        guide.hintText = Add<Text>(new GameObject("HintText"));
        guide.hintText.transform.SetParent(guide.hintNode);
        guide.dragHand = Inactive("DragHand", guide.renderRoot).transform;
        guide.contentPanel = Inactive("ContentPanel", guide.renderRoot);
        guide.contentText = Add<Text>(new GameObject("ContentText"));
        guide.contentText.transform.SetParent(guide.contentPanel.transform);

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
