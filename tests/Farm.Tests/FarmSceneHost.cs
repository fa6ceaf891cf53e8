/*
 * Stands in for the Unity editor and engine in the farm tests. Builder methods make object trees
 * under an inactive root, fill the serialized fields by hand, and then activate the root. Tests
 * call Open first, then Until to advance frames, and Touch or Drop to fake contacts and drags;
 * Touch reaches handlers by reflection on every MonoBehaviour of an object. Further builders make
 * standalone pieces: a shell, the hen house, the rest lock and a skin item. Lambdas tie garden
 * views, fly targets and fly callbacks to the very objects built here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gravity.DataBinding;
using Gravity.Farm;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part for the farm scenes: builds the objects of the "Fishpond" and "Fruiter"
/// scenes with the values an inspector would hold (inactive, filled, then activated, so Awake sees
/// them), and calls the trigger and drag handlers as the physics and input modules would.
/// </summary>
public static class FarmSceneHost
{
    /// <summary>Starts the game, then loads the farm scene as the menu does.</summary>
    public static void Open(GameHost game, string scene)
    {
        game.StartGame();
        // Both builders are registered before LoadScene, so the scene argument should be one of
        // these two names.
        EngineHost.RegisterScene("Fishpond", BuildFishpond);
        EngineHost.RegisterScene("Fruiter", BuildFruiter);
        // Set before the load, so the reachability value is already in place when the scene's
        // objects wake.
        EngineHost.SetInternetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
        SceneManager.LoadScene(scene);
        // Two frames pass after the load, so the new objects have started and updated once before
        // the test goes on.
        EngineHost.RunFrames(2);
    }

    /// <summary>Runs frames until the condition holds; fails with the game's log otherwise.</summary>
    public static void Until(GameHost game, Func<bool> condition, int frames = 1500)
    {
        // With the default budget, the condition has 1500 frames to become true; if it doesn't,
        // the assertion fails with game.Output, the game's log, as its message.
        Xunit.Assert.True(EngineHost.RunUntil(condition, frames), game.Output);
    }

    /// <summary>What the physics module does on contact: every script of the receiver's object gets message(other's collider).</summary>
    public static void Touch(Component receiver, string message, Component other)
    {
        foreach (var script in receiver.GetComponents<MonoBehaviour>())
        {
            // Non-public methods are included because Unity message handlers are commonly private;
            // a script without a method of that name gets null and is skipped.
            var method = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // The handler gets exactly one argument, the other object's Collider2D, which is null
            // if that object has none; a same-named method with a different parameter count throws
            // on Invoke.
            method?.Invoke(script, new object[] { other.GetComponent<Collider2D>() });
        }
    }

    /// <summary>A drag of the element from start to end, as the input module reports it.</summary>
    public static void Drop(Component element, Component onto = null)
    {
        // The element must carry a Drag, or the calls below fail on a null reference.
        var drag = element.GetComponent<Drag>();
        // One position serves begin, drag and end, so the element moves no distance; only the
        // order of the three handler calls matters.
        var data = new PointerEventData { position = new Vector2(10, 10) };
        drag.OnBeginDrag(data);
        drag.OnDrag(data);
        if (onto != null)
        {
            // The contact is faked between OnDrag and OnEndDrag, so when the drag ends the
            // element's scripts have already seen OnTriggerEnter2D with the target's collider;
            // with onto null the drag ends over nothing.
            Touch(element, "OnTriggerEnter2D", onto);
        }
        drag.OnEndDrag(data);
    }

    /// <summary>
    /// Components are added in the given order; putting typeof(RectTransform) first swaps the plain
    /// Transform for a UI one before anything else is added.
    /// </summary>
    static GameObject Node(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            // worldPositionStays is false, so the child keeps default local values under its
            // parent; a null parent leaves the object at the scene root.
            go.transform.SetParent(parent, false);
        }
        foreach (var type in types)
        {
            go.AddComponent(type);
        }
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        // The RectTransform goes on before T, so UI components such as Image sit on a UI
        // transform.
        return Node(name, parent, typeof(RectTransform)).AddComponent<T>();
    }

    /// <summary>A child with a particle system under a new object, as the effects are laid out.</summary>
    static Transform WithEffect(string name, Transform parent, params Type[] types)
    {
        var node = Node(name, parent, types).transform;
        Node("Effect", node, typeof(ParticleSystem));
        // The parent node is returned, not the "Effect" child holding the ParticleSystem.
        return node;
    }

    /// <summary>
    /// Builds a root, a slider and one Icon per step, each Icon in its own Slot; callers pass as
    /// many steps as the scene's processConfig has actions, 3 for the pond and 5 for the garden.
    /// </summary>
    static ProcessControl Process(Transform parent, int steps)
    {
        var process = Add<ProcessControl>("Process", parent);
        process.root = Node("Root", process.transform);
        process.slider = Add<Image>("Slider", process.root.transform);
        process.items = new List<GameObject>();
        for (int i = 0; i < steps; i++)
        {
            process.items.Add(Node("Icon", Node("Slot", process.root.transform).transform, typeof(Image)));
        }
        return process;
    }

    static List<ProcessItem> ProcessConfig(params SpeciesAction[] actions)
    {
        // The action order is kept, so entry n of the list pairs with Icon n of each Process;
        // every entry gets its own new Sprite.
        return System.Array.ConvertAll(actions, a => new ProcessItem { state = a, sprite = new Sprite() }).ToList();
    }

    public static void BuildFishpond()
    {
        var root = new GameObject("Fishpond");
        root.SetActive(false);
        var manager = Node("FishpondManager", root.transform).AddComponent<FishpondManager>();
        manager.farmSystemType = FarmSystemType.Fishpond;
        manager.processConfig = ProcessConfig(SpeciesAction.Clean, SpeciesAction.Sunshine, SpeciesAction.Food);
        manager.speciesList = new List<Species>();
        manager.pestList = new List<Pest>();
        manager.pestParent = Node("Pests", root.transform).transform;
        // Four ponds, Pond0 to Pond3, each paired with one Mew pest, Mew0 to Mew3; the pests hang
        // under pestParent, not under their pond.
        for (int i = 0; i < 4; i++)
        {
            var go = Node("Pond" + i, root.transform, typeof(RectTransform), typeof(DataContext), typeof(Collider2D));
            var pond = go.AddComponent<Pond>();
            foreach (var name in new[] { "Lobster", "Lobster2" })
            {
                var lobster = Node(name, go.transform, typeof(Animator), typeof(MoveInArea)).transform;
                // Two lobsters per pond, told apart only by the name chosen in the loop.
                if (name == "Lobster") pond.lobster = lobster; else pond.lobster2 = lobster;
            }
            pond.oxygenMachine = WithEffect("Oxygen", go.transform, typeof(Animator));
            pond.cleanMachine = Node("Clean", go.transform, typeof(Animator)).transform;
            pond.putLobster = Node("PutLobster", go.transform).transform;
            pond.lobsterFood = WithEffect("Food", go.transform);
            pond.cleanWaterMask = WithEffect("CleanMask", go.transform);
            pond.dirtyWater = Add<Image>("DirtyWater", go.transform).transform;
            Process(go.transform, 3);
            manager.speciesList.Add(pond);

            var pest = Node("Mew" + i, manager.pestParent, typeof(Animator), typeof(Collider2D)).AddComponent<Pest>();
            pest.tag = "Pest";
            pest.type = PestType.Mew;
            // The Animator is wired by hand from the same object, since the inspector would
            // otherwise hold this reference.
            pest.m_Animator = pest.GetComponent<Animator>();
            manager.pestList.Add(pest);
        }
        var tools = Add<Image>("Tools", root.transform);
        manager.tools = tools.rectTransform;
        manager.buyButton = Add<Image>("Buy", root.transform).rectTransform;
        manager.toolsDrag = new List<Drag>();
        // One draggable tool per action, named by the enum text, such as "CleanTool"; toolsDrag
        // keeps the Clean, Sunshine, Food order.
        foreach (var action in new[] { SpeciesAction.Clean, SpeciesAction.Sunshine, SpeciesAction.Food })
        {
            var tool = Node(action + "Tool", tools.transform, typeof(Drag), typeof(Collider2D));
            tool.AddComponent<SpeciesActionTrigger>().action = action;
            manager.toolsDrag.Add(tool.GetComponent<Drag>());
        }
        // The trumpet has a Drag and a collider, so a test can Drop it onto a pest.
        var trumpet = Node("Trumpet", root.transform, typeof(Drag), typeof(Animator), typeof(Collider2D)).AddComponent<PesticideProp>();
        trumpet.m_Animator = trumpet.GetComponent<Animator>();
        manager.trumpet = trumpet;

        var cooking = Node("Cooking", root.transform).AddComponent<CookingViewModel>();
        cooking.steamerGrids = new List<Transform>();
        cooking.aquatics = new List<Aquatic>();
        // Four steamer grids, with grid i paired with Aquatic i by the shared index of the two
        // lists.
        for (int i = 0; i < 4; i++)
        {
            var grid = Add<Image>("Grid" + i, cooking.transform).transform;
            // Smoke and cooked lobster are switched off on their own, so they stay hidden even
            // after the root is activated.
            Node("Chufang_smoke", grid, typeof(ParticleSystem)).SetActive(false);
            Node("CookedLobster", grid).SetActive(false);
            cooking.steamerGrids.Add(grid);
            cooking.aquatics.Add(Node("Aquatic" + i, cooking.transform, typeof(Drag)).AddComponent<Aquatic>());
        }
        cooking.steamerTop = Add<Image>("SteamerTop", cooking.transform).transform;
        cooking.content = Node("Content", cooking.transform).transform;
        cooking.globalContent = Node("GlobalContent", cooking.transform).transform;
        cooking.flyPos = Node("FlyPos", cooking.transform).transform;
        Node("DoubleMessage", root.transform, typeof(DoubleMessageViewModel));
        var skins = Node("Skins", root.transform, typeof(FarmSkinControl));
        // Two skin slots, Rail and Spot1, each told its position before it wakes.
        foreach (var position in new[] { SkinPosition.Rail, SkinPosition.Spot1 })
        {
            Node(position + "Slot", skins.transform, typeof(RectTransform)).AddComponent<SkinLoad>().pos = position;
        }
        // Activation comes last, so every Awake below the root sees the fields set above.
        root.SetActive(true);
    }

    /// <summary>The skin list's item view: its Drag joined to the model, as the view's binding does.</summary>
    public static Drag SkinItemView(SkinItemModel model)
    {
        // No parent, so the item sits at the scene root; the model's Drag is set directly where
        // the view's binding would set it.
        var drag = Node("SkinItem", null, typeof(Drag)).GetComponent<Drag>();
        model.Drag = drag;
        return drag;
    }

    /// <summary>One shell with its trigger; the tool that touches it has a collider of its own.</summary>
    public static ShellTrigger BuildShell()
    {
        var root = new GameObject("Shells");
        root.SetActive(false);
        Node("ShellViewModel", root.transform, typeof(ShellViewModel));
        // shellParent points at the shell's own transform, and the trigger is a child of it.
        var shell = Node("Shell", root.transform, typeof(RectTransform), typeof(DataContext), typeof(ShellItemModel));
        shell.GetComponent<ShellItemModel>().shellParent = shell.transform;
        var trigger = Node("Trigger", shell.transform, typeof(Collider2D)).AddComponent<ShellTrigger>();
        trigger.durTime = 0.1f;
        root.SetActive(true);
        return trigger;
    }

    static string[] Names(string prefix, int count)
    {
        // Gives the prefix followed by each index, e.g. ("Tree", 10) gives Tree0 through Tree9.
        return Enumerable.Range(0, count).Select(i => prefix + i).ToArray();
    }

    /// <summary>The bottle the clamp drops caterpillars into.</summary>
    public static Component FruitBottle => FruiterManager.Instance.BottleTransform;

    static FruiterManager.PositionType Positions(string name, Transform parent)
    {
        // An init and target pair named from the prefix, e.g. ClampInit and ClampTarget, both
        // under the scene root.
        return new FruiterManager.PositionType
        {
            InitTransform = Node(name + "Init", parent, typeof(RectTransform)).transform,
            TargetTransform = Node(name + "Target", parent, typeof(RectTransform)).transform,
        };
    }

    public static void BuildFruiter()
    {
        var root = new GameObject("Fruiter");
        root.SetActive(false);
        var manager = Node("FruiterManager", root.transform).AddComponent<FruiterManager>();
        manager.farmSystemType = FarmSystemType.Fruiter;
        manager.processConfig = ProcessConfig(SpeciesAction.Water, SpeciesAction.Sunshine, SpeciesAction.Food, SpeciesAction.Invade, SpeciesAction.Claim);
        manager.speciesList = new List<Species>();
        // Three gardens, each with ten tree animation names, three tree graphics, two
        // caterpillars, two spiders and five process steps.
        for (int i = 0; i < 3; i++)
        {
            var go = Node("Garden" + i, root.transform, typeof(RectTransform), typeof(DataContext), typeof(Collider2D));
            var garden = go.AddComponent<Garden>();
            garden.treeAnimationName = Names("Tree", 10);
            garden.fruitTransform = Node("Fruit", go.transform, typeof(RectTransform)).transform as RectTransform;
            garden.treeGraphic = Enumerable.Range(0, 3).Select(t => Add<SkeletonGraphic>("TreeGraphic" + t, go.transform)).ToArray();
            // ToArray runs the Select at once, so each caterpillar is created a single time; a
            // lazy sequence would build new objects on every enumeration.
            garden.caterpillars = Enumerable.Range(0, 2).Select(c =>
            {
                var holder = Node("CaterpillarSlot" + c, go.transform, typeof(RectTransform)).transform;
                var caterpillar = Node("Caterpillar", holder, typeof(SkeletonGraphic), typeof(Collider2D)).AddComponent<Caterpillar>();
                caterpillar.skeletonGraphic = caterpillar.GetComponent<SkeletonGraphic>();
                caterpillar.animationName = Names("Caterpillar", 3);
                // originParent is the caterpillar's own slot, and species links it back to the
                // garden that owns it.
                caterpillar.originParent = holder;
                caterpillar.species = garden;
                return caterpillar;
            }).ToArray();
            garden.spiders = Enumerable.Range(0, 2).Select(c =>
            {
                var holder = Node("SpiderSlot" + c, go.transform, typeof(RectTransform)).transform;
                var spider = Node("Spider", holder, typeof(SkeletonGraphic), typeof(Collider2D)).AddComponent<Spider>();
                spider.skeletonGraphic = spider.GetComponent<SkeletonGraphic>();
                spider.animationName = Names("Spider", 5);
                spider.originParent = holder;
                spider.species = garden;
                spider.during = 0.1f;
                return spider;
            }).ToArray();
            // The care tools' animations, shown by the view's binding of CurTakeCareAni.
            var tools = new List<FruitAniToolControl>();
            foreach (var care in new[] { Garden.TakeCareAni.Water, Garden.TakeCareAni.Sun, Garden.TakeCareAni.Fertilization, Garden.TakeCareAni.Shovel })
            {
                var tool = Node(care + "Ani", go.transform, typeof(RectTransform));
                // The tool is switched off before its components are added; it stays hidden after
                // the root wakes until the handler below shows it.
                tool.SetActive(false);
                var control = tool.AddComponent<FruitAniToolControl>();
                control.skeletonGraphic = tool.AddComponent<SkeletonGraphic>();
                control.animationName = Names(care.ToString(), 2);
                control.garden = garden;
                control.curTakeCareType = care;
                tools.Add(control);
            }
            // tools and garden are declared inside the loop body, so each garden's handler sees
            // only its own four tools.
            garden.PropertyChanged += (sender, property) =>
            {
                if (property == "CurTakeCareAni")
                {
                    // Exactly the tool whose type equals CurTakeCareAni is shown, e.g. Sun shows
                    // SunAni and hides WaterAni, FertilizationAni and ShovelAni; other property
                    // names are ignored.
                    tools.ForEach(t => t.gameObject.SetActive(t.curTakeCareType == garden.CurTakeCareAni));
                }
            };
            Process(go.transform, 5);
            manager.speciesList.Add(garden);
        }

        var clampRoot = Node("ClampRoot", root.transform, typeof(RectTransform), typeof(TutorialItemBinder));
        // The tutorial binder on the clamp root is switched off before the scene wakes.
        clampRoot.GetComponent<TutorialItemBinder>().enabled = false;
        var clamp = Node("Clamp", clampRoot.transform, typeof(RectTransform), typeof(Drag), typeof(Collider2D)).AddComponent<ClampControl>();
        clamp.skeletonGraphics = new[] { Add<SkeletonGraphic>("ClampGraphic", clamp.transform) };
        clamp.targetObjP = Node("Hold", clamp.transform, typeof(RectTransform)).transform as RectTransform;
        clamp.animationName = Names("Clamp", 4);
        var bottle = Node("Bottle", root.transform, typeof(RectTransform), typeof(Collider2D));
        bottle.tag = "Bottle";
        // The clamp and the manager's BottleTransform point at the same Bottle object, which
        // carries the "Bottle" tag and a collider for Touch.
        clamp.bottleTransform = bottle.transform;
        manager.ClampControl = clamp;
        manager.ClampTransform = clamp.transform as RectTransform;
        manager.BottleTransform = bottle.transform as RectTransform;

        var killRoot = Node("KillRoot", root.transform, typeof(RectTransform), typeof(TutorialItemBinder));
        // The kill tool's tutorial binder is switched off the same way as the clamp's.
        killRoot.GetComponent<TutorialItemBinder>().enabled = false;
        var kill = Node("Kill", killRoot.transform, typeof(RectTransform), typeof(Drag), typeof(Collider2D), typeof(ParticleSystem)).AddComponent<KillSpiderControl>();
        kill.particleSystem = kill.GetComponent<ParticleSystem>();
        manager.KillSpiderControl = kill;
        manager.KillTransform = kill.transform as RectTransform;
        // Three init and target pairs, for the clamp, the kill tool and the bottle.
        manager.clampPos = Positions("Clamp", root.transform);
        manager.killSpiderPos = Positions("Kill", root.transform);
        manager.bottleSpiderPos = Positions("Bottle", root.transform);

        var basket = Node("Basket", root.transform, typeof(RectTransform)).AddComponent<BasketMove>();
        // Init, stay and end points are siblings of the basket under the root, not its children.
        basket.initTransform = Node("BasketInit", root.transform, typeof(RectTransform)).transform as RectTransform;
        basket.stayTransform = Node("BasketStay", root.transform, typeof(RectTransform)).transform as RectTransform;
        basket.endTransform = Node("BasketEnd", root.transform, typeof(RectTransform)).transform as RectTransform;
        basket.effTransform = Node("Effect", basket.transform).transform;
        basket.MaskBg = Node("Mask", root.transform);
        basket.fruitImg = Node("FruitImage", basket.transform);
        basket.rayblock = Node("RayBlock", root.transform);
        manager.basketMove = basket;

        var toolBar = Node("Tools", root.transform, typeof(RectTransform));
        // One trigger per action here, including Detroy under its name as it stands.
        foreach (var action in new[] { SpeciesAction.Water, SpeciesAction.Sunshine, SpeciesAction.Food, SpeciesAction.Detroy })
        {
            Node(action + "Tool", toolBar.transform, typeof(Drag), typeof(Collider2D)).AddComponent<SpeciesActionTrigger>().action = action;
        }
        Node("Shop", root.transform, typeof(FarmShopViewModel));
        Node("DoubleMessage", root.transform, typeof(DoubleMessageViewModel));
        root.SetActive(true);
    }

    /// <summary>The fruit farm's drag tool for a care action.</summary>
    public static Drag FruitTool(SpeciesAction action)
    {
        // Single throws unless exactly one active trigger has the action; Sunshine and Food tools
        // also exist in the Fishpond scene, so this relies on only the Fruiter tools being loaded.
        return UnityEngine.Object.FindObjectsOfType<SpeciesActionTrigger>().Single(t => t.action == action).GetComponent<Drag>();
    }

    /// <summary>An icon the view flies to the target; the flight reports when it lands.</summary>
    static void FlyTo(Transform target, Action done)
    {
        // The icon is made at the scene root, not under the target it flies to.
        var icon = new GameObject("FlyIcon").AddComponent<Fly>();
        icon.delayTime = 0.1f;
        icon.flyTime = 0.2f;
        icon.StartFly(target, done);
    }

    /// <summary>The hen house panel: four nest slots, the two guide hands and the egg's fly target.</summary>
    public static LayEggsViewModel BuildHenHouse()
    {
        var root = new GameObject("HenHouse");
        root.SetActive(false);
        var flyManager = Node("UIItemFlyManager", root.transform).AddComponent<UIItemFlyManager>();
        // A single LayEgg target is registered; both fly events below resolve their destination
        // from it.
        flyManager.targetConfigs.Add(new UIItemFlyManager.RewardTargetConfig
        {
            targetType = UIItemFlyManager.TargetType.LayEgg,
            targetTransform = Node("EggTarget", root.transform, typeof(RectTransform)).transform,
        });
        var model = Node("LayEggs", root.transform).AddComponent<LayEggsViewModel>();
        model.layEggsContent = Node("Content", root.transform, typeof(RectTransform)).transform;
        for (int i = 0; i < 4; i++)
        {
            var item = Node("Slot" + i, model.layEggsContent, typeof(RectTransform), typeof(DataContext)).AddComponent<HenHouseItemModel>();
            // Slots are spaced 200 apart along x: 0, 200, 400 and 600.
            item.transform.localPosition = new Vector3(i * 200, 0, 0);
            item.nestParent = Node("Nest", item.transform, typeof(RectTransform)).transform;
            item.henParent = Node("Hen", item.transform, typeof(RectTransform)).transform;
        }
        model.NestHandRecTransform = Node("NestHand", root.transform, typeof(RectTransform)).transform as RectTransform;
        model.HenHandRecTransform = Node("HenHand", root.transform, typeof(RectTransform)).transform as RectTransform;
        // 600 matches Slot3's x; Content sits at the root's origin, so the hen hand starts at the
        // last slot.
        model.HenHandRecTransform.localPosition = new Vector3(600, 0, 0);
        // The target is looked up on each flight, so it follows whatever config the manager holds
        // at that moment.
        Transform Target() => flyManager.GetTarget(UIItemFlyManager.TargetType.LayEgg).targetTransform;
        // The event's argument is ignored; each event starts one flight, and landing sets the
        // matching complete flag on the model.
        model.NestFlyEvent.AddListener(fly => FlyTo(Target(), () => model.NestFlyComplete = true));
        model.HenFlyEvent.AddListener(fly => FlyTo(Target(), () => model.HenFlyComplete = true));
        root.SetActive(true);
        return model;
    }

    /// <summary>The rest lock, with the play and rest times of its inspector.</summary>
    public static RestControl BuildRest(float gameDuration, float restDuration)
    {
        var go = new GameObject("Rest");
        // Inactive while the durations are set, so Awake reads the given play and rest times
        // rather than defaults.
        go.SetActive(false);
        var rest = go.AddComponent<RestControl>();
        rest.gameDuration = gameDuration;
        rest.restDuration = restDuration;
        go.SetActive(true);
        return rest;
    }
}
