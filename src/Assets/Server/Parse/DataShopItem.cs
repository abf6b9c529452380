/*
 * Parse object for class "DataShopItem": a data id, a name, an integer price and two integer
 * counts. Each property maps to the Parse field of the same name.
 */
using Parse;

namespace Server
{
	[ParseClassName("DataShopItem")]
	public class DataShopItem : ParseObject
	{
		public DataShopItem()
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

		/// <summary>
		/// countRevive and countTime are separate integer fields stored next to price.
		/// </summary>
		[ParseFieldName("countRevive")]
		public int countRevive
		{
			get { return GetProperty<int>("countRevive"); }
			set { SetProperty<int>(value, "countRevive"); }
		}

		[ParseFieldName("countTime")]
		public int countTime
		{
			get { return GetProperty<int>("countTime"); }
			set { SetProperty<int>(value, "countTime"); }
		}
	}
}
