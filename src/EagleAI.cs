/*
 * An eagle patrols exactly as EnemyMovement does and adds no behaviour of its own.
 */
using UnityEngine;

public class EagleAI : EnemyMovement {}
