/*
 * Moves any given Transform in local space from a start position to an end position after a delay,
 * on fixed-update steps, then runs a callback. Each new request stops all coroutines on this
 * component, so the latest move replaces any running one, and the replaced move's callback never
 * runs.
 */
using System;
using System.Collections;
using UnityEngine;

public class TAnimated : MonoBehaviour
{
    protected WaitForFixedUpdate m_WaitTo = new WaitForFixedUpdate();

    public virtual void SetLocalTransformWith(Transform target, float delay, Vector3 position_start,
        Vector3 position_end, float time, Action callback)
    {
        StopAllCoroutines();
        StartCoroutine(HandleSetTransformWith(target, delay, position_start, position_end, time, callback));
    }

    protected IEnumerator HandleSetTransformWith(Transform target, float wait, Vector3 position_start,
        Vector3 position_end, float time, Action callback)
    {
        // The target jumps to the start at once, before the delay.
        target.localPosition = position_start;

        //  wait:
        yield return m_WaitTo;

        float curTime = wait;
        while (curTime > 0f)
        {
            yield return m_WaitTo;
            curTime -= Time.fixedDeltaTime;
        }

        curTime = 0f;
        Vector3 position = position_start;
        // A time of zero or less skips the loop, and the target is placed at the end straight
        // away.
        while (curTime < time)
        {
            position = Vector3.Lerp(position_start, position_end, curTime / time);
            target.localPosition = position;

            yield return m_WaitTo;
            curTime += Time.fixedDeltaTime;
        }

        target.localPosition = position_end;

        if (callback != null) { callback(); }
    }
}
