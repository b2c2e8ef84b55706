// Stand-in for NGUI's TweenRotation: while enabled, it sways the local rotation back and forth
// between the from and to angles, one way per duration (NGUI's ping-pong style).
using UnityEngine;

public class TweenRotation : MonoBehaviour {
    public Vector3 from, to;
    public float duration = 1f;
    float time;

    void Update() {
        time += Time.deltaTime;
        float f = duration > 0 ? Mathf.PingPong(time / duration, 1f) : 1f;
        transform.localEulerAngles = from + (to - from) * f;
    }
}
