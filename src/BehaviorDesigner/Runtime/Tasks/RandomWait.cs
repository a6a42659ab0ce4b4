/*
 * Waits a random time drawn on each start between minTime and maxTime (0 to 5 seconds by default),
 * succeeding once strictly more than that has passed.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskIcon("{SkinColor}WaitIcon.png")]
    public class RandomWait : Action
    {
        public float minTime;//最短等待时间
        [Tooltip("The amount of time to wait")]
        private float waitTime = 1.0f;//等待时间
        public float maxTime = 5;//最长等待时间
        private float startTime;
        private float pauseTime;
        public override void OnStart()
        {
			waitTime = UnityEngine.Random.Range(minTime,maxTime);
            startTime = Time.time;
        }

        public override TaskStatus OnUpdate()
        {
            if (startTime + waitTime < Time.time) {
				return TaskStatus.Success;
			}
			return TaskStatus.Running;
        }

        public override void OnPause(bool paused)
        {
            if (paused) {
                pauseTime = Time.time;
            } else {
                // Pausing pushes the start forward by the paused span: start 10, wait 3, paused
                // from 11 to 14 gives start 13 and success after 16.
                startTime += (Time.time - pauseTime);
            }
        }
    }
}
