/*
 * Marks the player for checkpoints; it adds no behaviour of its own.
 */
using UnityEngine;

public class PlayerScore : MonoBehaviour {}
