// Stand-in for Unity's Animator: headless state player. The states come from the controller given in the view
// (RuntimeAnimatorController: {"name":..., "states":[{"name":"Idle","length":1,"value":0,"loop":true}, ...]}).
// The first state plays on start. Play/CrossFade switch by name. SetInteger(param, n): when the value changes, the state whose
// "value" is n starts. normalizedTime = time in state × speed / length. A state that does not loop, once finished, hands over
// to the state whose "value" equals the last int parameter set (as a controller's exit transition would), else stays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Serializable]
	public partial class AnimatorState
	{
		public string name;
		public float length = 1;
		public int value = -1;
		public bool loop = true;
	}

	public partial class RuntimeAnimatorController : Object
	{
		public List<AnimatorState> states = new List<AnimatorState>();
		public AnimationClip[] animationClips { get { return states.Select(s => new AnimationClip { name = s.name, length = s.length }).ToArray(); } }
	}

	public sealed partial class AnimationClip : Object { public float length; }

	public partial struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public float speed { get; internal set; }
		public bool loop { get; internal set; }
		public int shortNameHash { get { return Animator.StringToHash(name); } }
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + name); } }
		public bool IsName(string n) { return n == name || n == "Base Layer." + name; }
	}

	public sealed partial class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1;
		[NonSerialized] AnimatorState state;
		[NonSerialized] float time;
		[NonSerialized] int lastInt = -1;
		[NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

		List<AnimatorState> States { get { return runtimeAnimatorController?.states ?? new List<AnimatorState>(); } }
		AnimatorState Current { get { return state ?? (state = States.FirstOrDefault() ?? new AnimatorState { name = "" }); } }
		AnimatorState Named(string n)
		{
			return States.FirstOrDefault(s => s.name == n || "Base Layer." + s.name == n || StringToHash(s.name) == StringToHash(n)) ?? new AnimatorState { name = n };
		}

		public static int StringToHash(string name)
		{
			unchecked { int h = (int)2166136261; foreach (char c in name) h = (h ^ c) * 16777619; return h; }
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			state = Named(stateName);
			time = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime * state.length;
		}
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			var s = States.FirstOrDefault(x => StringToHash(x.name) == stateNameHash);
			if (s != null) Play(s.name, layer, normalizedTime);
		}
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateName, layer, normalizedTime); }

		public void SetInteger(string name, int value)
		{
			bool changed = !(parameters.TryGetValue(name, out var old) && (int)old == value);
			parameters[name] = value;
			lastInt = value;
			var s = States.FirstOrDefault(x => x.value == value);
			if (changed && s != null && s != Current) { state = s; time = 0; }
		}
		public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) ? (int)v : 0; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) ? (float)v : 0; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && (bool)v; }
		public void SetTrigger(string name) { parameters[name] = true; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var s = Current;
			return new AnimatorStateInfo { name = s.name, length = s.length, speed = speed, loop = s.loop, normalizedTime = s.length > 0 ? time / s.length : 1 };
		}

		internal static void Step()
		{
			foreach (var a in Object.FindObjectsOfType<Animator>())
			{
				if (!a.enabled) continue;
				var s = a.Current;
				a.time += Time.deltaTime * a.speed;
				if (!s.loop && a.time >= s.length)
				{
					var next = a.States.FirstOrDefault(x => x.value == a.lastInt && x.value >= 0);
					if (next != null && next != s) { a.state = next; a.time = 0; }
				}
			}
		}
	}
}
