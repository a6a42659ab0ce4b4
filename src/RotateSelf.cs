/*
 * Spins the object about its local z axis by speed degrees per second.
 */
using UnityEngine;

public class RotateSelf : MonoBehaviour
{
    public float speed = 5f;
    void Update()
    {
        transform.localEulerAngles += new Vector3(0, 0, Time.deltaTime * speed);
    }
}
