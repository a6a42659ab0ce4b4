/*
 * Action with no overrides; it adds nothing to the base task behaviour.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
public class GameOver : Action {

}
