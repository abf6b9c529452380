// Stand-in for Unity's Animator: headless state player. The states come from the controller given in the view
// (RuntimeAnimatorController: {"name":..., "states":[{"name":"Idle","length":1,"value":0,"loop":true}, ...]}).
// The first state plays on start. Play switches by name. SetInteger(param, n): when the value changes, the state whose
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
		public bool IsName(string n) { return n == name || n == "Base Layer." + name; }
	}

	public sealed partial class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1;
		[NonSerialized] AnimatorState state;
		[NonSerialized] float time;
		[NonSerialized] int lastInt = -1;
		[NonSerialized] readonly Dictionary<string, int> parameters = new Dictionary<string, int>();

		List<AnimatorState> States { get { return runtimeAnimatorController?.states ?? new List<AnimatorState>(); } }
		AnimatorState Current { get { return state ?? (state = States.FirstOrDefault() ?? new AnimatorState { name = "" }); } }
		AnimatorState Named(string n)
		{
			return States.FirstOrDefault(s => s.name == n || "Base Layer." + s.name == n) ?? new AnimatorState { name = n };
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			state = Named(stateName);
			time = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime * state.length;
		}

		public void SetInteger(string name, int value)
		{
			bool changed = !(parameters.TryGetValue(name, out var old) && old == value);
			parameters[name] = value;
			lastInt = value;
			var s = States.FirstOrDefault(x => x.value == value);
			if (changed && s != null && s != Current) { state = s; time = 0; }
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var s = Current;
			return new AnimatorStateInfo { name = s.name, length = s.length, normalizedTime = s.length > 0 ? time / s.length : 1 };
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
