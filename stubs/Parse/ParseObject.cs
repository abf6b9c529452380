// Stands in for the Parse .NET/Unity SDK: ParseObject (typed subclasses, fields, save/fetch) and its attributes.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Parse
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ParseClassNameAttribute : Attribute
	{
		public ParseClassNameAttribute(string className) { ClassName = className; }
		public string ClassName { get; }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ParseFieldNameAttribute : Attribute
	{
		public ParseFieldNameAttribute(string fieldName) { FieldName = fieldName; }
		public string FieldName { get; }
	}

	public class ParseObject
	{
		static readonly Dictionary<string, Type> subclasses = new Dictionary<string, Type>();
		internal readonly Dictionary<string, object> data = new Dictionary<string, object>();
		internal readonly HashSet<string> dirty = new HashSet<string>();
		internal readonly Dictionary<string, long> increments = new Dictionary<string, long>();
		internal string ClassName;

		public ParseObject() { ClassName = NameOf(GetType()); }

		public string ObjectId { get; internal set; }
		public DateTime? CreatedAt { get; internal set; }

		internal static string NameOf(Type t)
		{
			return t.GetCustomAttribute<ParseClassNameAttribute>(true)?.ClassName ?? t.Name;
		}

		public static void RegisterSubclass<T>() where T : ParseObject, new()
		{
			lock (subclasses) subclasses[NameOf(typeof(T))] = typeof(T);
		}

		internal static ParseObject Make(string className)
		{
			Type t;
			lock (subclasses)
				if (!subclasses.TryGetValue(className, out t)) t = className == "_User" ? typeof(ParseUser) : typeof(ParseObject);
			var obj = (ParseObject)Activator.CreateInstance(t);
			obj.ClassName = className;
			return obj;
		}

		protected T GetProperty<T>(string key) { return GetProperty(default(T), key); }

		protected T GetProperty<T>(T defaultValue, string key)
		{
			lock (ParseServer.Gate)
			{
				object v;
				if (!data.TryGetValue(key, out v) || v == null) return defaultValue;
				return (T)ParseServer.Decode(v, typeof(T));
			}
		}

		protected void SetProperty<T>(T value, string key)
		{
			lock (ParseServer.Gate) { data[key] = value; dirty.Add(key); increments.Remove(key); }
		}

		public void Increment(string key, long amount)
		{
			lock (ParseServer.Gate)
			{
				object v;
				data[key] = (data.TryGetValue(key, out v) && v != null ? Convert.ToInt64(v) : 0) + amount;
				dirty.Add(key);
				increments[key] = (increments.TryGetValue(key, out var n) ? n : 0) + amount;
			}
		}

		public Task SaveAsync()
		{
			// Saves at once through ParseServer.Run and hands back a finished task, where the SDK
			// saves over the network.
			return ParseServer.Run(() => { ParseServer.Save(this); return this; });
		}

		public Task<ParseObject> FetchAsync()
		{
			// A row that no longer exists faults the task with a plain Exception, not the SDK's
			// ParseException with an error code.
			return ParseServer.Run(() => { ParseServer.Load(this); return this; });
		}
	}
}
