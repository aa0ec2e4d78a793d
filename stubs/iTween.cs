// A small replacement for the iTween tweening code, which no registry serves: the two calls the
// scripts make. Each tween is a component on the object it moves and removes itself when done.
using UnityEngine;

public enum EaseType { easeInCubic }

public class iTween : MonoBehaviour
{
    private Vector3 from, to;
    private float time, delay, elapsed;
    private bool cubic;

    /// <summary>Moves the object from the given position back to where it is now.</summary>
    public static void MoveFrom(GameObject target, Vector3 from, float time)
    {
        Add(target, from, target.transform.position, time, 0, false);
        target.transform.position = from;
    }

    internal static void Add(GameObject target, Vector3 from, Vector3 to, float time, float delay, bool cubic)
    {
        var tween = target.AddComponent<iTween>();
        tween.from = from;
        tween.to = to;
        tween.time = time;
        tween.delay = delay;
        tween.cubic = cubic;
    }

    private void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        var t = System.Math.Min(1, (elapsed - delay) / time);
        transform.position = Vector3.Lerp(from, to, cubic ? t * t * t : t);
        if (t >= 1) Destroy(this);
    }
}

public static class iTweenExtensions
{
    /// <summary>Moves the object by the amount over the time, after the delay.</summary>
    public static void MoveAdd(this GameObject target, Vector3 amount, float time, float delay, EaseType easeType)
    {
        var position = target.transform.position;
        iTween.Add(target, position, position + amount, time, delay, easeType == EaseType.easeInCubic);
    }
}
