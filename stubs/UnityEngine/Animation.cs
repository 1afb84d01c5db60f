/*
 * Stand-in for the legacy Animation component and AnimationCurve. Stop rewinds what it stops, as in
 * Unity. The clips themselves are missing:
 * a clip whose name contains "loop" (any case) plays until stopped; any other clip runs its steps
 * (World.ClipSteps) half a second apart, the first at once, and ends half a second after its last
 * step (after half a second when it has none). A step is an animation event, the method of that
 * name called on every component of the Animation's object, or "show X", which sets the
 * descendant named X active, at scale one and, if it is a Selectable, interactable; a blank step
 * only takes its half second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out AnimationState state))
                {
                    state = new AnimationState(name);
                    states.Add(name, state);
                }
                return state;
            }
        }

        public bool isPlaying => states.Values.Any(s => s.playing);

        internal IEnumerable<string> PlayingClips => states.Values.Where(s => s.playing).Select(s => s.name);

        public bool IsPlaying(string name)
        {
            return states.TryGetValue(name, out AnimationState state) && state.playing;
        }

        public bool Play(string name)
        {
            if (!gameObject.activeInHierarchy) return false;
            AnimationState state = this[name];
            if (state.playing) return true;
            foreach (AnimationState other in states.Values)
            {
                if (other.playing && other.layer == state.layer) other.playing = false;
            }
            state.playing = true;
            state.time = 0f;
            state.nextStep = 0;
            if (!World.PlayingAnimations.Contains(this)) World.PlayingAnimations.Add(this);
            Advance(state, 0f);
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState state in states.Values) Rewind(state);
        }

        public void Stop(string name)
        {
            if (states.TryGetValue(name, out AnimationState state)) Rewind(state);
        }

        private static void Rewind(AnimationState state)
        {
            state.playing = false;
            state.time = 0f;
        }

        /// <summary>Runs the steps that are due and ends the clip; false once nothing plays.</summary>
        internal bool Tick()
        {
            if (destroyed) return false;
            if (!gameObject.activeInHierarchy || !enabled) return isPlaying;
            foreach (AnimationState state in states.Values.Where(s => s.playing).ToList())
            {
                Advance(state, World.FrameTime);
            }
            return isPlaying;
        }

        private void Advance(AnimationState state, float deltaTime)
        {
            state.time += deltaTime;
            if (state.name.IndexOf("loop", StringComparison.OrdinalIgnoreCase) >= 0) return;
            string[] steps = World.ClipSteps.TryGetValue(state.name, out string[] s) ? s : Array.Empty<string>();
            while (state.playing && state.nextStep < steps.Length && state.time + 1E-4f >= state.nextStep * 0.5f)
            {
                RunStep(steps[state.nextStep++]);
            }
            if (state.playing && state.time + 1E-4f >= steps.Length * 0.5f + 0.5f) state.playing = false;
        }

        private void RunStep(string step)
        {
            if (step.StartsWith("show "))
            {
                Transform target = World.FindDescendant(transform, step.Substring(5));
                if (target == null) return;
                target.gameObject.SetActive(true);
                target.localScale = Vector3.one;
                foreach (Component c in target.gameObject.components.ToList())
                {
                    if (c is Selectable selectable) selectable.interactable = true;
                }
                return;
            }
            foreach (Component c in gameObject.components.ToList())
            {
                if (!c.destroyed) World.SendMessage(c, step);
            }
        }
    }

    public sealed class AnimationState
    {
        internal readonly string name;
        internal bool playing;
        internal int nextStep;

        internal AnimationState(string name)
        {
            this.name = name;
        }

        public int layer { get; set; }

        public float speed { get; set; } = 1f;

        public float time { get; set; }
    }

    /// <summary>The curves are missing with the scenes: each is a line from (0,0) to (1,1).</summary>
    public sealed class AnimationCurve
    {
        public float Evaluate(float time)
        {
            return Mathf.Clamp01(time);
        }
    }
}
