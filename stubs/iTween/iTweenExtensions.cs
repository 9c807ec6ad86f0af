// Stand-in for iTween's GameObject extension methods: only MoveTo, as ActionDoor calls it. After the
// delay the object moves to the position over the time (linear), then onComplete is called on it by name.
using System.Collections;
using UnityEngine;

public enum EaseType { linear }

public static class iTweenExtensions
{
    public static void MoveTo(this GameObject go, Vector3 position, float time, float delay, EaseType easeType, bool worldSpace, string onComplete)
    {
        var tween = go.GetComponent<iTweenMove>() ?? go.AddComponent<iTweenMove>();
        tween.StopAllCoroutines();
        tween.StartCoroutine(tween.Move(position, time, delay, worldSpace, onComplete));
    }
}

public class iTweenMove : MonoBehaviour
{
    internal IEnumerator Move(Vector3 target, float time, float delay, bool worldSpace, string onComplete)
    {
        if (delay > 0) yield return new WaitForSeconds(delay);
        Vector3 start = worldSpace ? transform.position : transform.localPosition;
        for (float elapsed = 0; elapsed < time; elapsed += Time.deltaTime)
        {
            Vector3 p = Vector3.Lerp(start, target, elapsed / time);
            if (worldSpace) transform.position = p; else transform.localPosition = p;
            yield return null;
        }
        if (worldSpace) transform.position = target; else transform.localPosition = target;
        if (!string.IsNullOrEmpty(onComplete)) gameObject.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
    }
}
