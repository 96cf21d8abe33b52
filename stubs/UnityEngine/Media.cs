// Plain stand-in for the Unity engine's animation, sound, particles and sprites: nothing is drawn
// or heard; the animator keeps its parameters and calls the events that the scene gives its clips.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;

        public void PlayOneShot(AudioClip clip) { Engine.lastSound = (clip == null ? "none" : clip.name) + " at volume " + volume; }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }

    public class SpriteRenderer : Component
    {
        public int sortingOrder;
    }

    public class Animator : Behaviour
    {
        private readonly List<(string trigger, float time, string method, object argument)> clips = new List<(string, float, string, object)>();
        [NonSerialized] private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Filled by the scene like the engine's clips: setting the trigger (null: the clip played
        /// when the object is enabled) calls the method on this object time seconds later.
        /// </summary>
        public void AddEvent(string trigger, float time, string method, object argument = null) { clips.Add((trigger, time, method, argument)); }

        public void SetBool(string name, bool value) { values[name] = value; }
        public void SetInteger(string name, int value) { values[name] = value; }
        public bool GetBool(string name) => values.TryGetValue(name, out object value) && (bool)value;
        public int GetInteger(string name) => values.TryGetValue(name, out object value) ? (int)value : 0;

        public void SetTrigger(string name)
        {
            values[name] = true;
            Play(name);
        }

        internal void Play(string trigger)
        {
            if (!gameObject.activeInHierarchy) return;
            foreach (var clip in clips.Where(c => c.trigger == trigger))
            {
                object[] arguments = clip.argument == null ? new object[0] : new[] { clip.argument };
                Action send = () => gameObject.Send(clip.method, arguments);
                if (clip.time > 0) Engine.Schedule(this, clip.time, send);
                else send();
            }
        }
    }
}
