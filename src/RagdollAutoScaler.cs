/*
 * Waits 3 seconds, then shrinks the object at 0.3 units per second toward 60% of its starting
 * width and depth and zero height.
 */
using UnityEngine;

public class RagdollAutoScaler : MonoBehaviour
{
    Vector3 targetScale;
    float delay = 3;
    float speed = 0.3f;
    void Start()
    {
        targetScale = new Vector3(transform.localScale.x, 0, transform.localScale.z)*0.6f;
    }

    void Update()
    {
        delay -= Time.deltaTime;
        if (delay < 0)
        {
            transform.localScale = Vector3.MoveTowards(transform.localScale, targetScale,speed*Time.deltaTime);
        }
    }
}
