using System.Collections;
using System.Collections.Generic;

// 팝업에 넘기는 값 묶음: new Metadata { {"title", ...}, ... }. 없는 키는 null.
public class Metadata : IEnumerable {
	Dictionary<string, object> values_ = new Dictionary<string, object>();

	public void Add(string key, object value) {
		values_[key] = value;
	}

	public object this[string key] {
		get {
			object value;
			values_.TryGetValue(key, out value);
			return value;
		}
	}

	public IEnumerator GetEnumerator() {
		return values_.GetEnumerator();
	}
}
