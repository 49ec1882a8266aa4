/*
 * An empty state-machine behaviour that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class FieldObject : MonsterLove.StateMachine.StateMachineBehaviour
{
}
