/*
 * Holds a reference to the hero storage list; Start and Update do nothing.
 */
using UnityEngine;

public class HeroCastle : MonoBehaviour
{
    public HeroStorageListManage heroStorageListManage;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
