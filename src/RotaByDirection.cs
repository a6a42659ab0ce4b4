/*
 * Every 0.03 seconds, turns the object to face its movement since the last sample, using world
 * forward as the up axis; when it has not moved, its rotation is kept.
 */
using UnityEngine;

public class RotaByDirection : MonoBehaviour
{
    private float lastTime;
    private Vector3 lastPosition;
    private float interval=0.03f;
    void Start()
    {
        lastPosition = transform.position;
    }
    void Update()
    {
        if (Time.time - lastTime > interval)
        {
            Vector3 dir = transform.position - lastPosition;
            if (dir != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(dir.normalized, Vector3.forward);
            lastTime = Time.time;
            lastPosition = transform.position;
        }
    }
}
