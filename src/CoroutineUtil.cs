/*
 * Waits out a span of real time, so the pause still ends when Time.timeScale is zero.
 */
using UnityEngine;
using System.Collections;

public static class CoroutineUtil {
    public static IEnumerator WaitForRealSeconds(float time) {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < (start + time))
        {
            yield return null;
        }
    }
}
