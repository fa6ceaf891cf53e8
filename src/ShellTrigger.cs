/*
 * Moves the ShellItemModel on the parent from Occupy to Happy when a 2D collider enters. On exit
 * it asks ShellViewModel to make a pearl if the contact lasted at least durTime seconds; otherwise
 * it sets the state back to Occupy.
 */
using UnityEngine;

//处理海蛎子的产生
public class ShellTrigger : MonoBehaviour {
    
    public float durTime=2f;//持续生产的时间
    private System.DateTime startTime;//持续生产的开始时刻
    private ShellItemModel shellItemModel;

	// Use this for initialization
	void Awake () {
        shellItemModel =transform.parent.GetComponent<ShellItemModel>();
        if (shellItemModel==null) {
            Debug.LogError("shellItemModel is:" + shellItemModel);
        }
    }
	
	void OnTriggerEnter2D(Collider2D col) {
        if (shellItemModel.CurShellItemState == ShellItemState.Occupy) {
            startTime = System.DateTime.Now;
            shellItemModel.CurShellItemState = ShellItemState.Happy;
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (shellItemModel.CurShellItemState == ShellItemState.Happy)
        {
            
            // Uses wall-clock time, so Time.timeScale has no effect; entering at 0 s and leaving
            // at 2.5 s with durTime 2 makes a pearl.
            if ((float)(System.DateTime.Now- startTime).TotalSeconds >= durTime)
            {
                ShellViewModel.Instance.GeneratePearl(shellItemModel);
            }
            else//持续时间不够
            {
                shellItemModel.CurShellItemState = ShellItemState.Occupy;//前往个换回占用状态
            }
        }
    }
}
