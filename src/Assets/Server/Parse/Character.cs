/*
 * Parse object for class "Character": one character owned by a Player, with a type name, an
 * integer level and string ids for weapon, armor and skill. Each property reads and writes the
 * Parse field of the same name.
 */
using Parse;

namespace Server
{
	[ParseClassName("Character")]
	public class Character : ParseObject
	{
		public Character()
		{}

		/// <summary>
		/// owner links to a Player object, not to a name or id.
		/// </summary>
		[ParseFieldName("owner")]
		public Player owner
		{
			get { return GetProperty<Player>("owner"); }
			set { SetProperty<Player>(value, "owner"); }
		}

		[ParseFieldName("type")]
		public string type
		{
			get { return GetProperty<string>("type"); }
			set { SetProperty<string>(value, "type"); }
		}

		[ParseFieldName("level")]
		public int level
		{
			get { return GetProperty<int>("level"); }
			set { SetProperty<int>(value, "level"); }
		}

		/// <summary>
		/// weapon, armor and skill hold plain strings, not links to other objects.
		/// </summary>
		[ParseFieldName("weapon")]
		public string weapon
		{
			get { return GetProperty<string>("weapon"); }
			set { SetProperty<string>(value, "weapon"); }
		}

		[ParseFieldName("armor")]
		public string armor
		{
			get { return GetProperty<string>("armor"); }
			set { SetProperty<string>(value, "armor"); }
		}

		[ParseFieldName("skill")]
		public string skill
		{
			get { return GetProperty<string>("skill"); }
			set { SetProperty<string>(value, "skill"); }
		}
	}
}
