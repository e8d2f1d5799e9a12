/*
 * this.Invoke(() => ..., delay) runs the action after delay seconds of game time, through a
 * coroutine of that behaviour, so it ends with the behaviour's object.
 */
using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtensions
{
    public static void Invoke(this MonoBehaviour behaviour, Action action, float delay)
    {
        behaviour.StartCoroutine(InvokeAfter(action, delay));
    }

    private static IEnumerator InvokeAfter(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}
