/*
 * An opossum patrols exactly as EnemyMovement does and adds no behaviour of its own.
 */
using UnityEngine;

public class opossumAI : EnemyMovement {}
