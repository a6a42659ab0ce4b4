/*
 * Drives one wandering lobby character. InitialAvartar clones a Monster under this holder, and
 * GoToRandomPosition tweens the holder to a random local x. The passerbyState setter switches the
 * clone between its wait and move clips. Every 0.05 seconds, Update pins the clone at the holder's
 * origin and turns it toward the direction of travel.
 */
using System;
using UnityEngine;
public class Passerby : MonoBehaviour
{
    public Monster monster;
    private PasserbyState _passerbyState;
    public PasserbyState passerbyState
    {
        get { return _passerbyState; }
        // Each assignment starts a 0.3 second cross-fade, even when the state is unchanged; any
        // state other than Running plays the wait clip.
        set
        {
            _passerbyState = value;
            switch (_passerbyState)
            {
                case PasserbyState.Idle:
                    monster.animation.CrossFade("wait", 0.3f);
                    break;
                case PasserbyState.Running:
                    monster.animation.CrossFade("move", 0.3f);
                    break;
                default:
                    monster.animation.CrossFade("wait", 0.3f);
                    break;

            }
        }
    }

    public void InitialAvartar(Monster m)
    {
        monster = GameObject.Instantiate(m) as Monster;
        monster.myRenderer.materials[0].renderQueue = 2300;
        // Disabling the clone's Monster component stops its Unity update callbacks, so its motion
        // and animation are driven from here.
        monster.enabled = false;
        monster.transform.parent = transform;
        monster.transform.localPosition = Vector3.zero;
        monster.transform.localScale = new Vector3(1, 1, 1);
        monster.transform.localEulerAngles = new Vector3(0, -120, 0);
        passerbyState = PasserbyState.Idle;
        //shadow
        monster.shadow.transform.parent = transform;
        monster.shadow.transform.localEulerAngles = new Vector3(70, 0, 0);
        var uisprite = monster.shadow.GetComponent<UISprite>();
        uisprite.depth = 20;
    }
    private float checkTime = 0.05f;
    private float lastTime = 0;
    public Vector3 lastPosition;
    public void GoToRandomPosition()
    {
        // Integer Range excludes its maximum, so x falls in -669..716 and speed in 85..95;
        // WalkComplete is the oncomplete callback that returns the state to Idle.
        var x = UnityEngine.Random.Range(-669, 717);
        iTween.MoveTo(gameObject, iTween.Hash(
            "x", x,
            "speed", UnityEngine.Random.Range(85, 96),
            "easetype", iTween.EaseType.linear,
            "oncomplete", "WalkComplete",
            "islocal", true));
        passerbyState = PasserbyState.Running;
    }

    public void WalkComplete()
    {
        passerbyState = PasserbyState.Idle;
    }
    private void CheckTurn(Vector3 ve)
    {
        var x = Mathf.Abs(ve.x);
        var y = Mathf.Abs(ve.y);
        // Facing only changes when the holder moved more than 1 unit on x or y since the last
        // sample. For example, (3, 0) turns to 110 degrees, (-3, 0) turns to -110, and (0, 5)
        // keeps the current facing.
        if (x > 1 || y > 1)
        {
            if (ve.x > 0)
            {
                monster.transform.localEulerAngles = new Vector3(0, 110, 0);
            }
            else if (ve.x < 0)
            {
                monster.transform.localEulerAngles = new Vector3(0, -110, 0);
            }
        }
    }
    void Update()
    {

        if (Time.time - lastTime > checkTime)
        {

            if (monster.transform.localPosition != Vector3.zero)
            {
                monster.transform.localPosition = Vector3.zero;
            }

            CheckTurn(transform.localPosition - lastPosition);

            lastPosition = transform.localPosition;

            lastTime = Time.time;
        }
    }
}
