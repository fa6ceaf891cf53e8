/*
 * Tests small UI behaviours on objects assembled by Build, taken from MenuTests, as a scene would
 * hold them: flying rewards, emoji in text, the shop customer, dragging, fades, auto-hide, Spine
 * clicks, rotation, canvas bounds, time scale, particles, the reporter GUI, audio names and the
 * sun light. Time is checked through frame counts run by EngineHost. The Rotate and fade tests
 * imply 0.02 s a frame: 50 frames give 100° at 100° a second, and 25 frames give half of a
 * one-second fade. Point builds positioned transforms. Near compares vectors within 0.001 and is
 * also used by TutorialTests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gravity;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static MenuTests;

/// <summary>
/// Flying rewards, emoji, the shop customer and the small UI behaviours, on objects built here as a
/// scene would hold them.
/// </summary>
public class UiBehaviourTests
{
    /// <summary>
    /// The world position is set after parenting, so it does not depend on the parent's placement.
    /// </summary>
    static Transform Point(float x, float y, Transform parent = null)
    {
        var point = new GameObject("Point").transform;
        point.SetParent(parent);
        point.position = new Vector3(x, y, 0);
        return point;
    }

    internal static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);

    [Theory]
    [InlineData(false, false, 1f)]
    [InlineData(true, true, 1.7f)]
    public void AFlyItemCurvesToItsTargetCallsBackAndGoes(bool prepare, bool onlyDisable, float flight)
    {
        using var game = new GameHost();
        var item = Build<UIFlyItem>(fly =>
        {
            fly.duration = 1f;
            fly.holdTime = 0.5f;
            fly.delayTime = 0.2f;
            fly.constValue = 30f;
            fly.torqueForce = 1f;
            fly.onlyDisable = onlyDisable;
            fly.gameObject.AddComponent<Rigidbody>();
        });
        var body = item.GetComponent<Rigidbody>();
        var arrived = -1f;
        var landed = Vector3.zero;
        item.StartFlyingFromUI2UI(Vector3.zero, new Vector3(10, 20, 0), () => { arrived = Time.time; landed = item.transform.position; }, prepare);

        var highest = 0f;
        // The curve's highest y is tracked every frame for up to 200 frames, until the callback
        // records the arrival time.
        Assert.True(EngineHost.RunUntil(() => { highest = Mathf.Max(highest, item.transform.position.y); return arrived > 0; }, 200));
        // One more frame lets the item be destroyed or only disabled after arriving.
        EngineHost.RunFrame();

        Assert.Equal(flight, arrived, 1);
        Near(new Vector3(10, 20, 0), landed);
        Assert.True(highest > 21, "the handle lifts the curve above the target");
        // A destroyed Unity object converts to false, so the item survives only when onlyDisable
        // is set.
        Assert.Equal(onlyDisable, (bool)item);
        Assert.Equal(prepare, body.torque != Vector3.zero);
    }

    [Fact]
    public void EmojiTagsInATextBecomeImagesAtTheirCharacterScaledWithTheFont()
    {
        using var game = new GameHost();
        var table = ScriptableObject.CreateInstance<SpriteTable>();
        table.config = ScriptableObject.CreateInstance<SpriteTableConfig>();
        // The table holds a single entry whose sprite is found by the name "cat".
        table.config.itemList.Add(new SpriteTableConfig.Item { spritePathList = { "Assets/Resources/Emoji/cat.png" } });
        var text = Build<EmojiEffect>(effect =>
        {
            effect.spriteTable = table;
            var label = effect.GetComponent<Text>();
            label.fontSize = 20;
            // The quad tag sits inside a fully transparent colour tag, and the font size is 20.
            label.text = "ab<color=\"#00000000\"><quad name=cat size=48 offsetx=2 offsety=3 /></color>";
        }).GetComponent<Text>();
        EngineHost.RunFrames(2);

        var image = text.GetComponentInChildren<Image>();
        Assert.Same(table.GetSprite("cat"), image.sprite);
        // The tag's quad is character 21 (the '<' of "<quad"), 20 units wide.
        Assert.Equal(new Vector2(21 * 20 + 10 + 2, 10 + 3), image.rectTransform.anchoredPosition);
        // The image is 20 × 20, the font size, even though the tag gives size 48.
        Assert.Equal(new Vector2(20, 20), image.rectTransform.sizeDelta);

        text.fontSize = 40;
        EngineHost.RunFrames(2);
        Assert.Same(image, text.GetComponentInChildren<Image>());
        // At font 40 the offsets double along with the font: 21 × 40 + 20 + 4 = 864, and 20 + 6 =
        // 26. The same image object is reused.
        Assert.Equal(new Vector2(21 * 40 + 20 + 4, 20 + 6), image.rectTransform.anchoredPosition);

        text.text = "no emoji";
        EngineHost.RunFrames(2);
        // Text with no tags hides the image instead of removing it.
        Assert.False(image.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);

        // A tag whose sprite is not in the table is skipped; the tags after it are still laid out.
        text.text = "<color=\"#00000000\"><quad name=dog /></color><color=\"#00000000\"><quad name=cat /></color>";
        EngineHost.RunFrames(2);
        Assert.True(image.gameObject.activeSelf);
        // The cat quad has no offsets, so x is its index × 40 + 20 and y is 20.
        Assert.Equal(new Vector2(text.text.IndexOf("<quad name=cat") * 40 + 20, 20), image.rectTransform.anchoredPosition);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void TheShopCustomerWalksInTakesTheProductPaysGoldAndLeaves()
    {
        using var game = new GameHost();
        game.StartGame();
        var goldCounter = Point(500, 900);
        // Gold rewards fly toward a counter at (500, 900).
        Build<UIItemFlyManager>(m => m.targetConfigs.Add(new UIItemFlyManager.RewardTargetConfig { targetType = UIItemFlyManager.TargetType.Gold, targetTransform = goldCounter }));
        var template = Build<UIFlyItem>(fly => fly.duration = 0.5f);
        // The template is inactive, and copies of it are placed in flyContent.
        template.gameObject.SetActive(false);
        var shop = Build<FarmShopViewModel>(vm => { vm.goldFlyItem = template; vm.flyContent = new GameObject("FlyContent").transform; });

        // Move plays first. Hello leads to Idle, Finish leads from any state to Payment, and
        // Payment runs 0.5 s before Payment_Loop, which returns to Move after another 0.5 s.
        var animator = Build<Animator>(a => a.runtimeAnimatorController = new RuntimeAnimatorController { defaultState = "Move" }
            .On("Move", "Hello", "Idle").On("*", "Finish", "Payment").After("Payment", 0.5f, "Payment_Loop").After("Payment_Loop", 0.5f, "Move"));
        var customer = Build<CharacterControl>(c =>
        {
            c.hand = Point(0, 0, c.transform);
            c.payHand = Point(0, 1, c.transform);
            c.animators = new List<Animator> { animator };
            c.products = new List<Image> { Build<Image>(parent: c.transform), Build<Image>(parent: c.transform) };
            c.products.ForEach(p => p.gameObject.SetActive(false));
        });
        // Entering covers 4 units at speed 2, which takes 2 s. Leaving covers the 6 units from the
        // shop to the end at speed 3.
        var manager = Build<CharacterManager>(m =>
        {
            m.startPoint = Point(0, 0);
            m.shopPoint = Point(4, 0);
            m.endPoint = Point(10, 0);
            m.enterSpeed = 2f;
            m.exitSpeed = 3f;
            m.characters = new List<CharacterControl> { customer };
        });
        var product = new ShopProductItemModel { ProductIcon = Build<Image>(image => image.sprite = new Sprite()) };
        // The product's drag carries a Fly with a 0.1 s delay.
        product.Drag = Build<Drag>(drag => drag.gameObject.AddComponent<Fly>().delayTime = 0.1f);
        var order = new FarmShopItemModel();
        order.ShopProductItems.Add(product);

        bool entered = false, left = false;
        var start = Time.time;
        manager.EnterShop(() => entered = true);
        Assert.True(EngineHost.RunUntil(() => entered, 200));
        Assert.Equal(2f, Time.time - start, 1);
        EngineHost.RunFrame();
        Near(new Vector3(4, 0, 0), customer.transform.position);
        Assert.Contains("Hello", animator.triggers);

        manager.AddProduct(order, product);
        // Adding the product removes it from the order and shows its sprite in the customer's
        // first hand image. The second image stays hidden.
        Assert.True(EngineHost.RunUntil(() => order.ShopProductItems.Count == 0, 100));
        Assert.Same(product.ProductIcon.sprite, customer.products[0].sprite);
        Assert.True(customer.products[0].gameObject.activeSelf);
        Assert.False(customer.products[1].gameObject.activeSelf);

        manager.FinishShopping(() => left = true);
        // Paying makes a gold fly copy appear under flyContent, and the copy is gone by the time
        // the customer reaches the end point.
        Assert.True(EngineHost.RunUntil(() => shop.flyContent.childCount > 0, 200));
        Assert.True(EngineHost.RunUntil(() => left, 300));
        Assert.Equal(0, shop.flyContent.childCount);
        Near(new Vector3(10, 0, 0), customer.transform.position);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ADraggedElementFollowsThePointerOnTopThenGlidesBackAndLeavesItsLayer(bool ownCanvas)
    {
        using var game = new GameHost();
        var drag = Build<SetLayoutOnDrag>(layout =>
        {
            // Dragging raises the element to sorting order 50. With its own canvas, the element
            // starts at order 3.
            layout.sortingOrder = 50;
            layout.GetComponent<Drag>().resetOnEndDrag = true;
            if (ownCanvas)
            {
                layout.gameObject.AddComponent<Canvas>().sortingOrder = 3;
            }
            layout.transform.position = new Vector3(100, 100, 0);
        }).GetComponent<Drag>();
        EngineHost.RunFrame();
        var resets = 0;
        drag.OnResetFinishEvent.AddListener(_ => resets++);

        // The pointer grabs the element at an offset of (10, 20). That offset is kept, so the
        // pointer at (210, 320) puts the element at (200, 300).
        drag.OnBeginDrag(new PointerEventData { position = new Vector2(110, 120) });
        Assert.Equal(50, drag.GetComponent<Canvas>().sortingOrder);
        drag.OnDrag(new PointerEventData { position = new Vector2(210, 320) });
        Near(new Vector3(200, 300, 0), drag.transform.position);
        drag.OnEndDrag(new PointerEventData { position = new Vector2(210, 320) });
        // The glide back lasts 1 s: after 25 frames the element is halfway at (150, 200), and
        // after 55 frames it is back at (100, 100).
        EngineHost.RunFrames(25);
        Near(new Vector3(150, 200, 0), drag.transform.position);
        EngineHost.RunFrames(30);

        Near(new Vector3(100, 100, 0), drag.transform.position);
        Assert.Equal(1, resets);
        // Afterwards the element's own canvas returns to order 3, or the added canvas is removed,
        // and no GraphicRaycaster remains.
        Assert.Equal(ownCanvas ? 3 : (int?)null, drag.GetComponent<Canvas>()?.sortingOrder);
        Assert.Null(drag.GetComponent<GraphicRaycaster>());
    }

    [Fact]
    public void CanvasGroupFadeInFollowsItsCurveFromZeroAtEachEnableOrTrigger()
    {
        using var game = new GameHost();
        var fade = Build<CanvasGroupFadeIn>(f =>
        {
            f.duration = 1f;
            // With a linear curve over 1 s, alpha equals the elapsed fraction: 0.5 after 25 frames
            // and 1 after 55.
            f.curve = AnimationCurve.Linear(0, 0, 1, 1);
            f.canvasGroup = f.gameObject.AddComponent<CanvasGroup>();
        });
        Assert.Equal(0f, fade.canvasGroup.alpha);
        EngineHost.RunFrames(25);
        Assert.Equal(0.5f, fade.canvasGroup.alpha, 2);
        EngineHost.RunFrames(30);
        Assert.Equal(1f, fade.canvasGroup.alpha);

        // A trigger restarts the fade at 0, and after 10 frames, 0.2 s, alpha is 0.2. Re-enabling
        // the object resets it to 0 as well.
        fade.TriggerFadeIn();
        Assert.Equal(0f, fade.canvasGroup.alpha);
        EngineHost.RunFrames(10);
        Assert.Equal(0.2f, fade.canvasGroup.alpha, 2);
        fade.gameObject.SetActive(false);
        fade.gameObject.SetActive(true);
        Assert.Equal(0f, fade.canvasGroup.alpha);
    }

    [Fact]
    public void ComponentAutoHideHidesItsTargetsAfterTheDelayAndShowsThemWhenDisabled()
    {
        using var game = new GameHost();
        var target = Build<Text>();
        var hide = Build<ComponentAutoHide>(h => { h.delay = 1f; h.targets = new List<Behaviour> { target }; });
        // After 45 frames, 0.9 s, the targets are still shown. After 55 frames, 1.1 s, they are
        // past the 1 s delay and hidden.
        EngineHost.RunFrames(45);
        Assert.True(target.enabled);
        EngineHost.RunFrames(10);
        Assert.False(target.enabled);

        hide.gameObject.SetActive(false);
        // Disabling the hider re-enables its targets at once, and enabling it starts the delay
        // again.
        Assert.True(target.enabled);
        hide.gameObject.SetActive(true);
        EngineHost.RunFrames(55);
        Assert.False(target.enabled);
    }

    [Fact]
    public void AClickPlaysTheButtonsSpineAnimationOnceInsteadOfItsTransition()
    {
        using var game = new GameHost();
        var click = Build<ClickPlayAnimation>(c => { c.ani = "Tap"; c.gameObject.AddComponent<SkeletonGraphic>(); });
        // The plain button has no SkeletonGraphic, and clicking it must not raise an exception.
        var plain = Build<ClickPlayAnimation>(c => c.ani = "Tap");
        EngineHost.RunFrame();
        var button = click.GetComponent<Button>();
        // After one frame the button with a skeleton has its transition turned off.
        Assert.Equal(Selectable.Transition.None, button.transition);

        button.OnPointerClick(new PointerEventData());
        plain.GetComponent<Button>().OnPointerClick(new PointerEventData());
        var entry = click.GetComponent<SkeletonGraphic>().AnimationState.GetCurrent(0);
        Assert.Equal("Tap", entry.AnimationName);
        // The Tap animation plays on track 0 without looping.
        Assert.False(entry.Loop);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RotateSpinsAboutYAtAHundredDegreesASecondKeepingXAndZ()
    {
        using var game = new GameHost();
        var rotate = Build<Rotate>(r => r.transform.eulerAngles = new Vector3(10, 0, 20));
        EngineHost.RunFrames(50);
        // 50 frames of 0.02 s give 1 s, which is 100° about y, while x and z keep 10 and 20.
        Near(new Vector3(10, 100, 20), rotate.transform.eulerAngles);
    }

    [Fact]
    public void SetCanvasBoundsAnchorsItsPanelsToTheWholeScreen()
    {
        using var game = new GameHost();
        var panel = new GameObject("Panel", typeof(RectTransform)).GetComponent<RectTransform>();
        Build<SetCanvasBounds>(bounds => bounds.panels = new[] { panel });
        EngineHost.RunFrame();
        Assert.Equal(Vector2.zero, panel.anchorMin);
        Assert.Equal(Vector2.one, panel.anchorMax);
    }

    [Fact]
    public void TimeControllerMultipliesItsNamedFactorsIntoTheTimeScale()
    {
        using var game = new GameHost();
        var controller = Build<TimeController>();

        // Named factors multiply: 0.5 × 0.4 = 0.2. Setting pause to 1 leaves 0.4, and removing
        // slow leaves 1.
        controller.SetTimeScale("pause", 0.5f);
        controller.SetTimeScale("slow", 0.4f);
        Assert.Equal(0.2f, Time.timeScale, 4);
        controller.SetTimeScale("pause", 1f);
        Assert.Equal(0.4f, Time.timeScale, 4);
        controller.RemoveTimeScale("slow");
        // An unknown name changes nothing and only logs a message.
        controller.RemoveTimeScale("unknown");
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("Unknown time scale name: unknown", game.Output);
    }

    [Fact]
    public void ParticleHelperShowsAndPlaysOrHidesAndStopsAnEffect()
    {
        using var game = new GameHost();
        var fx = new GameObject("Fx").AddComponent<ParticleSystem>();
        fx.gameObject.SetActive(false);
        var plain = new GameObject("Plain");
        plain.SetActive(false);

        ParticleHelper.PlayFx(fx.gameObject);
        // An object without a particle system stays inactive, and a null particle system is passed
        // without throwing.
        ParticleHelper.PlayFx(plain);
        ParticleHelper.PlayFx((ParticleSystem)null);
        Assert.True(fx.gameObject.activeSelf && fx.isPlaying);
        Assert.False(plain.activeSelf);
        ParticleHelper.StopFx(fx);
        Assert.False(fx.gameObject.activeSelf || fx.isPlaying);
    }

    [Fact]
    public void ReporterGuiDrawsTheReporterOnlyWhileEnabled()
    {
        using var game = new GameHost();
        // The Reporter on the same object is set to show, so the GUI has something to draw.
        var gui = Build<ReporterGUI>(g => g.gameObject.AddComponent<Reporter>().show = true);
        EngineHost.RunFrame();
        Assert.Contains("Reporter", EngineHost.GuiText);
        gui.enabled = false;
        EngineHost.RunFrame();
        Assert.DoesNotContain("Reporter", EngineHost.GuiText);
    }

    [Fact]
    public void EveryAudioNameIsItsIdentifierTaggedWithItsGroup()
    {
        var fields = typeof(AudioName).GetFields();
        // Every AudioName constant's value is its own field name.
        Assert.All(fields, f => Assert.Equal(f.Name, f.GetRawConstantValue()));
        // Every field is expected to carry an AudioNameAttribute. The names in the main menu group
        // are listed here in alphabetical order.
        var menu = fields.Where(f => f.GetCustomAttribute<AudioNameAttribute>().usage == AudioUsage.MainMenuAudio).Select(f => f.Name);
        Assert.Equal(new[] { "ClickFish", "ClickTree", "EnterSplash", "MenuBGM", "SplashBGM" }, menu);
    }

    [Fact]
    public void SunLightSoundsShinesTwoSecondsThenHidesAndCompletesTheSunshineStepLater()
    {
        using var game = new GameHost();
        FarmSceneHost.Open(game, "Fruiter");
        var garden = (Garden)FruiterManager.Instance.speciesList[0];
        // Clicks the first garden and its first option, then waits until the nest's state is 1.
        garden.ClickCommand.Execute();
        garden.SelectList.First().ClickCommand.Execute();
        FarmSceneHost.Until(game, () => garden.NestState.CurrentState == 1);
        float idle = garden.NestData.idleDuration;
        // The idle duration is set to 0 so action hints appear without waiting. It is shared data,
        // so the finally block restores it.
        garden.NestData.idleDuration = 0;
        try
        {
            FarmSceneHost.Until(game, () => garden.EnableActionHint);
            garden.DoCurrentAction();
            FarmSceneHost.Until(game, () => garden.CurrentAction == Gravity.Farm.SpeciesAction.Sunshine && garden.EnableActionHint);
            // The sun light plays this step instead of the tool's animation.
            garden.CurTakeCareAni = Garden.TakeCareAni.Sun;
            garden.transform.Find("SunAni").gameObject.SetActive(false);
            // The Game screen state is pushed before the sun light is built.
            ScreenManagerEx.Instance.PushState(ScreenStates.Game);
            var sun = Build<SunLightEvent>(s => { s.garden = garden; s.curTakeCareType = Garden.TakeCareAni.Sun; });

            // Building the sun light plays the SunShine sound through the fruiter manager.
            Assert.Contains("SunShine", FruiterManager.Instance.audioNames);
            // After 99 frames, 1.98 s, the light still shows. It hides by 101 frames, just after 2
            // s.
            EngineHost.RunFrames(99);
            Assert.True(sun.gameObject.activeSelf);
            EngineHost.RunFrames(2);
            Assert.False(sun.gameObject.activeSelf);
            // After 38 more frames the step is still Sunshine. The garden then moves on to Food.
            EngineHost.RunFrames(38);
            Assert.Equal(Gravity.Farm.SpeciesAction.Sunshine, garden.CurrentAction);
            FarmSceneHost.Until(game, () => garden.CurrentAction == Gravity.Farm.SpeciesAction.Food, 10);
            Assert.Empty(EngineHost.Exceptions);
        }
        finally
        {
            garden.NestData.idleDuration = idle;
        }
    }
}
