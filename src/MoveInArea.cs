using UnityEngine;

/// <summary>
/// Wanders inside a rectangle of local positions at a given speed, one random point after another,
/// unless paused.
/// </summary>
public class MoveInArea : MonoBehaviour
{
    public bool pause;
    public float speed = 30;
    public Rect area = new Rect(-100, -100, 200, 200);

    private Vector3 target;

    void Start()
    {
        PickTarget();
    }

    void Update()
    {
        if (pause)
        {
            return;
        }
        var offset = target - transform.localPosition;
        float step = speed * Time.deltaTime;
        if (offset.magnitude <= step)
        {
            transform.localPosition = target;
            PickTarget();
            return;
        }
        transform.localPosition += offset.normalized * step;
    }

    private void PickTarget()
    {
        target = new Vector3(Random.Range(area.x, area.x + area.width), Random.Range(area.y, area.y + area.height),
            transform.localPosition.z);
    }
}
