/*
 * Plain response holders that carry server results to event listeners. Each list-wrapping type
 * copies the given sequence into a new List when constructed, and Function pairs a name with a
 * count.
 */
using System.Collections;
using System.Collections.Generic;

namespace Server.Response
{
	public class Connect
	{
		public string logKey;
		public List<Notice> notices = new List<Notice>();
	}

	public class StageInfo
	{
		/// <summary>
		/// Stays empty when there is no user or the query fails; otherwise it holds up to six
		/// scores.
		/// </summary>
		public List<Score> scores = new List<Score>();
	}

	public class MailGet
	{
		public List<Mail> mails;
		public MailGet(IEnumerable<Mail> _mails) { mails = new List<Mail>(_mails); }
	}

	public class RewardGet
	{
		public List<Reward> rewards;
		public RewardGet(IEnumerable<Reward> _rewards) { rewards = new List<Reward>(_rewards); }
	}

	public class AchieveGet
	{
		public List<Achieve> achieves;
		public AchieveGet(IEnumerable<Achieve> _achieves) { achieves = new List<Achieve>(_achieves); }
	}

	public class NoticeGet
	{
		public List<Notice> notices;
		public NoticeGet(IEnumerable<Notice> _notices) { notices = new List<Notice>(_notices); }
	}

	public class SyncScore
	{
		public List<Score> scores;
		public SyncScore(IEnumerable<Score> _scores) { scores = new List<Score>(_scores); }
	}

	public class SyncCharacter
	{
		public List<Character> characters;
		public SyncCharacter(IEnumerable<Character> _characters) { characters = new List<Character>(_characters); }
	}

    public class Function
    {
        public string function;
        public int count;

        public Function() { }
        /// <summary>
        /// The parameterless constructor leaves function null and count zero.
        /// </summary>
        public Function(string _function, int _count)
        {
            function = _function;
            count = _count;
        }
    }
}
