/*
 * Parse object for class "DataFuncItem": a data id, a name and an integer price, each kept under
 * the Parse field of the same name.
 */
using Parse;

namespace Server
{
	[ParseClassName("DataFuncItem")]
	public class DataFuncItem : ParseObject
	{
		public DataFuncItem()
		{}

		[ParseFieldName("dataId")]
		public string dataId
		{
			get { return GetProperty<string>("dataId"); }
			set { SetProperty<string>(value, "dataId"); }
		}

		[ParseFieldName("name")]
		public string name
		{
			get { return GetProperty<string>("name"); }
			set { SetProperty<string>(value, "name"); }
		}

		[ParseFieldName("price")]
		public int price
		{
			get { return GetProperty<int>("price"); }
			set { SetProperty<int>(value, "price"); }
		}
	}
}
