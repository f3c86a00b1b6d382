// Plain stand-in for the Unity engine's audio: sources keep time and state, nothing is heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        private float delay;

        /// <summary>Volume of each one-shot played, in order.</summary>
        internal readonly List<float> oneShots = new List<float>();

        public AudioClip clip;

        public float time, volume = 1;

        public bool isPlaying { get; private set; }

        public void Play() => Play(0);

        /// <summary>Starts after a delay in samples at 44.1 kHz.</summary>
        public void Play(ulong delay)
        {
            this.delay = delay / 44100f;

            time = 0;

            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;

            time = 0;
        }

        /// <summary>
        /// Only the volume is kept and the clip is ignored, whereas Unity plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => oneShots.Add(volumeScale);

        internal override void Tick(float deltaTime)
        {
            if (isPlaying && (delay -= deltaTime) < 0 && (time += deltaTime) >= clip.length)
                Stop();
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>
        /// Returns true for any name, whereas Unity gives false for a parameter the mixer does not
        /// expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;

            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
