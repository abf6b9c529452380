/*
 * Maps the Parse "Score" class, one player's record for one stage. It holds the best score, a
 * total and attempt counts, and each property is backed by the Parse field of the same name.
 */
using UnityEngine;
using Parse;

namespace Server
{
	[ParseClassName("Score")]
    public class Score : ParseObject
	{
		public Score()
		{}

		[ParseFieldName("player")]
		public Player player
		{
			get { return GetProperty<Player>("player"); }
			set { SetProperty<Player>(value, "player"); }
		}

		[ParseFieldName("stage")]
		public int stage
		{
			get { return GetProperty<int>("stage"); }
			set { SetProperty<int>(value, "stage"); }
		}

		/// <summary>
		/// getStageInfo sorts by this field in descending order to pick the top six scores among
		/// the player and their friends.
		/// </summary>
		[ParseFieldName("scoreMax")]
		public int scoreMax
		{
			get { return GetProperty<int>("scoreMax"); }
			set { SetProperty<int>(value, "scoreMax"); }
		}

		[ParseFieldName("bestPlayId")]
		public string bestPlayId
		{
			get { return GetProperty<string>("bestPlayId"); }
			set { SetProperty<string>(value, "bestPlayId"); }
		}
		
		[ParseFieldName("scoreTotal")]
		public int scoreTotal
		{
			get { return GetProperty<int>("scoreTotal"); }
			set { SetProperty<int>(value, "scoreTotal"); }
		}

		[ParseFieldName("countTry")]
		public int countTry
		{
			get { return GetProperty<int>("countTry"); }
			set { SetProperty<int>(value, "countTry"); }
		}

		[ParseFieldName("countSuccess")]
		public int countSuccess
		{
			get { return GetProperty<int>("countSuccess"); }
			set { SetProperty<int>(value, "countSuccess"); }
		}

		[ParseFieldName("countTryFirstClear")]
		public int countTryFirstClear
		{
			get { return GetProperty<int>("countTryFirstClear"); }
			set { SetProperty<int>(value, "countTryFirstClear"); }
		}

		/// <summary>
		/// Stored like any other int; this class neither increments nor checks it.
		/// </summary>
		[ParseFieldName("revision")]
		public int revision
		{
			get { return GetProperty<int>("revision"); }
			set { SetProperty<int>(value, "revision"); }
		}
    }
}
