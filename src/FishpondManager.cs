/*
 * Coordinates the fishpond scene as a lazily located singleton. It keeps per-action trigger and
 * completion counters, each written through SetProperty with its own name. Init pairs each pond
 * with the pest at the same list position and records the tool slots' starting positions. Ponds
 * call back to show pests, slide the tool tray out and back, complete actions and start cooking.
 * Voice lines go through PlayVoice, which uses voiceDic so a clip does not overlap itself.
 * StopAllVoice clears that state.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Gravity.Farm;
using DG;
using DG.Tweening;
using UnityEngine;

public class FishpondManager : FarmManager
{
	/// <summary>
	/// Both are assigned in Init. ShowPest uses mewPos1 as the pest's move target.
	/// </summary>
	[HideInInspector]
	public Vector3 mewPos1;
	[HideInInspector]
	public Vector3 mewPos2;

	/// <summary>
	/// Backing fields for the counters below. Ponds increment the trigger counts when a hint
	/// appears and the complete counts when the action is done.
	/// </summary>
	private int unlockButton;               // 解锁商店按钮
	private int cleanTrigger;               // 清洁水域按钮触发次数
	private int cleanComplete;              // 清洁水域按钮完成次数
	private int sunTrigger;                 // 氧化按钮触发次数
	private int sunComplete;                // 氧化按钮完成次数
	private int foodTrigger;                // 投食按钮触发次数
	private int foodComplete;               // 投食按钮完成次数
	private int invadeTrigger;              // 驱赶按钮触发次数
	private int invadeComplete;             // 驱赶按钮完成次数
	private int claimTrigger;				// 捕捞按钮触发次数
	private int claimComplete;				// 捕捞按钮完成次数

	// 解锁
	public int UnlockButton
	{
		get { return unlockButton; }
		set
		{
			SetProperty(ref unlockButton, value, "UnlockButton");
		}
	}

	// 清洁触发数
	public int CleanTrigger
	{
		get { return cleanTrigger; }
		set
		{
			SetProperty(ref cleanTrigger, value, "CleanTrigger");
		}
	}

	// 清洁完成数
	public int CleanComplete
	{
		get { return cleanComplete; }
		set
		{
			SetProperty(ref cleanComplete, value, "CleanComplete");
		}
	}

	// 氧化触发次数
	public int SunTrigger
	{
		get { return sunTrigger; }
		set
		{
			SetProperty(ref sunTrigger, value, "SunTrigger");
		}
	}

	// 氧化完成次数
	public int SunComplete
	{
		get { return sunComplete; }
		set
		{
			SetProperty(ref sunComplete, value, "SunComplete");
		}
	}

	// 喂食触发次数
	public int FoodTrigger
	{
		get { return foodTrigger; }
		set
		{
			SetProperty(ref foodTrigger, value, "FoodTrigger");
		}
	}

	// 喂食完成次数
	public int FoodComplete
	{
		get { return foodComplete; }
		set
		{
			SetProperty(ref foodComplete, value, "FoodComplete");
		}
	}

	// 驱赶触发次数
	public int InvadeTrigger
	{
		get { return invadeTrigger; }
		set
		{
			SetProperty(ref invadeTrigger, value, "InvadeTrigger");
		}
	}

	// 驱赶完成次数
	public int InvadeComplete
	{
		get { return invadeComplete; }
		set
		{
			SetProperty(ref invadeComplete, value, "InvadeComplete");
		}
	}

	// 捕捞触发次数
	public int ClaimTrigger
	{
		get { return claimTrigger; }
		set
		{
			SetProperty(ref claimTrigger, value, "ClaimTrigger");
		}
	}

	// 捕捞完成次数
	public int ClaimComplete
	{
		get { return claimComplete; }
		set
		{
			SetProperty(ref claimComplete, value, "ClaimComplete");
		}
	}

	// 打开商店
	public bool EnableShop
	{
		// Derived on every read from the tutorial's PondClaim stage, with no stored state.
		get { return TutorialGuideManager.Instance.CheckStageComplete(GuideStageType.PondClaim); }
	}

	private static FishpondManager instance;

	public static FishpondManager Instance
	{
		get
		{
			// Searches the scene only while no instance is cached, and returns null if none
			// exists.
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(FishpondManager)) as FishpondManager;
			}
			return instance;
		}
	}

	/// <summary>
	/// Init indexes this by speciesList.Count, so it needs at least that many pests. ShowPest looks
	/// only at the first four.
	/// </summary>
	public List<Pest> pestList;
	public List<Drag> toolsDrag;
	private List<Vector3> toolsPos;
	public PesticideProp trumpet;
	public Transform pestParent;
	public RectTransform tools;
	public RectTransform buyButton;
	/// <summary>
	/// A true value means the clip may play. PlayVoice sets it false while the clip is playing.
	/// </summary>
	public Dictionary<string, bool> voiceDic;

	#region override

	// 初始化
	public override void Init()
	{
		mewPos1 = new Vector3(-100f, 200f, 0);
		mewPos2 = new Vector3(100f, 200f, 0);
		// Gives pond i and pest i the same Index, which is how ShowPest finds a pond's pest.
		for (int i = 0; i < speciesList.Count; i++)
		{
			speciesList[i].GetComponent<Pond>().Index = i;
			pestList[i].Index = i;
		}

		// MoveTools uses these saved positions to snap each tool slot back before sliding it.
		toolsPos = new List<Vector3>();
		for (int i = 0; i < toolsDrag.Count; i++)
		{
			Vector3 pos = toolsDrag[i].transform.localPosition;
			toolsPos.Add(pos);
		}

		voiceDic = new Dictionary<string, bool>();
	}

	void OnEnable()
	{
	}

	//  注册
	public override void Regist()
	{
		// 解锁水族馆订单
		UnlockButton++;

		// 注册商店状态
		ScreenStates.RegisterStateEvent(ScreenStates.FarmShop, OnEnterShop, null);
	}

	// 反注册
	public override void UnRegist()
	{
		// 反注册商店状态
		ScreenStates.UnregisterStateEvent(ScreenStates.FarmShop, OnEnterShop, null);
	}
	#endregion

	//  展示虫子们
	public void ShowPest(int index)
	{
		// For example, ShowPest(2) matches pestList[2]. The pest is reparented under
		// speciesList[2] and moved to mewPos1, and "VMew" is queued after 0.5 s.
		for (int i = 0; i < 4; i++)
		{
			if (index == pestList[i].Index)
			{
				pestList[i].transform.SetParent(speciesList[index].transform);
				pestList[i].StartMove(mewPos1);
				StartCoroutine(PlayVoice(0.5f, 3f, "VMew", ScreenStates.Game));
				break;
			}
		}
	}

	// 展示捕虾器
	public void ShowTrumpet()
	{
		// Init is called only when CanMove allows it, so repeated calls do not restart the trap.
		if (trumpet.CanMove())
		{
			trumpet.Init();
		}
	}

	// 隐藏捕虾器
	public void HideTrumpet()
	{
		if (trumpet.CanHide())
		{
			trumpet.OnComplete();
		}
	}

	//  喷药装置动画结束后
	public void FinishPondAction(int index)
	{
		speciesList[index].CompleteCurrentAction();
	}

	//  完成捕捞动作
	public void CompeleteClaim()
	{
		// Completes every pond in the Claim action, not just one.
		for (int i = 0; i < speciesList.Count; i++)
		{
			if (speciesList[i].CurrentAction == SpeciesAction.Claim)
			{
				speciesList[i].CompleteCurrentAction();
			}
		}
	}

	// 龙虾恢复游动
	public void RecoverLobsterMove(int index)
	{
		speciesList[index].GetComponent<Pond>().RecoverMove();
	}

	// 开始烹饪
	public void StartCooking()
	{
		// Voices stop before the cooking state is pushed. The count is then the number of ponds in
		// Claim. For example, 4 ponds with 2 in Claim gives StartCook(2).
		StopAllVoice();
		ScreenManagerEx.Instance.PushState("FishCooking");
		int count = 0;
		for (int i = 0; i < speciesList.Count; i++)
		{
			if (speciesList[i].CurrentAction == SpeciesAction.Claim)
			{
				count++;
			}
		}
		CookingViewModel.Instance.StartCook(count);
	}

	// 工具移动
	public void MoveTools()
	{
		for (int i = 0; i < toolsDrag.Count; i++)
		{
			// Dragging and snap-back are switched off for the whole time the tray is hidden.
			// MoveToolsBack switches them on again.
			toolsDrag[i].resetOnEndDrag = false;
			toolsDrag[i].DragMove = false;
			RectTransform rect = toolsDrag[i].transform as RectTransform;
			rect.localPosition = toolsPos[i];
			rect.DOLocalMoveY(-12, 1f);
		}
		// The tray and buy button slide down over the same second as the slots.
		tools.DOLocalMoveY(-700, 1f);
		buyButton.DOLocalMoveY(-700, 1f);
	}

	// 工具还原
	public void MoveToolsBack()
	{
		// Drag is re-enabled only after the tray reaches -420, so tools cannot be dragged
		// mid-slide. The buy button moves at the same time, not after.
		tools.DOLocalMoveY(-420, 1f).OnComplete(() =>
		 {
			 for (int i = 0; i < toolsDrag.Count; i++)
			 {
				 toolsDrag[i].resetOnEndDrag = true;
				 toolsDrag[i].DragMove = true;
				 (toolsDrag[i].transform as RectTransform).DOLocalMoveY(-12f, 1f);
			 }
		 });
		buyButton.DOLocalMoveY(-407, 1f);
	}

	// 播放语音，播放期间不重复播放
	public IEnumerator PlayVoice(float delayTime, float audioTime, string audioName, string stateName)
	{
		// A new name starts out free to play. Two calls for the same name 0.1 s apart: the first
		// sets false and plays, the second sees false and is skipped.
		if (!voiceDic.ContainsKey(audioName))
		{
			voiceDic.Add(audioName, true);
		}
		yield return new WaitForSeconds(delayTime);
		// After the delay, the clip is dropped if a different screen state is now on top.
		if (ScreenManagerEx.Instance.GetPeekStateName() == stateName && voiceDic[audioName])
		{
			voiceDic[audioName] = false;
			GameAudioManager.SingleAudio(audioName);
			yield return new WaitForSeconds(audioTime);
			voiceDic[audioName] = true;
		}
	}

	//  停止所有语音
	public void StopAllVoice()
	{
		GameAudioManager.Instance.StopSingleAudio("BoilingWater"); // 时间太长，另行处理
		// The loop stops only registered names, which is why BoilingWater is stopped separately.
		foreach (string key in voiceDic.Keys)
		{
			GameAudioManager.Instance.StopSingleAudio(key);
		}
		// Keys are copied first, because changing values while enumerating Keys can throw.
		// Resetting to true lets a stopped clip play again at once.
		string[] keys = new string[voiceDic.Keys.Count];
		voiceDic.Keys.CopyTo(keys, 0);
		for (int i = 0; i < keys.Length; i++)
		{
			if (voiceDic.ContainsKey(keys[i]))
				voiceDic[keys[i]] = true;
		}
	}

	public void OnEnterShop()
	{
		StopAllVoice();
	}
}
