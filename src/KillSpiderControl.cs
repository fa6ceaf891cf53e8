/*
 * A spray tool that kills spiders through 2D trigger contact. Touching a living spider starts the
 * spray, marks InvadeComplete, and makes the spider act and show its hurt animation. The spray
 * stops once the spider is dead or leaves.
 */
using UnityEngine;

public class KillSpiderControl : MonoBehaviour
{
    public RectTransform targetObjP;
    private Transform targetObj;

    public enum KillSpiderAniState
    {
        Static,
        Spray,
    }


    private Spider spider;

    public ParticleSystem particleSystem;

    private void OnEnable()
    {
        
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        var temp = collision.transform.GetComponent<Spider>();
        if (temp != null&&temp.isDie==false)
        {
            spider = temp;
            // Set to 1 rather than incremented, so it only records that a spider has been sprayed.
            FruiterManager.Instance.InvadeComplete = 1;
            particleSystem.Play();
            spider.DoAction();
           temp.SetHurtAnimation();
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        var temp = collision.transform.GetComponent<Spider>();
        // Contact continues after death, so the spray is stopped as soon as the spider staying in
        // the trigger is dead.
        if (temp != null && temp.isDie == true)
        {
            if (particleSystem != null && particleSystem.isPlaying)
            {
                particleSystem.Stop();
            }
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        var temp = collision.transform.GetComponent<Spider>();
        if (temp != null)
        {
            if (temp.isDie)
            {
                if (particleSystem != null && particleSystem.isPlaying)
                {
                    particleSystem.Stop();
                }
            }
            else
            {
                // A spider that leaves the trigger alive returns to its idle animation.
                temp.SetIdleAni();
            }
            particleSystem.Stop();
        }
    }
}
