/*
 * Locks play for rest periods and at night, and offers a small puzzle that ends a rest early. Once
 * a second, UpdateState compares the clock with the player's last rest start and night window. It
 * then sets the bound flags and countdown text, and plays a sound one second after a lock begins.
 * While unlocked, gameTimer counts down gameDuration and then asks the server to enter rest. The
 * puzzle shows six random items, marks two as answers and ends the rest through the server once
 * both are clicked.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Gravity;
using Gravity.DataBinding;
using Gravity.Farm;

public class RestControl : BindableMonoBehaviour
{
    /// <summary>
    /// Seconds of unlocked play before the server is asked to start a rest.
    /// </summary>
    public float gameDuration = 3.0f;
    /// <summary>
    /// Seconds a rest lasts, counted from PlayerMsg.LastRestStartTime.
    /// </summary>
    public float restDuration = 3.0f;

    private Timer gameTimer;
    private Timer updateTimer;

    /// <summary>
    /// The items from UnlockItems that must all be clicked to end the rest; RefreshUnlockItems
    /// fills it with two.
    /// </summary>
    private List<UnlockItemModel> answerList;

    private string countdown;
    public string Countdown { get { return countdown; } set { this.SetProperty(ref countdown, value); } }

    private bool enableRest;
    public bool EnableRest { get { return enableRest; } set { this.SetProperty(ref enableRest, value); } }

    private bool enableNightRest;
    public bool EnableNightRest { get { return enableNightRest; } set { this.SetProperty(ref enableNightRest, value); } }

    private bool enableUnlockPanel;
    public bool EnableUnlockPanel { get { return enableUnlockPanel; } set { this.SetProperty(ref enableUnlockPanel, value); } }

    public ObservableList<UnlockItemModel> UnlockItems { get; private set; }

    private string unlockHint;
    public string UnlockHint { get { return unlockHint; } set { this.SetProperty(ref unlockHint, value); } }

    public ICommand UnlockCommand { get; private set; }
    public ICommand RefreshQuestionCommand { get; private set; }
    public ICommand CloseUnlockCommand { get; private set; }

    void Awake()
    {
        // Kept alive across scene loads so the lock state and its timers carry on through scene
        // changes.
        DontDestroyOnLoad(this.gameObject);
    }
    void Start()
    {
        gameTimer = new Timer(gameDuration, false);
        updateTimer = new Timer(1.0f);

        UnlockItems = new ObservableList<UnlockItemModel>();
        answerList = new List<UnlockItemModel>();

        UnlockCommand = new RelayCommand(UnlockGame);
        RefreshQuestionCommand = new RelayCommand(RefreshQuestion);
        CloseUnlockCommand = new RelayCommand(CloseUnlock);

        UpdateState();
        // Registered only after the lists and commands exist, so bound UI finds them set;
        // OnDestroy removes the registration.
        BindingManager.Instance.AddSource(this, "RestControl");
    }
    void OnDestroy()
    {
        BindingManager.Instance.RemoveSource(this);
    }
    void Update()
    {
        // update every second
        updateTimer.Update();
        if (updateTimer.IsEnd)
        {
            updateTimer.Reset();

            UpdateState();
        }

        // update game timer
        if (!enableRest)
        {
            // Play time accumulates only while no lock is shown.
            gameTimer.Update();
            if (gameTimer.IsEnd)
            {
                // gameTimer is reset on each request and when UpdateState leaves a rest, so each
                // request follows a full gameDuration of unlocked play.
                ClientService.Instance.ServerService.EnterRest();
                gameTimer.Reset();
            }
        }
    }

    #region State
    void UnlockGame()
    {
        EnableUnlockPanel = true;

        RefreshUnlockItems();
    }
    void RefreshQuestion()
    {
        RefreshUnlockItems();
    }
    void CloseUnlock()
    {
        EnableUnlockPanel = false;
    }
    void OnUnlockItemClick(UnlockItemModel item)
    {
        // Clicks on items that are not answers are ignored, so wrong picks cost nothing.
        if(!answerList.Contains(item))
        {
            return;
        }
        item.Selected = true;

        // The rest ends only when every answer is selected; with two answers, the first click
        // returns here and the second falls through.
        foreach(var i in answerList)
        {
            if(!i.Selected)
            {
                return;
            }
        }

        EnableUnlockPanel = false;
        ClientService.Instance.ServerService.EndRest();
    }
    void RefreshUnlockItems()
    {
        // Both lists are cleared so a refresh starts a new question; the old models are dropped
        // together with their click commands.
        UnlockItems.Clear();
        answerList.Clear();

        var items = GameDataSet.Instance.GetRandomUnlockItems(6);
        foreach (var i in items)
        {
            var itemModel = new UnlockItemModel(i);
            // Each command captures the itemModel declared inside the loop, so a click reports the
            // item that was clicked.
            itemModel.ClickCommand = new RelayCommand(() => { OnUnlockItemClick(itemModel); });
            UnlockItems.Add(itemModel);
        }

        // Picks two item indices as answers. The hint below reads answerList[0] and answerList[1],
        // so at least two items must come back.
        var list = RandomUtility.RandomList(0, UnlockItems.Count - 1, 2);
        foreach(var i in list)
        {
            answerList.Add(UnlockItems[i]);
        }
        UnlockHint = string.Format(Localization.Instance.Get(11), answerList[0].Name, answerList[1].Name);
    }
    #endregion

    #region 
    void UpdateState()
    {
        if(PlayerCharacter.Instance == null || PlayerCharacter.Instance.PlayerMsg == null)
        {
            // Without player data there is nothing to compare against, so the flags keep their
            // values until a later tick.
            return;
        }

        var now = DateTime.Now;
        var elapsedTime = now - PlayerCharacter.Instance.PlayerMsg.LastRestStartTime;
        // Example: with restDuration 3 and 1.2 s elapsed, 1.8 s remain and the countdown shows
        // 00:00:01; TimeSpan.Hours leaves out whole days.
        var countTime = TimeSpan.FromSeconds(restDuration) - elapsedTime;
        if (countTime.TotalSeconds > 0)
        {
            // Flags and audio change only when a lock begins, while the countdown text is
            // refreshed on every tick.
            if (!enableRest)
            {
                EnableRest = true;
                EnableNightRest = false;

                StartCoroutine(DelayPlayAudio("Rest"));
            }

            Countdown = string.Format("{0:D2}:{1:D2}:{2:D2}", countTime.Hours, countTime.Minutes, countTime.Seconds);
            return;
        }

        var currentTime = DateTime.Now.TimeOfDay;
        var playerMsg = PlayerCharacter.Instance.PlayerMsg;
        var startTime = playerMsg.NightStartTime;
        var endTime = playerMsg.NightEndTime;
        if (TimeUtility.IsInTimeSpan(currentTime, startTime, endTime))
        {
            if (!enableRest)
            {
                EnableRest = true;
                EnableNightRest = true;

                StartCoroutine(DelayPlayAudio("Night"));
            }

            if(endTime < startTime)
            {
                // A window that crosses midnight, such as 22:00 to 06:00, gets its end moved to
                // 30:00. At 23:30 the countdown is 6.5 hours. At 01:00 it is 29 hours, which shows
                // as 05:00:00 because Hours leaves out the day.
                endTime += TimeSpan.FromDays(1);
            }
            countTime = endTime - currentTime;
            Countdown = string.Format("{0:D2}:{1:D2}:{2:D2}", countTime.Hours, countTime.Minutes, countTime.Seconds);
            return;
        }

        if (enableRest)
        {
            gameTimer.Reset();

            EnableRest = false;
        }
    }
    #endregion

    #region Helpers
    IEnumerator DelayPlayAudio(string audio)
    {
        yield return new WaitForSeconds(1);
        GameAudioManager.SingleAudio(audio);
    }
    #endregion
}
