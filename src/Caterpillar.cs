/*
 * Drives one Spine caterpillar. Its idle, clamped and die animations are the entries 0, 1 and 2 of
 * animationName. Each time it is enabled it goes back to idle on the next frame. A clamp calls
 * DoAction and Fall once it drops the caterpillar into a bottle. ResetPositionAndData puts it back
 * under its original parent.
 */
using DG.Tweening;
using UnityEngine;
using Spine.Unity;
using Gravity.Farm;

public class Caterpillar : MonoBehaviour
{
	/// <summary>
	/// 动画名称
	/// </summary>
	[SpineAnimation]
	public string[] animationName;
	/// <summary>
	/// 原始父物体
	/// </summary>
	public Transform originParent;
	/// <summary>
	/// 物种
	/// </summary>
	public Garden species;
	/// <summary>
	/// 死亡
	/// </summary>
	public bool isDie;
	/// <summary>
	/// 生成
	/// </summary>
	public bool isBirth;
	/// <summary>
	/// 骨骼动画
	/// </summary>
	public SkeletonGraphic skeletonGraphic;
	/// <summary>
	/// 动画状态
	/// </summary>
	private Spine.AnimationState animationState;

	private void OnEnable()
	{
		// Defers the idle animation to Update, so it runs after Start has set animationState.
		isBirth = true;
	}

	void Start()
	{
		animationState = skeletonGraphic.AnimationState;
	}

	private void Update()
	{
		if (isBirth)
		{
			// Fetched again on every birth, so the state is current after the object is
			// re-enabled.
			animationState = skeletonGraphic.AnimationState;
			SetIdleAnimation();
			isBirth = false;
		}
	}

	// 虫子死亡
	public void SetDieAnimation()
	{
		animationState.SetAnimation(0, animationName[2], false);
	}

	// 虫子空闲
	public void SetIdleAnimation()
	{
		animationState.SetAnimation(0, animationName[0], true);
	}

	// 虫子被夹
	public void SetClipAnimation()
	{
		animationState.SetAnimation(0, animationName[1], true);
	}

	//执行任务
	public void DoAction()
	{
		species.DoCurrentAction();
	}

	//虫子下落
	public void Fall(Vector3 targetPos)
	{
		isDie = true;
		var fall = transform.DOMove(targetPos, 0.5f).SetEase(Ease.Linear);
		// Random.Range(0f, 0.9f) is greater than 0.4 about 5 times in 9, so the turn is
		// clockwise-positive slightly more often.
		int sign = Random.Range(0f, 0.9f) > 0.4 ? 1 : -1;
		transform.DORotate(new Vector3(0, 0, sign * 180), 1f).SetEase(Ease.Linear);
		// The fall lasts 0.5 s but the spin lasts 1 s, so the callback fires while the caterpillar
		// is still turning.
		fall.OnComplete(() =>
		{
			FruiterManager.Instance.ToBottleComplete = 1;
			species.KillInSpect();
		});
	}

	/// <summary>
	/// Clears isDie, so the clamp can pick the caterpillar up again.
	/// </summary>
	public void ResetPositionAndData()
	{
		isDie = false;
		transform.SetParent(originParent);
		transform.localPosition = Vector2.zero;
		transform.localRotation = Quaternion.Euler(Vector3.zero);
	}
}
