// A stand-in for the game engine's animation, audio, particle, camera, event and UI components,
// which these machines lack. Nothing is drawn or heard: each keeps what it was told for the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Component
    {
        private readonly Dictionary<string, float> _values = new();

        // Host: every trigger set, in order, and the length of the current state's clip.
        public readonly List<string> triggers = new();
        public float stateLength;

        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => _values[name] = value ? 1 : 0;
        public void SetFloat(string name, float value) => _values[name] = value;
        public bool GetBool(string name) => _values.GetValueOrDefault(name) != 0;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = stateLength };
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        // Host: every clip played, in order.
        public readonly List<AudioClip> played = new();
        public void PlayOneShot(AudioClip clip) => played.Add(clip);

        // Plays from a new object at that place, which outlives the caller.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var source = new GameObject("One shot audio").AddComponent<AudioSource>();
            source.transform.position = position;
            source.PlayOneShot(clip);
        }
    }

    public class ParticleSystem : Component
    {
        private float _rateOverTime;
        public EmissionModule emission => new EmissionModule(this);

        // Nothing is drawn, so playing and stopping change nothing.
        public void Play() { }
        public void Stop() { }

        // A copy of the module still writes through to its system.
        public struct EmissionModule
        {
            private readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) => _system = system;

            public float rateOverTime
            {
                get => _system._rateOverTime;
                set => _system._rateOverTime = value;
            }
        }
    }

    public class SpriteRenderer : Component { }

    public class Camera : Component
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new();

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction _listeners;
        public void AddListener(UnityAction call) => _listeners += call;
        public void Invoke() => _listeners?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float value;
    }

    public class Image : Component
    {
        public Color color = Color.white;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
