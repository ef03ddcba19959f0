// Stand-in for Unity audio (plain).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // ---------------- audio ----------------
    public sealed class AudioClip : Object
    {
    }
    // Keeps its settings and what was played; nothing sounds. isPlaying is true from Play to Stop.
    public sealed class AudioSource : Behaviour
    {
        // The clips given to Play and PlayOneShot, in order, and how many times Stop was called.
        [NonSerialized] public List<AudioClip> played = new List<AudioClip>();
        [NonSerialized] public int stopped;
        [NonSerialized] bool playing;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => playing;
        public void Play() { played.Add(clip); playing = true; }
        public void Stop() { stopped++; playing = false; }
        public void PlayOneShot(AudioClip clip) { played.Add(clip); }
    }

}
