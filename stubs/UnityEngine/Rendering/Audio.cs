// Stand-in for UnityEngine's AudioSource and AudioClip (Unity engine): playing prints
// "[audio] <clip name>" to standard output; no sound.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip()
        {
        }

        /// <summary>
        /// The sample count, channels, frequency and stream flag are ignored, and only the name is
        /// kept.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        public float spatialBlend;

        public void Play()
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (clip != null)
            {
                Console.Out.WriteLine("[audio] " + clip.name);
            }
        }
    }
}
