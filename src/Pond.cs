/*
 * Runs one lobster pond with two animated lobsters. NestState.CurrentState drives the pond through
 * action phases. While no action is pending in states 1 to 4, Update waits on a timer and then
 * raises a hint for the current action. DoCurrentAction answers that hint by playing a machine or
 * food sequence. After a delay, LobsterAction completes the action and may advance the process
 * itself. Refresh reacts to state changes by growing the lobsters, offering cooking, or emptying
 * the pond at state 0.
 */
using System.Collections;
using DG.Tweening;
using Gravity.Farm;
using UnityEngine;
using UnityEngine.UI;

public class Pond : Species
{
	/// <summary>
	/// 龙虾物体1
	/// </summary>
	public Transform lobster;
	/// <summary>
	/// 动画控制
	/// </summary>
	private Animator animator;
	/// <summary>
	/// 在区域内移动
	/// </summary>
	private MoveInArea moveInArea;
	/// <summary>
	/// 龙虾2
	/// </summary>
	public Transform lobster2;
	/// <summary>
	/// 控制动画
	/// </summary>
	private Animator animator2;

	/// <summary>
	/// 移动
	/// </summary>
	private MoveInArea moveInArea2;

	/// <summary>
	/// 氧气机器
	/// </summary>
	public Transform oxygenMachine;
	/// <summary>
	/// 清洁机器
	/// </summary>
	public Transform cleanMachine;

	/// <summary>
	/// 放龙虾
	/// </summary>
	public Transform putLobster;

	/// <summary>
	/// 龙虾投食
	/// </summary>
	public Transform lobsterFood;

	/// <summary>
	/// 清洁水面具
	/// </summary>
	public Transform cleanWaterMask;

	/// <summary>
	/// 脏水
	/// </summary>
	public Transform dirtyWater;
	/// <summary>
	/// 时间
	/// </summary>
	private Timer intervalTime;

	/// <summary>
	/// 龙虾位置
	/// </summary>
	Vector3 lobsterPos;
	/// <summary>
	/// 龙虾位置2
	/// </summary>
	Vector3 lobster2Pos;
	/// <summary>
	/// 龙虾欧拉角
	/// </summary>
	Vector3 lobsterRotate;
	/// <summary>
	/// 龙虾2欧拉角
	/// </summary>
	Vector3 lobster2Rotate;
	/// <summary>
	/// 龙虾缩放大小
	/// </summary>
	Vector3 lobsterScale;

	/// <summary>
	/// 索引
	/// </summary>
	private int index;

	/// <summary>
	/// FishpondManager.Init assigns this. ShowPest uses it to find this pond's pest.
	/// </summary>
	public int Index
	{
		get { return index; }
		set { index = value; }
	}

	/// <summary>
	/// 是否可以长大
	/// </summary>
	private bool canGrow = true;

	/// <summary>
	/// 空水池
	/// </summary>
	private bool isEmpty = true;
	public bool IsEmpty
	{
		get { return isEmpty; }
		set
		{
			SetProperty(ref isEmpty, value, "IsEmpty");
		}
	}

	/// <summary>
	/// 引导烹饪
	/// </summary>
	private bool canShowCooking = false;

	public bool CanShowCooking
	{
		get
		{
			return canShowCooking;
		}
		set
		{
			SetProperty(ref canShowCooking, value, "CanShowCooking");
		}
	}

	/// <summary>
	/// Counts automatic advances in LobsterAction. At 0 and 1 it advances and increments. At 2 it
	/// resets to 0 without advancing.
	/// </summary>
	private int sliderCount;

	public void Awake()
	{
		// A Timer built with 6 paces the hints and the cooking offer in Update.
		intervalTime = new Timer(6, false);
		animator = lobster.GetComponent<Animator>();
		moveInArea = lobster.GetComponent<MoveInArea>();
		animator2 = lobster2.GetComponent<Animator>();
		moveInArea2 = lobster2.GetComponent<MoveInArea>();
		// Saved starting transforms, so ResetLobster can return both lobsters to where they began.
		lobsterPos = lobster.localPosition;
		lobster2Pos = lobster2.localPosition;
		lobsterRotate = lobster.localRotation.eulerAngles;
		lobster2Rotate = lobster2.localRotation.eulerAngles;
		lobsterScale = lobster.localScale;
	}

	public override void InitState()
	{
		// Any action past ChooseSpecies means lobsters are already in the pond.
		if (CurrentAction != SpeciesAction.ChooseSpecies)
		{
			IsEmpty = false;
		}
		switch (CurrentAction)
		{
			case SpeciesAction.Clean:
				ShowLobster();
				break;
			case SpeciesAction.Sunshine:
				ShowLobster();
				break;
			case SpeciesAction.Food:
				ShowLobster();
				break;
			case SpeciesAction.Invade:
				// Applies the state-4 and state-5 sizes at once, where Refresh tweens them, so a
				// reload shows grown lobsters immediately.
				lobster.localScale = new Vector3(70f, 70f, 70f);
				lobster2.localScale = new Vector3(70f, 70f, 70f);
				ShowLobster();
				break;
			case SpeciesAction.Claim:
				lobster.localScale = new Vector3(90f, 90f, 90f);
				lobster2.localScale = new Vector3(90f, 90f, 90f);
				ShowLobster();
				CanShowCooking = true;
				CanDoAction = true;
				break;
			case SpeciesAction.Water:
				break;
			case SpeciesAction.ChooseSpecies:
				break;
		}
		DebugInfo();
	}

	//  操作此水池
	public override void DoCurrentAction()
	{
		switch (CurrentAction)
		{
			case SpeciesAction.ChooseSpecies:
				CompleteCurrentAction();
				break;
			case SpeciesAction.Clean:
				// If the machine is missing, the case does nothing. EnableActionHint is still
				// cleared at the end.
				if (cleanMachine != null)
				{
					FishpondManager.Instance.CleanComplete++;
					cleanMachine.gameObject.SetActive(true);
					cleanMachine.GetComponent<Animator>().SetTrigger("Birth");
					// Clean timeline: the water fades from 2 s to 5 s, and the machine hides and
					// the action completes at 6.5 s.
					StartCoroutine(LobsterAction(6.5f, "Happy", cleanMachine));
					// 脏水消失
					StartCoroutine(DirtyWaterDisappar(2f));
				}
				break;
			case SpeciesAction.Sunshine:
				if (oxygenMachine != null)
				{
					FishpondManager.Instance.SunComplete++;
					oxygenMachine.gameObject.SetActive(true);
					oxygenMachine.GetComponent<Animator>().SetTrigger("Birth");
					// Sunshine timeline: bubbles run from 1.5 s to 5 s, and the action completes
					// at 6.5 s.
					StartCoroutine(LobsterAction(6.5f, "Move", oxygenMachine));
					StartCoroutine(PlayBubbleEffect(1.5f));
					StartCoroutine(StopBubbleEffect(5f));
				}
				break;
			case SpeciesAction.Food:
				if (lobsterFood != null)
				{
					FishpondManager.Instance.FoodComplete++;
					lobsterFood.gameObject.SetActive(true);
					// Food timeline: the effect starts at 0.4 s, the sound at 1 s, and completion
					// at 3.4 s.
					StartCoroutine(PlayFoodEffect(0.4f));
					StartCoroutine(PlayFoodAudio(1f));
					StartCoroutine(LobsterAction(3.4f, "Move", lobsterFood));
				}
				break;
			case SpeciesAction.Claim:
				CompleteCurrentAction();
				break;
		}
		EnableActionHint = false;
	}

	// 龙虾动作
	IEnumerator LobsterAction(float time, string aniName, Transform obj)
	{
		yield return new WaitForSeconds(time);
		PlayAnimation(aniName);
		obj.gameObject.SetActive(false);
		// The object is hidden and the action completed before any advance, so NextAction reflects
		// the finished step.
		CompleteCurrentAction();

		if (sliderCount < 2)
		{
			Process.EnterState(NextAction);
			sliderCount++;
		}
		else
		{
			sliderCount = 0;
		}
	}

	// 脏水消失
	IEnumerator DirtyWaterDisappar(float time)
	{
		yield return new WaitForSeconds(time);
		GameAudioManager.SingleAudio("CleanMachine");
		// The particle on cleanWaterMask's first child starts only once the fade has fully
		// finished.
		dirtyWater.GetComponent<Image>().DOFade(0, 3f).OnComplete(() =>
		 {
			 dirtyWater.gameObject.SetActive(false);
			 cleanWaterMask.GetChild(0).GetComponent<ParticleSystem>().Play();
		 });
	}

	// 氧气气泡
	IEnumerator PlayBubbleEffect(float time)
	{
		yield return new WaitForSeconds(time);
		oxygenMachine.GetChild(0).GetComponent<ParticleSystem>().Play();
		PlayAnimation("Happy");
		GameAudioManager.SingleAudio("OxygenMachine");
	}

	// 氧气气泡结束
	IEnumerator StopBubbleEffect(float time)
	{
		yield return new WaitForSeconds(time);
		oxygenMachine.GetChild(0).GetComponent<ParticleSystem>().Stop();
	}

	// 食物特效
	IEnumerator PlayFoodEffect(float effecTime)
	{
		yield return new WaitForSeconds(effecTime);
		lobsterFood.GetChild(0).GetComponent<ParticleSystem>().Play();
		PlayAnimation("Eat");
	}

	// 食物音效
	IEnumerator PlayFoodAudio(float audioTime)
	{
		yield return new WaitForSeconds(audioTime);
		GameAudioManager.SingleAudio("LobsterFood");
	}

	// 刷新操作
	public override void Refresh()
	{
		// Clearing CanDoAction lets the Update timer run again for the new state.
		CanDoAction = false;
		if (CanShowCooking)
		{
			CanShowCooking = false;
		}
		// The state-4 and state-5 scales match InitState. In state 5 with canGrow false, the
		// return skips the IsEmpty update below.
		if (NestState.CurrentState == 4)
		{
			lobster.DOScale(new Vector3(70f, 70f, 70f), 1f);
			lobster2.DOScale(new Vector3(70f, 70f, 70f), 1f);
		}
		else if (NestState.CurrentState == 5)
		{
			if (!canGrow)
			{
				return;
			}
			// Tools return and the trap hides when the lobsters reach full size.
			FishpondManager.Instance.MoveToolsBack();
			FishpondManager.Instance.HideTrumpet();
			lobster.DOScale(new Vector3(90f, 90f, 90f), 1f);
			lobster2.DOScale(new Vector3(90f, 90f, 90f), 1f);
			canGrow = false;
		}
		// State 0 empties the pond and re-arms growth.
		if (NestState.CurrentState == 0)
		{
			ResetLobster();
			IsEmpty = true;
			canGrow = true;
		}
		else
		{
			IsEmpty = false;
		}
	}

	//  选择物种
	public override void OnSelectSpecies(Gravity.Farm.SpeciesType speciesType)
	{
		if (putLobster != null)
		{
			putLobster.gameObject.SetActive(true);
			StartCoroutine(PutLobster(1f, 1f));
		}
	}

	/// <summary>
	/// 放龙虾
	/// </summary>
	/// <param name="audioTime"></param>
	/// <param name="objectTime"></param>
	/// <returns></returns>
	IEnumerator PutLobster(float audioTime, float objectTime)
	{
		yield return new WaitForSeconds(audioTime);
		GameAudioManager.SingleAudio("PutLobster");
		yield return new WaitForSeconds(objectTime);
		// Both lobsters stay paused while they reappear, then resume 0.5 s later through
		// ContinueMove.
		moveInArea.pause = true;
		moveInArea2.pause = true;
		ShowLobster();
		putLobster.gameObject.SetActive(false);
		StartCoroutine(ContinueMove(0.5f));
	}

	#region 龙虾显示

	// 播放动画
	public void PlayAnimation(string name)
	{
		// Both lobsters always receive the same trigger.
		animator.SetTrigger(name);
		animator2.SetTrigger(name);
	}
	/// <summary>
	/// 显示
	/// </summary>
	void ShowLobster()
	{
		lobster.gameObject.SetActive(true);
		lobster2.gameObject.SetActive(true);
		PlayAnimation("Move");
	}

	/// <summary>
	/// 动物受惊吓
	/// </summary>
	void GetFright()
	{
		PlayAnimation("Terrified");
		// Frightened lobsters move at 50. RecoverMove, called through
		// FishpondManager.RecoverLobsterMove, returns them to 30.
		moveInArea.speed = 50;
		moveInArea2.speed = 50;
	}


	public void RecoverMove()
	{
		PlayAnimation("Move");
		moveInArea.speed = 30;
		moveInArea2.speed = 30;
	}
	#endregion

	void Update()
	{
		// 状态1到4时，定时提示操作
		if (NestState.CurrentState >= 1 && NestState.CurrentState <= 4 && !CanDoAction)
		{
			// The timer advances only while no action is pending. Once HintAction sets CanDoAction
			// it stops until Refresh clears the flag.
			intervalTime.Update();
			if (intervalTime.IsEnd)
			{
				HintAction();
				intervalTime.Reset();
			}
		}
		if (NestState.CurrentState == 5 && !CanDoAction)
		{
			intervalTime.Update();
			// In state 5 the timer offers cooking once. CanShowCooking then stays true until the
			// next Refresh.
			if (intervalTime.IsEnd && !CanShowCooking)
			{
				CanDoAction = true;
				CanShowCooking = true;
				StartCoroutine(FishpondManager.Instance.PlayVoice(0, 1.8f, "VCanCookLobster", ScreenStates.Game));
				intervalTime.Reset();
			}
		}
	}

	// 引导操作
	void HintAction()
	{
		// Set first, so Update stops raising hints while this one is pending.
		CanDoAction = true;
		switch (CurrentAction)
		{
			case SpeciesAction.Clean:  // 清除
				FishpondManager.Instance.CleanTrigger++;
				dirtyWater.gameObject.SetActive(true);
				dirtyWater.GetComponent<Image>().DOFade(1, 1f);
				EnableActionHint = true;
				break;
			case SpeciesAction.Sunshine:  // 氧化
				FishpondManager.Instance.SunTrigger++;
				EnableActionHint = true;
				break;
			case SpeciesAction.Food:  // 喂食
				FishpondManager.Instance.FoodTrigger++;
				EnableActionHint = true;
				break;
			case SpeciesAction.Invade:  // 驱赶
				// Invade sets no action hint. Instead it hides the tools, sends out the pest
				// sharing this pond's Index, and frightens the lobsters.
				FishpondManager.Instance.MoveTools();
				FishpondManager.Instance.ShowPest(Index);
				GetFright();
				break;
			case SpeciesAction.Claim:
				break;
			case SpeciesAction.Detroy:
				break;
			case SpeciesAction.Rest:
				break;
		}
	}

	// 重置龙虾
	public void ResetLobster()
	{
		lobster.localPosition = lobsterPos;
		lobster.localRotation = Quaternion.Euler(lobsterRotate);
		// Reset uses a scale of 50 rather than lobsterScale, and the 70 and 90 growth sizes build
		// on it.
		lobster.localScale = new Vector3(50f, 50f, 50f);
		lobster.gameObject.SetActive(false);

		lobster2.localPosition = lobster2Pos;
		lobster2.localRotation = Quaternion.Euler(lobster2Rotate);
		lobster2.localScale = new Vector3(50f, 50f, 50f);
		lobster2.gameObject.SetActive(false);
	}

	// 时间等待恢复移动
	IEnumerator ContinueMove(float time)
	{
		yield return new WaitForSeconds(time);
		moveInArea.pause = false;
		moveInArea2.pause = false;
	}
}
