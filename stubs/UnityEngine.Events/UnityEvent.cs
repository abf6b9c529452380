// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>): runtime listeners (UnityEvent) plus
// persistent calls from views: "calls": [{"target": <component reference>, "method": "Name", "arg": "optional value"}].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public partial class PersistentCall
	{
		public Object target;
		public string method;
		public string arg;

		// A method of that name on the target with no parameter or one: the one parameter gets arg, else the event's value, else its default.
		public void Invoke(object[] eventArgs)
		{
			if (target == null || string.IsNullOrEmpty(method)) return;
			int want = arg != null || eventArgs.Length > 0 ? 1 : 0;
			var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(x => x.Name == method && x.GetParameters().Length <= 1)
				.OrderBy(x => x.GetParameters().Length == want ? 0 : 1).FirstOrDefault();
			if (m == null) { Debug.LogError("UnityEvent: no method " + method + " on " + target.GetType().Name); return; }
			var ps = m.GetParameters();
			object[] a = null;
			if (ps.Length == 1)
			{
				Type t = ps[0].ParameterType;
				a = new[] { arg != null ? (t.IsEnum ? Enum.Parse(t, arg) : Convert.ChangeType(arg, t, CultureInfo.InvariantCulture))
					: eventArgs.Length > 0 ? eventArgs[0] : ps[0].HasDefaultValue ? ps[0].DefaultValue : null };
			}
			try { m.Invoke(target, a); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Throw(e.InnerException); }
		}
	}

	[Serializable]
	public abstract partial class UnityEventBase
	{
		public List<PersistentCall> calls = new List<PersistentCall>();
		protected void InvokePersistent(params object[] args) { foreach (var c in calls.ToArray()) c.Invoke(args); }
	}

	[Serializable]
	public partial class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke() { InvokePersistent(); foreach (var l in listeners.ToArray()) l(); }
	}

	[Serializable]
	public partial class UnityEvent<T0> : UnityEventBase
	{
		public void Invoke(T0 arg0) { InvokePersistent(arg0); }
	}
}
