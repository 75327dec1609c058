// Stand-in for the Unity engine: the audio mixer (UnityEngine.Audio), written from the callers in
// src/. A mixer keeps the values set on it (the volumes in dB); nothing is heard.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return values.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}
