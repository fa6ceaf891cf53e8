/*
 * Handles a Spine clamp that grabs one caterpillar on trigger contact, carries it as a child of
 * targetObjP, and releases it on touching a collider tagged "Bottle". On release it plays the open
 * animation, reparents the caterpillar to the bottle, runs the species action and starts its fall.
 * IsEmpty limits the clamp to one caterpillar at a time. Every caterpillar grabbed since the last
 * enable is recorded, so disabling the clamp puts them all back in place.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class ClampControl : MonoBehaviour
{
	// 动画参数
	public const string AnimatorParameter = "ClipState";

	// 动画状态
	public enum ClampAniState
	{
		Clamp,
		Open,
	}
	/// <summary>
	/// 夹子动画器
	/// </summary>
	public Animator[] ClampAnimators;
	/// <summary>
	/// 夹子动画
	/// </summary>
	public SkeletonGraphic[] skeletonGraphics;
	/// <summary>
	/// 目标物体
	/// </summary>
	public RectTransform targetObjP;
	/// <summary>
	/// 瓶子
	/// </summary>
	public Transform bottleTransform;
	/// <summary>
	/// 目标物体
	/// </summary>
	private Transform targetObj;
	/// <summary>
	/// 毛毛虫
	/// </summary>
	private Caterpillar caterpillar;
	/// <summary>
	/// 是否为空
	/// </summary>
	bool IsEmpty = true;
	/// <summary>
	/// 播放动画
	/// </summary>
	private bool playAni;
	// 动画名称
	[SpineAnimation]
	public string[] animationName;

	/// <summary>
	/// Recreated on each enable and set to null on disable. A caterpillar grabbed more than once is
	/// added more than once.
	/// </summary>
	private List<Caterpillar> caterpillars;

	private void OnEnable()
	{
		IsEmpty = true;
		caterpillars = new List<Caterpillar>();
		playAni = true;
	}

	private void Update()
	{
		if (playAni)
		{
			PlayStopAni();
			playAni = false;
		}
	}

	private void OnDisable()
	{
		foreach (var item in caterpillars)
		{
			item.ResetPositionAndData();
		}
		caterpillars = null;
	}

	//触发
	private void OnTriggerEnter2D(Collider2D collision)
	{
		var newobj = collision.transform.GetComponent<Caterpillar>();
		// Dead caterpillars and contacts made while already holding one are ignored.
		if (newobj != null && IsEmpty && !newobj.isDie)
		{
			FruiterManager.Instance.ToCaterpillarComplete = 1;
			FruiterManager.Instance.ToBottleTrigger = 1;
			caterpillars.Add(newobj);
			caterpillar = newobj;
			IsEmpty = false;
			ClipObject();
			collision.transform.SetParent(targetObjP);
			targetObj = collision.transform;
			collision.transform.localPosition = Vector2.zero;
			caterpillar.SetClipAnimation();
		}
		// Checked independently of the grab above. Touching a bottle while holding releases the
		// caterpillar. Touching one while empty does nothing.
		if (collision.transform.CompareTag("Bottle"))
		{
			if (!IsEmpty)
			{
				OpenAni();
				IsEmpty = true;
				caterpillar.SetIdleAnimation();
				// The caterpillar is reparented before DoAction and Fall. targetObj and
				// caterpillar are cleared only afterwards, so the next grab starts clean.
				targetObj.SetParent(collision.transform);
				caterpillar.DoAction();
				caterpillar.Fall(bottleTransform.position);
				targetObj = null;
				caterpillar = null;
			}
		}
	}

	/// <summary>
	/// 夹动画
	/// </summary>
	void ClipObject()
	{
		// Plays animationName[1] once and then loops animationName[2] on track 0.
		foreach (var item in skeletonGraphics)
		{
			item.AnimationState.SetAnimation(0, animationName[1], false);
			item.AnimationState.AddAnimation(0, animationName[2], true, 0);
		}
	}

	// 张开动画
	void OpenAni()
	{
		// Plays animationName[3] once and then loops animationName[0], so after opening the clamp
		// rests in the same animation PlayStopAni uses.
		foreach (var item in skeletonGraphics)
		{
			item.AnimationState.SetAnimation(0, animationName[3], false);
			item.AnimationState.AddAnimation(0, animationName[0], true, 0);
		}
	}

	// 播放暂停动画
	void PlayStopAni()
	{
		foreach (var item in skeletonGraphics)
		{
			item.AnimationState.SetAnimation(0, animationName[0], false);
		}
	}
}
