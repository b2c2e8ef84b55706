// Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimator, tk2dSpriteAnimationClip): no frames to draw;
// the animator counts the current clip's frames at clip.fps in game time, loops or stops by the wrap mode,
// and raises AnimationCompleted at the end of a Once clip. Each Play is logged ("animate <object> <clip>").
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimationClip {
    public enum WrapMode { Loop, LoopSection, Once, PingPong, RandomFrame, RandomLoop, Single }
    public string name = "";
    public float fps = 30;
    public int frameCount = 1;
    public WrapMode wrapMode = WrapMode.Loop;
}

public class tk2dSpriteAnimator : MonoBehaviour {
    public List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();   // the library; the host fills it
    public int defaultClipId;
    public bool playAutomatically;
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    tk2dSpriteAnimationClip current;
    float clipTime;
    int frame;
    bool playing, paused;

    public tk2dSpriteAnimationClip DefaultClip { get { return defaultClipId < clips.Count ? clips[defaultClipId] : null; } }
    public int CurrentFrame { get { return frame; } }
    public bool Playing { get { return playing; } }
    public bool Paused { get { return paused; } }

    void Start() { if (playAutomatically) Play(); }

    public void Play() { play(current ?? DefaultClip, 0); }
    public void Play(string name) { play(find(name), 0); }
    public void PlayFromFrame(int frame) { play(current ?? DefaultClip, frame); }
    public void PlayFromFrame(string name, int frame) { play(find(name), frame); }
    public void Stop() { playing = paused = false; }
    public void StopAndResetFrame() { Stop(); frame = 0; clipTime = 0; }
    public void Pause() { paused = true; }
    public void Resume() { paused = false; }
    public void SetFrame(int f) {
        if (current == null) current = DefaultClip;
        if (current == null) return;
        frame = Math.Max(0, Math.Min(f, current.frameCount - 1));
        clipTime = frame;
    }

    tk2dSpriteAnimationClip find(string name) {
        tk2dSpriteAnimationClip c = clips.Find(x => x.name == name);
        if (c == null) Debug.LogError("Unable to find clip named '" + name + "' on " + gameObject.name);
        return c;
    }

    void play(tk2dSpriteAnimationClip clip, int startFrame) {
        if (clip == null) return;
        Engine.Log("animate " + gameObject.name + " " + clip.name);
        current = clip;
        playing = clip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Single;
        paused = false;
        clipTime = playing ? startFrame : 0;
        frame = playing ? Math.Min(startFrame, Math.Max(clip.frameCount - 1, 0)) : 0;
    }

    void LateUpdate() {
        if (!playing || paused || current == null) return;
        clipTime += Time.deltaTime * current.fps;
        int n = Math.Max(current.frameCount, 1), f = (int)clipTime;
        switch (current.wrapMode) {
            case tk2dSpriteAnimationClip.WrapMode.Once:
                if (f < n) { frame = f; break; }
                frame = n - 1;
                playing = false;
                AnimationCompleted?.Invoke(this, current);
                break;
            case tk2dSpriteAnimationClip.WrapMode.PingPong:
                int p = n > 1 ? f % (2 * n - 2) : 0;
                frame = p < n ? p : 2 * n - 2 - p;
                break;
            // LoopSection, RandomFrame and RandomLoop fall through to this plain loop over every
            // frame in order, unlike 2D Toolkit, where LoopSection repeats from the clip's loop
            // start and the random modes pick frames at random.
            default: frame = f % n; break;
        }
    }

    // Unity serializes neither the play state nor the event: a copy starts stopped, with no handlers.
    protected internal override void onCloned(UnityEngine.Object original) {
        AnimationCompleted = null;
        current = null;
        playing = paused = false;
    }

    protected internal override string dumpInfo() {
        tk2dSpriteAnimationClip c = current ?? DefaultClip;
        return c == null ? null : "anim=" + c.name + " frame=" + frame + (playing ? (paused ? " paused" : " playing") : "");
    }
}
