/*
 * Animates a UI basket along three anchor points. ResetPosAndScale returns it to the start point
 * at full scale, hides the mask, effect and fruit image, and marks it ready. MoveFromInitToStayPos
 * then moves it to the stay point and shows the effect with optional audio. After a pause,
 * MoveFromStayToEndPos moves it to the end point, shrinks it away and hands control back to
 * FruiterManager. DisableInput and EnableInput only toggle the input-blocking object.
 */
using DG.Tweening;
using UnityEngine;

public class BasketMove : MonoBehaviour
{
	/// <summary>
	/// 初始坐标
	/// </summary>
	public RectTransform initTransform;
	/// <summary>
	/// 停留坐标
	/// </summary>
	public RectTransform stayTransform;
	/// <summary>
	/// 结束坐标
	/// </summary>
	public RectTransform endTransform;
	/// <summary>
	/// 特效坐标
	/// </summary>
	public Transform effTransform;
	/// <summary>
	/// 准备开始
	/// </summary>
	public bool isReady;
	private RectTransform recTransform;
	/// <summary>
	/// 蒙版
	/// </summary>
	public GameObject MaskBg;
	/// <summary>
	/// 水果目标
	/// </summary>
	public GameObject fruitTarget;
	/// <summary>
	/// 水果分类
	/// </summary>
	public GameObject fruitImg;
	/// <summary>
	/// 阻挡输入
	/// </summary>
	public GameObject rayblock;

	void Start()
	{
	}

	// 重置位置和大小
	public void ResetPosAndScale()
	{
		MaskBg.SetActive(false);
		effTransform.gameObject.SetActive(false);
		transform.localPosition = initTransform.localPosition;
		transform.localScale = new Vector3(1, 1, 1);
		isReady = true;
		fruitImg.SetActive(false);
	}

	/// <summary>
	/// 从初始位置移动到停留位置
	/// </summary>
	public void MoveFromInitToStayPos(string audioName)
	{
		MaskBg.SetActive(true);
		isReady = false;
		transform.DOLocalMove(stayTransform.localPosition, 1f).OnComplete(() =>
		{
			effTransform.gameObject.SetActive(true);
			if (audioName != null)
			{
				FruiterManager.Instance.PlayAudio(audioName);
			}
			//停留完成移动到最后节点
			FarmHelper.DelayCallBack(MoveFromStayToEndPos, 1.3f);
		});
	}

	//从停留坐标移动到最后节点
	void MoveFromStayToEndPos()
	{
		effTransform.gameObject.SetActive(false);
		transform.DOLocalMove(endTransform.localPosition, 1f).OnComplete(() =>
		{
			//恢复初始状态
			isReady = true;
			MaskBg.SetActive(false);
			FruiterManager.Instance.HideBasket();
		});//移动
		// Runs in parallel with the move, so the basket reaches scale zero as it arrives.
		// ResetPosAndScale must restore scale 1 before the basket is used again.
		transform.DOScale(Vector3.zero, 1f);
	}

	public void DisableInput()
	{
		rayblock.SetActive(true);
	}

	public void EnableInput()
	{
		rayblock.SetActive(false);
	}
}
