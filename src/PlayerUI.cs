/*
 * The player's on-screen display; its scene object does the work, and it adds no behaviour of its own.
 */
using UnityEngine;

public class PlayerUI : MonoBehaviour {}
