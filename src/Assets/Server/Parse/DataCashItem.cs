/*
 * Parse object for class "DataCashItem": a data id, an integer count and a display title, each
 * kept under the field of the same name.
 */
using Parse;

namespace Server
{
	[ParseClassName("DataCashItem")]
	public class DataCashItem : ParseObject
	{
		public DataCashItem()
		{}

		[ParseFieldName("dataId")]
		public string dataId
		{
			get { return GetProperty<string>("dataId"); }
			set { SetProperty<string>(value, "dataId"); }
		}

		/// <summary>
		/// count is an integer field, so only whole amounts are kept.
		/// </summary>
		[ParseFieldName("count")]
		public int count
		{
			get { return GetProperty<int>("count"); }
			set { SetProperty<int>(value, "count"); }
		}

		[ParseFieldName("displayTitle")]
		public string displayTitle
		{
			get { return GetProperty<string>("displayTitle"); }
			set { SetProperty<string>(value, "displayTitle"); }
		}
	}
}
