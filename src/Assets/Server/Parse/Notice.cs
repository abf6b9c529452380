/*
 * Parse object for class "Notice" whose title and contents are dictionaries keyed by language
 * code. getTitle and getContents pick one language's text through getText.
 */
using System.Collections.Generic;
using Parse;

namespace Server
{
	[ParseClassName("Notice")]
	public class Notice : ParseObject
	{
		public Notice()
		{}

		[ParseFieldName("title")]
		public IDictionary<string, object> title
		{
			get { return GetProperty<IDictionary<string, object>>("title"); }
			set { SetProperty<IDictionary<string, object>>(value, "title"); }
		}

		[ParseFieldName("contents")]
		public IDictionary<string, object> contents
		{
			get { return GetProperty<IDictionary<string, object>>("contents"); }
			set { SetProperty<IDictionary<string, object>>(value, "contents"); }
		}

		// lang: EnumClass.EnumLanguageCode 이름 (eng, kor, ...)
		public string getTitle(string lang)
		{
			return getText(title, lang);
		}

		public string getContents(string lang)
		{
			return getText(contents, lang);
		}

		/// <summary>
		/// Returns an empty string when the dictionary is null, the key is missing or its value is
		/// null. Otherwise it returns the value's ToString; for example, {"eng": "Hi"} with "eng"
		/// gives "Hi".
		/// </summary>
		static string getText(IDictionary<string, object> texts, string lang)
		{
			object text;
			if (texts == null || !texts.TryGetValue(lang, out text) || text == null)
				return string.Empty;
			return text.ToString();
		}
	}
}
