/*
 * Runs the steaming mini-game as a state machine polled in Update once StartCook sets isStart. In
 * BeforeCook it brings in one Aquatic at a time, gated by canMove (set back by each Aquatic when
 * it lands), stacks a steamer grid per item and then drops the lid. OpenFire switches to Cooking,
 * where a timer drives smoke and sound. Cooked lifts the lid and enables CollectFood, which spawns
 * the cooked lobsters and sets Finished. Finished starts the fly-out and reward-dialog coroutines.
 * FireSwich, CookTrigger and CookComplete are bound properties that the view watches as progress
 * signals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Gravity.DataBinding;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class CookingViewModel : BindableMonoBehaviour
{
    //数据绑定源名称
    const string sourceName = "CookingViewModel";

    static CookingViewModel instance;
    public static CookingViewModel Instance
    {
        get
        {
            // Falls back to a scene search when the field is unset, e.g. when read before Awake
            // runs; OnDestroy clears it again.
            if (!instance) instance = FindObjectOfType<CookingViewModel>();
            return instance;
        }
    }

    private bool isStart;
    [HideInInspector]
    public bool canMove;
    private bool canFire;
    private bool canCollect;
    private bool canSmoke;
    //蒸的龙虾数量
    private int cookNum;
    private int index;
    public List<Transform> steamerGrids;
    public List<Aquatic> aquatics;
    private List<GameObject> cookedLobsters;
    private Timer cookTimer;
    public Transform steamerTop;
    public Transform content;
    public Transform globalContent;
    public GameObject gainPartical;
    public Transform flyPos;
    private CookState cookState;
    /// <summary>
    /// Prefab loaded in Awake from Resources; CollectFood instantiates it once per cooked item.
    /// </summary>
    private Object cookedLobster;
    private bool fireSwich;
    private int cookTrigger;
    private int cookComplete;
    /// <summary>
    /// The setters go through SetProperty so bound views see each change; the two counters are
    /// stepped here and by Aquatic.
    /// </summary>
    public bool FireSwich { get { return fireSwich; } set { SetProperty(ref fireSwich, value); } }
    public int CookTrigger { get { return cookTrigger; } set { SetProperty(ref cookTrigger, value); } }
    public int CookComplete { get { return cookComplete; } set { SetProperty(ref cookComplete, value); } }

    public ICommand OpenFireCommand { get; private set; }
    public ICommand CollectFoodCommand { get; private set; }

    void Awake()
    {
        instance = this;
        // aquatics must have at least as many entries as steamerGrids, since each grid index is
        // handed to the matching aquatic.
        for(int i =0; i<steamerGrids.Count; i++)
        {
            aquatics[i].Index = i;
        }
        // Cooking ends when this timer, built with 6 and stepped each frame in the Cooking state,
        // reports IsEnd.
        cookTimer = new Timer(6, false);
        cookState = CookState.BeforeCook;
        cookedLobster = Resources.Load<GameObject>("CookedLobster");
        cookedLobsters = new List<GameObject>();
    }

    void Start()
    {
        OpenFireCommand = new RelayCommand(OpenFire);
        CollectFoodCommand = new RelayCommand(CollectFood);
        BindingManager.Instance.AddSource(this, sourceName);
    }

    void Update()
    {
        // Nothing runs until StartCook sets isStart; Finished clears it so that its coroutines
        // start only once.
        if (!isStart) return;
        switch (cookState)
        {
            case CookState.BeforeCook:
                // One item per landing: canMove is cleared here and set again by Aquatic, so with
                // cookNum 3 items 0, 1 and 2 enter in turn, and then the lid branch runs.
                if (canMove && index < cookNum)
                {
                    aquatics[index].Init();
	                if(index == 0){
		                StartCoroutine(FishpondManager.Instance.PlayVoice(1.2f,2f,"VPutIntoSteamer",ScreenStates.FishCooking));	
	                } else if(index > 0){
                        // A new grid starts 220 above the previous one, fades in and settles 120
                        // above it, e.g. previous y 0 gives start 220 and end 120, so the grids
                        // stack 120 apart.
                        steamerGrids[index].localPosition = steamerGrids[index - 1].localPosition + new Vector3(0, 220, 0);
                        steamerGrids[index].gameObject.SetActive(true);
                        steamerGrids[index].GetComponent<Image>().DOFade(1, 0.5f);
                        steamerGrids[index].DOLocalMoveY(steamerGrids[index - 1].localPosition.y + 120, 1f);
                    }
                    index++;
                    canMove = false;
                }
                else if(canMove && index == cookNum && !canFire)
                {
                    // The lid starts 188 above the top grid and slides down to 88 above it;
                    // canFire stops this branch from repeating and unlocks OpenFire.
                    steamerTop.localPosition = steamerGrids[index - 1].localPosition + new Vector3(0, 188, 0);
                    steamerTop.gameObject.SetActive(true);
                    steamerTop.GetComponent<Image>().DOFade(1, 0.5f);
                    steamerTop.DOLocalMoveY(steamerGrids[index - 1].localPosition.y + 88, 1f).OnComplete(()=> {
                        // This CookTrigger step fires only when the lid has landed.
                        CookTrigger ++;
                    });
	                StartCoroutine(FishpondManager.Instance.PlayVoice(1.2f,1.3f,"VClickSwitch",ScreenStates.FishCooking));	
                    canFire = true;
                }
                break;
            case CookState.Cooking:
                // canSmoke is set by OpenFire and cleared here, so the boiling sound and particles
                // start once per cook.
                if (canSmoke)
                {
                    GameAudioManager.SingleAudio("BoilingWater");
                    for (int i = 0; i < cookNum; i++)
                    {
                        // Grids without a child named "Chufang_smoke" are skipped.
                        Transform smoke = steamerGrids[i].Find("Chufang_smoke");
                        if (smoke != null)
                        {
                            smoke.gameObject.SetActive(true);
                            smoke.GetComponent<ParticleSystem>().Play();
                        }
                    }
                    canSmoke = false;
                }
                cookTimer.Update();
                if (cookTimer.IsEnd)
                {
                    // On timeout the sound stops, the fire switch turns off, the smoke hides and
                    // the state moves to Cooked in the same frame.
                    CookTrigger ++;
                    GameAudioManager.Instance.StopSingleAudio("BoilingWater");
                    CloseFire();
                    for (int i = 0; i < cookNum; i++)
                    {
                        Transform smoke = steamerGrids[i].Find("Chufang_smoke");
                        if (smoke != null)
                            smoke.gameObject.SetActive(false);
                    }
                    cookState = CookState.Cooked;
                }
                break;
            case CookState.Cooked:
                // canCollect guards this one-off lid removal and is also the gate CollectFood
                // checks.
                if (!canCollect)
                {
                    canCollect = true;
                    // Only the top grid, at cookNum - 1, shows the cooked lobster.
                    steamerGrids[cookNum - 1].Find("CookedLobster").gameObject.SetActive(true);
                    Sequence seq = DOTween.Sequence();
                    // The lid rises 100 over 1 s and then slides 580 right; the fade inserted at
                    // time 1 runs alongside the slide.
                    seq.Append(steamerTop.DOLocalMoveY(steamerTop.localPosition.y + 100, 1f).SetEase(Ease.OutQuart));
                    seq.Append(steamerTop.DOLocalMoveX(steamerTop.localPosition.x + 580, 1f).SetEase(Ease.OutQuart));
                    seq.Insert(1, steamerTop.GetComponent<Image>().DOFade(0, 1f));
                    seq.OnComplete(()=>{
                        steamerTop.gameObject.SetActive(false);
                    });
                }
                break;
            case CookState.Finished:
                // Both coroutines run at once: the fly-out waits 2 s and animates for 2 s, while
                // the reward check holds a mask for 4 s.
                StartCoroutine(FlyToStore(2, 2));
                StartCoroutine(PopDoubleMsg(4));
                isStart = false;
                break;
        }
    }

    void OnDestroy()
    {
        instance = null;
        BindingManager.Instance.RemoveSource(this);
    }

    void OpenFire()
    {
        // Ignored until the lid has been placed in BeforeCook.
        if (canFire)
        {
            CookComplete ++;
            canSmoke = true;
            FireSwich = true;
            cookState = CookState.Cooking;
            GameAudioManager.SingleAudio("Switch");
        }
    }

    void CloseFire()
    {
        FireSwich = false;
    }

    void CollectFood()
    {
        // canFire and canCollect are never both true, so the bound commands only act in their own
        // phase.
        if (canCollect)
        {
            CookComplete ++;
            steamerGrids[cookNum - 1].Find("CookedLobster").gameObject.SetActive(false);
            // Grids from 1 upward are hidden and set back to alpha 0, so their next DOFade in
            // BeforeCook starts from transparent; grid 0 stays visible.
            for (int i = 1; i < cookNum; i++)
            {
                steamerGrids[i].gameObject.SetActive(false);
                steamerGrids[i].GetComponent<Image>().color = new Color(1, 1, 1, 0);
            }
            for (int i = 0; i < cookNum; i++)
            {
                // One lobster per cooked item, each bouncing in scale from 0.2 to 1.1, 0.95 and
                // then 1 over about 0.93 s.
                GameObject cLobster = Instantiate(cookedLobster, content) as GameObject;
                cookedLobsters.Add(cLobster);
                cLobster.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                Sequence seq = DG.Tweening.DOTween.Sequence();
                seq.Append(cLobster.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.33f));
                seq.Append(cLobster.transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f));
                seq.Append(cLobster.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f));
            }
            if(gainPartical != null)
            {
                gainPartical.SetActive(true);
            }
	        StartCoroutine(FishpondManager.Instance.PlayVoice(1f,1.5f,"VGetLobster",ScreenStates.FishCooking));
            FishpondManager.Instance.CompeleteClaim();
            cookState = CookState.Finished;
            // Clearing canCollect makes repeated collect clicks do nothing.
            canCollect = false;
        }
    }

    public void StartCook(int num)
    {
        // num bounds indexing into both aquatics and steamerGrids, so it must be at least 1 and no
        // more than their counts.
        index = 0;
        cookNum = num;
        isStart = true;
        canMove = true;
        canFire = false;
        canCollect = false;
        cookState = CookState.BeforeCook;
	    cookTimer.Reset();
    }

    void ResetPos()
    {
        // Only the first cookNum aquatics were used, so only those are restored and shown again.
        for (int i = 0; i < cookNum; i++)
        {
            aquatics[i].OnComplete();
        }
        //销毁所有做好的龙虾
        for (int i = 0; i < cookedLobsters.Count; i++)
        {
            Destroy(cookedLobsters[i]);
        }
        cookedLobsters.Clear();
    }

    private IEnumerator FlyToStore(float waitTime, float duringTime)
    {
        yield return new WaitForSeconds(waitTime);
        for (int i = 0; i < cookedLobsters.Count; i++)
        {
            GameObject lobster = cookedLobsters[i];
            // Reparenting keeps the lobsters visible outside content while they shrink to 0.2 and
            // move to flyPos.
            lobster.transform.SetParent(globalContent);
            lobster.transform.DOScale(0.2f, duringTime);
            // lobster is a per-iteration local, so each completion callback hides its own object.
            lobster.transform.DOLocalMove(flyPos.localPosition, duringTime).OnComplete(()=>{
                lobster.SetActive(false);
            });
        }
        if (gainPartical != null)
        {
            gainPartical.SetActive(false);
        }
    }

    public IEnumerator CloseCookingPanel(float time)
    {
        // The scene reload happens after ResetPos, which has already destroyed the spawned
        // lobsters.
        yield return new WaitForSeconds(time);
        ResetPos();
        SceneManager.LoadScene("Fishpond");
    }

    /// <summary>
    /// 判断广告是否可见，弹出双倍对话框
    /// </summary>
    /// <returns></returns>
    public IEnumerator PopDoubleMsg(float time)
    {
        MessageBoxManager.Instance.Open("MaskMessagebox", new MessageBoxManager.MessageBoxArgs());
        yield return new WaitForSeconds(time);
        MessageBoxManager.Instance.Close("MaskMessagebox", true);
        // With no rewarded video for "double_mfzs" or no network, or on the first finish
        // (FinishTimes 0), the panel closes and the Fishpond scene loads; otherwise the
        // double-reward dialog opens.
        if ((AdvertisementManager.Instance.IsRewardVideoAvailable("double_mfzs") == false) || Application.internetReachability == NetworkReachability.NotReachable)
        {
            StartCoroutine(CloseCookingPanel(0));
            if(PlayerPrefs.GetInt("FinishTimes") == 0)
            {
                // FinishTimes becomes 1 after the first finish in either branch, so the double
                // offer can appear from the second finish onward.
                PlayerPrefs.SetInt("FinishTimes", 1);
            }
        }
        else
        {
            if(PlayerPrefs.GetInt("FinishTimes") == 0)
            {
                StartCoroutine(CloseCookingPanel(0));
                PlayerPrefs.SetInt("FinishTimes", 1);
            }
            else
            {
                DoubleMessageViewModel.Instance.SelectGainType(GainTypeEnum.Lubster);
                MessageBoxManager.Instance.Open("DoubleMessagebox", new MessageBoxManager.MessageBoxArgs());
            }            
        }
    }

    void ShowViewAdResultTip(string str)
    {
        // Does nothing when there is no ToastController instance.
        if (ToastController.Instance != null)
        {
            ToastController.Instance.Show(str);
        }
    }
}
