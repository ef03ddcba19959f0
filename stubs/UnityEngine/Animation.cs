// Stand-in for Unity Animator and legacy Animation.
//
// Builder API (what the controller asset and the inspector would give; the host calls it):
//   Animator.add_state(string name, float length, bool loop, params StateMachineBehaviour[] behaviours)
//       adds a state of the base layer ("Base Layer." + name) playing a clip of that name and length
//       (seconds; its wrapMode Loop or Once); the first state added is the default state, entered at
//       the animator's first step.
//   Animator.add_transition(string from, string to)
//       an exit-time transition: once state `from` reaches normalizedTime 1, `to` starts.
//   Animator.GetBool / GetFloat read the parameters that SetBool / SetFloat keep.
//   AnimationClip.length is settable; Animation.AddClip(clip, name) as in Unity; AnimationState.enabled
//   and name tell which clip plays.
// Play takes a state by name or by StringToHash of "Base Layer.Name" or of the bare name (FNV-1a);
// without a time it leaves the current state playing on, otherwise it exits the current state and
// enters the new one at once. normalizedTime grows past 1 (its integer part counts the passes).
// Each Animator (an instantiated copy too) has its own state machine: current state, time,
// parameters and behaviours. The animator the states were added to uses the given behaviour
// objects; a copy made by Instantiate uses copies of them, as Unity instantiates a controller's
// behaviours per animator. The same goes for the states of a legacy Animation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    // ---------------- animation ----------------
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        internal WrapMode wrap = WrapMode.Default;
        internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
        public string name { get; }
        // True while the state plays.
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float length => clip != null ? clip.length : 0f;
        public AnimationClip clip { get; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        // Clips by name, as the inspector or AddClip gives them (copied by Instantiate).
        List<string> clip_names = new List<string>();
        List<AnimationClip> clips = new List<AnimationClip>();
        WrapMode wrap_mode = WrapMode.Default;

        static readonly ConditionalWeakTable<Animation, List<AnimationState>> runtimes = new ConditionalWeakTable<Animation, List<AnimationState>>();

        List<AnimationState> states()
        {
            if (!runtimes.TryGetValue(this, out List<AnimationState> list))
            {
                list = new List<AnimationState>();
                for (int i = 0; i < clips.Count; i++)
                    list.Add(new AnimationState(clip_names[i], clips[i]));
                runtimes.Add(this, list);
            }
            return list;
        }

        AnimationState find(string name)
        {
            foreach (AnimationState s in states())
                if (s.name == name)
                    return s;
            return null;
        }

        // Called by the player loop once a frame, after Update: advances every enabled, active animation.
        internal static void step_all(float dt)
        {
            foreach (Animation a in Engine.in_scene<Animation>())
                if (a != null && a.enabled)
                    a.step(dt);
        }

        void step(float dt)
        {
            foreach (AnimationState s in states())
            {
                if (!s.enabled)
                    continue;
                s.time += dt * s.speed;
                WrapMode w = s.wrap != WrapMode.Default ? s.wrap : s.clip != null ? s.clip.wrapMode : WrapMode.Default;
                // Once (= Clamp) and Default stop at the end of the clip and rewind; the others keep going.
                if ((w == WrapMode.Once || w == WrapMode.Default) && s.time >= s.length)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
        }

        public WrapMode wrapMode
        {
            get => wrap_mode;
            set
            {
                wrap_mode = value;
                foreach (AnimationState s in states())
                    s.wrap = value;
            }
        }

        public bool Play(string animation)
        {
            AnimationState target = find(animation);
            if (target == null)
                return false;
            foreach (AnimationState s in states())
            {
                if (s != target && s.enabled)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
            target.enabled = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in states())
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public void Rewind()
        {
            foreach (AnimationState s in states())
                s.time = 0f;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            List<AnimationState> list = states();
            int i = clip_names.IndexOf(newName);
            var state = new AnimationState(newName, clip) { wrap = wrap_mode };
            if (i >= 0)
            {
                clips[i] = clip;
                list.RemoveAll(s => s.name == newName);
            }
            else
            {
                clip_names.Add(newName);
                clips.Add(clip);
            }
            list.Add(state);
        }

        public AnimationClip GetClip(string name) => find(name)?.clip;

        public IEnumerator GetEnumerator() => new List<AnimationState>(states()).GetEnumerator();
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int fullPathHash, float normalizedTime, float length)
        {
            this.fullPathHash = fullPathHash;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }
        public int fullPathHash { get; }
        // Time in clip lengths since the state started: 2.5 is halfway through the third pass.
        public float normalizedTime { get; }
        public float length { get; }
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip) { this.clip = clip; }
        public AnimationClip clip { get; }
    }

    public sealed class Animator : Behaviour
    {
        // A state as the controller asset holds it.
        sealed class state_def
        {
            public string name;
            public int full_hash, short_hash;
            public string next;
            public AnimationClip clip;
            public StateMachineBehaviour[] behaviours;
        }

        // A state of one animator's running state machine.
        sealed class state_run
        {
            public state_def def;
            public StateMachineBehaviour[] behaviours;
        }

        sealed class live_machine
        {
            public List<state_run> states = new List<state_run>();
            public state_run current;
            public bool entered;
            public float time;
            public Dictionary<string, bool> bools = new Dictionary<string, bool>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
        }

        List<state_def> defs = new List<state_def>();
        float speed_value = 1f;

        static readonly ConditionalWeakTable<Animator, live_machine> runtimes = new ConditionalWeakTable<Animator, live_machine>();

        live_machine rt()
        {
            if (!runtimes.TryGetValue(this, out live_machine r))
            {
                r = new live_machine();
                foreach (state_def d in defs)
                {
                    var b = new StateMachineBehaviour[d.behaviours.Length];
                    for (int i = 0; i < b.Length; i++)
                        b[i] = d.behaviours[i] != null ? d.behaviours[i].copy() : null;
                    r.states.Add(new state_run { def = d, behaviours = b });
                }
                r.current = r.states.Count > 0 ? r.states[0] : null;
                runtimes.Add(this, r);
            }
            return r;
        }

        public void add_state(string name, float length, bool loop, params StateMachineBehaviour[] behaviours)
        {
            live_machine r = rt();
            var d = new state_def
            {
                name = name,
                full_hash = StringToHash("Base Layer." + name),
                short_hash = StringToHash(name),
                clip = new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Once },
                behaviours = behaviours ?? new StateMachineBehaviour[0],
            };
            defs.Add(d);
            r.states.Add(new state_run { def = d, behaviours = d.behaviours });
            if (r.current == null)
                r.current = r.states[0];
        }

        public void add_transition(string from, string to)
        {
            foreach (state_def d in defs)
                if (d.name == from)
                    d.next = to;
        }

        state_run find(int hash)
        {
            foreach (state_run s in rt().states)
                if (s.def.full_hash == hash || s.def.short_hash == hash)
                    return s;
            return null;
        }

        float length_of(state_run s) => s.def.clip.length > 0f ? s.def.clip.length : 1f;

        AnimatorStateInfo info(live_machine r)
        {
            if (r.current == null)
                return new AnimatorStateInfo();
            return new AnimatorStateInfo(r.current.def.full_hash, r.time / length_of(r.current), r.current.def.clip.length);
        }

        // As the player does, an exception in a behaviour is logged and the animator goes on.
        static void call(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogError(e); }
        }

        void enter(live_machine r)
        {
            r.entered = true;
            AnimatorStateInfo i = info(r);
            foreach (StateMachineBehaviour b in r.current.behaviours)
                if (b != null)
                    call(() => b.OnStateEnter(this, i, 0));
        }

        void go(state_run target, float normalized_time)
        {
            live_machine r = rt();
            if (r.entered && r.current != null)
            {
                AnimatorStateInfo i = info(r);
                foreach (StateMachineBehaviour b in r.current.behaviours)
                    if (b != null)
                        call(() => b.OnStateExit(this, i, 0));
            }
            r.current = target;
            r.time = normalized_time * length_of(target);
            enter(r);
        }

        void step(float dt)
        {
            live_machine r = rt();
            if (r.current == null)
                return;
            if (!r.entered)
                enter(r);
            r.time += dt * speed_value;
            state_run cur = r.current;
            AnimatorStateInfo i = info(r);
            foreach (StateMachineBehaviour b in cur.behaviours)
                if (b != null)
                    call(() => b.OnStateUpdate(this, i, 0));
            if (r.current == cur && cur.def.next != null && r.time >= length_of(cur))
            {
                state_run next = find(StringToHash(cur.def.next));
                if (next != null)
                    go(next, 0f);
            }
        }

        // Called by the player loop once a frame, after Update: advances every enabled, active animator.
        internal static void step_all(float dt)
        {
            foreach (Animator a in Engine.in_scene<Animator>())
                if (a != null && a.enabled)
                    a.step(dt);
        }

        public float speed { get => speed_value; set => speed_value = value; }
        public bool isInitialized => true;

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "")
            {
                h ^= c;
                h *= 16777619;
            }
            return unchecked((int)h);
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var found = new List<T>();
            foreach (state_run s in rt().states)
                foreach (StateMachineBehaviour b in s.behaviours)
                    if (b is T t)
                        found.Add(t);
            return found.ToArray();
        }

        public void SetBool(string name, bool value) { rt().bools[name] = value; }
        public void SetFloat(string name, float value) { rt().floats[name] = value; }
        public bool GetBool(string name) => rt().bools.TryGetValue(name, out bool v) && v;
        public float GetFloat(string name) => rt().floats.TryGetValue(name, out float v) ? v : 0f;

        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }

        // Only the base layer (0, or -1 for the default) exists; an unknown state changes nothing.
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (layer > 0)
                return;
            state_run target = find(stateNameHash);
            if (target == null)
                return;
            live_machine r = rt();
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (target == r.current && r.entered)
                    return;
                normalizedTime = 0f;
            }
            go(target, normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => info(rt());

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            live_machine r = rt();
            if (r.current == null)
                return new AnimatorClipInfo[0];
            return new[] { new AnimatorClipInfo(r.current.def.clip) };
        }
    }

    public abstract class ScriptableObject : Object { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        internal StateMachineBehaviour copy() => (StateMachineBehaviour)MemberwiseClone();
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

}
