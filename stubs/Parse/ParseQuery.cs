// Stands in for the Parse SDK's ParseQuery<T>: the constraints the game uses, answered from ParseServer's rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseQuery<T> where T : ParseObject
	{
		readonly string className = ParseObject.NameOf(typeof(T));
		readonly List<Func<Dictionary<string, object>, bool>> wheres = new List<Func<Dictionary<string, object>, bool>>();
		readonly List<string> includes = new List<string>();
		string orderKey;
		int limit = -1;

		/// <summary>
		/// Changes and returns this query, whereas Parse's queries are immutable and each
		/// constraint returns a new one.
		/// </summary>
		public ParseQuery<T> WhereEqualTo(string key, object value)
		{
			wheres.Add(r => ParseServer.Same(r.GetValueOrDefault(key), value));
			return this;
		}

		public ParseQuery<T> WhereContainedIn<TIn>(string key, IEnumerable<TIn> values)
		{
			var list = values.ToList();
			wheres.Add(r => list.Any(v => ParseServer.Same(r.GetValueOrDefault(key), v)));
			return this;
		}

		public ParseQuery<T> Include(string key) { includes.Add(key); return this; }
		public ParseQuery<T> OrderByDescending(string key) { orderKey = key; return this; }
		public ParseQuery<T> Limit(int count) { limit = count; return this; }

		public Task<IEnumerable<T>> FindAsync() { return ParseServer.Run(Find); }

		public Task<T> FirstAsync()
		{
			return ParseServer.Run(() => {
				limit = 1;
				var found = Find().FirstOrDefault();
				// Parse throws a ParseException with code ObjectNotFound; this throws a plain
				// Exception.
				if (found == null) throw new Exception("No results matched the query.");
				return found;
			});
		}

		public Task<T> FirstOrDefaultAsync() { limit = 1; return ParseServer.Run(() => Find().FirstOrDefault()); }

		IEnumerable<T> Find()
		{
			IEnumerable<Dictionary<string, object>> rows = ParseServer.Rows(className).Where(r => wheres.All(w => w(r)));
			if (orderKey != null) rows = rows.OrderByDescending(r => r.GetValueOrDefault(orderKey), ParseServer.ValueOrder);
			if (limit >= 0) rows = rows.Take(limit);
			var list = new List<T>();
			foreach (var row in rows)
			{
				var obj = (T)ParseServer.Live((string)row["objectId"], className);
				ParseServer.Load(obj);
				foreach (var key in includes)
					if (row.GetValueOrDefault(key) is ParseServer.Pointer p) ParseServer.Load(ParseServer.Live(p.ObjectId, p.ClassName));
				list.Add(obj);
			}
			return list;
		}
	}
}
