// Stand-in for Unity's AudioClip and AudioSource: no sound card; a clip is a name and a length (from a WAV header),
// a source "plays" it for clip.length seconds of game time (Time.time), loops, pauses, and writes each Play to Engine.Log.
using System;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency,
                                   length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }

        /// <summary>A clip from the bytes of a WAV file (its fmt and data chunks); null if they are not one.</summary>
        public static AudioClip FromWav(string name, byte[] wav) {
            if (wav == null || wav.Length < 12 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF" || Encoding.ASCII.GetString(wav, 8, 4) != "WAVE") return null;
            int ch = 0, rate = 0, align = 0, data = -1;
            for (int p = 12; p + 8 <= wav.Length;) {
                string id = Encoding.ASCII.GetString(wav, p, 4);
                int size = BitConverter.ToInt32(wav, p + 4);
                if (id == "fmt " && p + 24 <= wav.Length) {
                    ch = BitConverter.ToInt16(wav, p + 10); rate = BitConverter.ToInt32(wav, p + 12); align = BitConverter.ToInt16(wav, p + 20);
                } else if (id == "data") { data = size < 0 ? wav.Length - p - 8 : Math.Min(size, wav.Length - p - 8); break; }
                if (size < 0) break;
                p += 8 + size + (size & 1);
            }
            if (rate <= 0 || align <= 0 || data < 0) return null;
            return Create(name, data / align, ch, rate, false);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute, playOnAwake = true;
        public float volume = 1f, pitch = 1f, reverbZoneMix = 1f;
        bool playing, paused;
        float start, pausedAt;   // game time the clip (re)started at; position when paused

        float elapsed => paused ? pausedAt : Time.time - start;   // negative while a PlayDelayed waits
        float clipLength => clip ? clip.length : 0f;

        // a playing clip counts as playing when muted or at volume 0, as in Unity
        public bool isPlaying => playing && !paused && (loop || elapsed < clipLength);
        public float time {
            get { if (!playing || elapsed < 0) return 0f; float e = elapsed, l = clipLength; return loop && l > 0 ? e % l : Math.Min(e, l); }
            set { if (paused) pausedAt = value; else start = Time.time - value; }
        }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay) {
            if (!clip) return;
            playing = true; paused = false;
            start = Time.time + delay;
            Engine.Log("play " + clip.name + " on " + gameObject.name + (delay > 0 ? " after " + delay.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "s" : ""));
        }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c) Engine.Log("play " + c.name + " on " + gameObject.name); }
        public void Stop() { playing = paused = false; }
        public void Pause() { if (playing && !paused) { pausedAt = Time.time - start; paused = true; } }
        public void UnPause() { if (paused) { start = Time.time - pausedAt; paused = false; } }

        void OnEnable() { if (playOnAwake && clip) Play(); }
        void OnDisable() { Stop(); }

        protected internal override string dumpInfo() { return isPlaying ? "playing=" + clip.name : null; }
    }
}
