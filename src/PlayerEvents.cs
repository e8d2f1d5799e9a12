/*
 * The player's events: PlayerHealth raises OnPlayerDeath and PlayerController listens to it.
 */
using System;
using UnityEngine;

public class PlayerEvents : MonoBehaviour
{
    public Action OnPlayerDeath;
}
