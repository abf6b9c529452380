// Stands in for the game's Parse server, storage side: rows by class kept in memory, one live client object per
// objectId, pointers between rows. Host and tests seed and inspect rows here (Reset, Add, Set, Find). Opened on a file
// (Open), the rows are read from it and written back after every request, as a server keeps its data between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Parse
{
	public static class ParseServer
	{
		public sealed record Pointer(string ClassName, string ObjectId);

		internal static readonly object Gate = new object();
		static readonly Dictionary<string, List<Dictionary<string, object>>> classes = new Dictionary<string, List<Dictionary<string, object>>>();
		static readonly Dictionary<string, Dictionary<string, object>> byId = new Dictionary<string, Dictionary<string, object>>();
		static readonly Dictionary<string, ParseObject> live = new Dictionary<string, ParseObject>();
		static int seq;

		public static void Reset()
		{
			lock (Gate) { classes.Clear(); byId.Clear(); live.Clear(); seq = 0; file = null; ParseUser.CurrentUser = null; }
		}

		// a row of className; values may be ParseObjects or Pointers (stored as Pointers); returns its objectId
		public static string Add(string className, IDictionary<string, object> fields)
		{
			lock (Gate)
			{
				var now = DateTime.UtcNow;
				// Ids run obj1, obj2 and so on in order of creation, unlike Parse Server's random
				// ten-character ids; Open lifts seq past the ids read from its file so new ones
				// don't repeat them.
				var id = "obj" + ++seq;
				var row = new Dictionary<string, object> { { "objectId", id }, { "createdAt", now }, { "updatedAt", now } };
				if (!classes.TryGetValue(className, out var list)) classes[className] = list = new List<Dictionary<string, object>>();
				list.Add(row);
				byId[id] = row;
				Set(id, fields);
				return id;
			}
		}

		public static void Set(string objectId, IDictionary<string, object> fields)
		{
			lock (Gate)
			{
				var row = byId[objectId];
				foreach (var kv in fields) row[kv.Key] = Encode(kv.Value);
				row["updatedAt"] = DateTime.UtcNow;
			}
		}

		// copies of the rows of className (with objectId, createdAt; pointers as Pointer)
		public static List<Dictionary<string, object>> Find(string className, Func<IDictionary<string, object>, bool> where = null)
		{
			lock (Gate) return Rows(className).Where(r => where == null || where(r)).Select(r => new Dictionary<string, object>(r)).ToList();
		}

		internal static List<Dictionary<string, object>> Rows(string className)
		{
			return classes.TryGetValue(className, out var list) ? list : new List<Dictionary<string, object>>();
		}

		internal static Dictionary<string, object> Row(string objectId) { return objectId != null ? byId.GetValueOrDefault(objectId) : null; }

		internal static Dictionary<string, object> FirstRow(string className, Func<Dictionary<string, object>, bool> where)
		{
			return Rows(className).FirstOrDefault(where);
		}

		internal static Task<T> Run<T>(Func<T> work)
		{
			lock (Gate)
			{
				// The work runs at once on the calling thread while Gate is held, so the returned
				// task is already complete or faulted, unlike the SDK's asynchronous network
				// calls; an opened file is rewritten whether the work succeeded or threw.
				try { return Task.FromResult(work()); }
				catch (Exception e) { return Task.FromException<T>(e); }
				finally { if (file != null) File.WriteAllText(file, new JObject(classes.Select(c => new JProperty(c.Key, ToJson(c.Value)))).ToString()); }
			}
		}

		// Keeps the rows in this file from now on, reading those it holds; false when there is no such file yet. The file is
		// {"<class>": [row, ...]}, a row's values as JSON, a pointer {"__type": "Pointer", "className", "objectId"} and a date
		// {"__type": "Date", "iso"}, as Parse's REST API writes them.
		public static bool Open(string path)
		{
			lock (Gate)
			{
				file = path;
				if (!File.Exists(path)) return false;
				foreach (var table in ((JObject)JToken.ReadFrom(new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None })).Properties())
					foreach (var row in table.Value.Select(r => (Dictionary<string, object>)FromJson(r)))
					{
						if (!classes.TryGetValue(table.Name, out var list)) classes[table.Name] = list = new List<Dictionary<string, object>>();
						list.Add(row);
						var id = (string)row["objectId"];
						byId[id] = row;
						if (id.StartsWith("obj") && int.TryParse(id.Substring(3), out var n)) seq = Math.Max(seq, n);
					}
				return true;
			}
		}
		static string file;

		static JToken ToJson(object v)
		{
			if (v is Pointer p) return new JObject { { "__type", "Pointer" }, { "className", p.ClassName }, { "objectId", p.ObjectId } };
			if (v is DateTime d) return new JObject { { "__type", "Date" }, { "iso", d.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture) } };
			if (v is JToken j) return j;
			if (v is IDictionary<string, object> m) return new JObject(m.Select(kv => new JProperty(kv.Key, ToJson(kv.Value))));
			if (v is IEnumerable e && !(v is string)) return new JArray(e.Cast<object>().Select(ToJson));
			return new JValue(v);
		}

		static object FromJson(JToken j)
		{
			if (j is JObject o)
			{
				if ((string)o["__type"] == "Pointer") return new Pointer((string)o["className"], (string)o["objectId"]);
				if ((string)o["__type"] == "Date") return DateTime.Parse((string)o["iso"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
				return o.Properties().ToDictionary(x => x.Name, x => FromJson(x.Value));
			}
			return j is JArray a ? a.Select(FromJson).ToList() : ((JValue)j).Value;
		}

		internal static ParseObject Live(string objectId, string className)
		{
			if (live.TryGetValue(objectId, out var obj)) return obj;
			obj = ParseObject.Make(className);
			obj.ObjectId = objectId;
			live[objectId] = obj;
			if (byId.ContainsKey(objectId)) Load(obj);
			return obj;
		}

		internal static void Load(ParseObject obj)
		{
			var row = Row(obj.ObjectId) ?? throw new Exception("Object not found.");
			obj.data.Clear();
			foreach (var kv in row)
				if (kv.Key != "objectId" && kv.Key != "createdAt" && kv.Key != "updatedAt" && kv.Key != "password") obj.data[kv.Key] = kv.Value;
			obj.CreatedAt = Convert.ToDateTime(row["createdAt"], CultureInfo.InvariantCulture);
			obj.dirty.Clear();
			obj.increments.Clear();
		}

		internal static void Save(ParseObject obj)
		{
			IEnumerable<string> keys = obj.dirty;
			if (obj.ObjectId == null)
			{
				obj.ObjectId = Add(obj.ClassName, new Dictionary<string, object>());
				obj.CreatedAt = (DateTime)byId[obj.ObjectId]["createdAt"];
				live[obj.ObjectId] = obj;
				keys = obj.data.Keys;
			}
			var row = Row(obj.ObjectId) ?? throw new Exception("Object not found.");
			foreach (var key in keys.ToList())
			{
				if (obj.increments.TryGetValue(key, out var inc))
					obj.data[key] = row[key] = (row.TryGetValue(key, out var v) && v != null ? Convert.ToInt64(v) : 0) + inc;
				else
					row[key] = Encode(obj.data[key]);
			}
			row["updatedAt"] = DateTime.UtcNow;
			obj.dirty.Clear();
			obj.increments.Clear();
		}

		static object Encode(object value)
		{
			if (value is Enum) return Convert.ToInt32(value);
			if (!(value is ParseObject po)) return value;
			if (po.ObjectId == null) Save(po);
			return new Pointer(po.ClassName, po.ObjectId);
		}

		internal static object Decode(object value, Type type)
		{
			if (value is Pointer p) value = Live(p.ObjectId, p.ClassName);
			if (type.IsInstanceOfType(value)) return value;
			var t = Nullable.GetUnderlyingType(type) ?? type;
			if (t.IsEnum) return value is string s ? Enum.Parse(t, s) : Enum.ToObject(t, Convert.ToInt64(value));
			return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
		}

		internal static bool Same(object stored, object wanted)
		{
			if (wanted is ParseObject po) wanted = po.ObjectId == null ? null : new Pointer(po.ClassName, po.ObjectId);
			if (IsNumber(stored) && IsNumber(wanted)) return Convert.ToDouble(stored) == Convert.ToDouble(wanted);
			return Equals(stored, wanted);
		}

		static bool IsNumber(object x) { return x is int || x is long || x is double || x is float || x is short || x is byte || x is decimal; }

		internal static readonly IComparer<object> ValueOrder = Comparer<object>.Create((x, y) =>
			x == null ? (y == null ? 0 : -1) : y == null ? 1
			: IsNumber(x) && IsNumber(y) ? Convert.ToDouble(x).CompareTo(Convert.ToDouble(y))
			: Comparer<object>.Default.Compare(x, y));
	}
}
