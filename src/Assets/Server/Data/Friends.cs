/*
 * Keeps the signed-in player's game friends, keyed by each friendee's linkId, and refreshes them
 * from Parse and Facebook. sync loads saved Friend rows into the map. syncFacebookFriend asks the
 * Graph API for friends and invitable friends, drops game friends who are no longer Facebook
 * friends, queues the rest, and links them one at a time through syncFBFriendOne. Async callbacks
 * only write the map and set a dirty flag; update later rebuilds the public list from the map.
 * Progress is reported through the onFriendSyncBegin, onFriendSyncNext and onFriendSyncComplete
 * broadcasts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;

namespace Server.Data
{
	public class Friends
	{
		/// <summary>
		/// This is a snapshot built by update, so it lags the map until update runs.
		/// </summary>
		public List<Friend> list { get { return mFriends; } }

		/// <summary>
		/// Every map change sets this flag so that update knows to rebuild the list.
		/// </summary>
		private bool mIsDirty = false;
		private Dictionary<string,Friend> mFriendMap = new Dictionary<string, Friend>();
		private List<Friend> mFriends = new List<Friend>();
		/// <summary>
		/// Facebook friends waiting to be checked against Parse. When both locks are needed, this
		/// queue is always locked before mFriendMap, as in onFriendList and syncFBFriendOne.
		/// </summary>
		private Queue<FBFriend> mFBFriends = new Queue<FBFriend>();

		public void update()
		{
			lock (mFriendMap)
			{
				if (mIsDirty)
				{
					// A new list is assigned instead of editing the old one, so a list already
					// handed out by the property does not change under its holder.
					mFriends = new List<Friend>(mFriendMap.Values);
					mIsDirty = false;
				}
			}
		}

		public void sync()
		{
			if (!Facebook.Unity.FB.IsLoggedIn) { return; }

			Player player = System.inst.currentUser.player;
			System.inst.broadcast(Event.onFriendSyncBegin);
            
			var query = new ParseQuery<Friend>().WhereEqualTo("owner", player).Include("friendee");
			query.FindAsync().ContinueWith(t =>
			{
				if (t.IsFaulted || t.IsCanceled)
				{ return; }
            
				IEnumerable<Friend> friends = t.Result;
				lock (mFriendMap)
				{
					foreach (Friend friend in friends)
					{ addFriend(friend); }

					mIsDirty = true;
				}
				System.inst.broadcast(Event.onFriendSyncNext);
			});
		}

		public void syncFacebookFriend()
		{
			Facebook.Unity.FB.API("/me/friends?limit=1000", Facebook.Unity.HttpMethod.GET, onFriendList);
			Facebook.Unity.FB.API("/me/invitable_friends?limit=1000", Facebook.Unity.HttpMethod.GET, onFacebookFriendInvitable);
		}

		private void onFriendList(Facebook.Unity.IGraphResult result)
		{
			IDictionary<string,object> responce = result.ResultDictionary;
			object data;
			if (responce != null && responce.TryGetValue("data", out data))
			{
				// 페이스북 유저 리스트를 큐에 등록
				lock (mFBFriends)
				lock (mFriendMap)
				{
					foreach (object friend in (List<object>)data )
					{ mFBFriends.Enqueue(new FBFriend(friend)); }

					// 게임에서 삭제된 친구 정리
					List<FBFriend> friends = new List<FBFriend>(mFBFriends);
					// This walks backwards over the last snapshot list, not the map, so entries
					// added since the last update are not checked here.
					for (int i=mFriends.Count-1; 0<=i; --i)
					{
						Friend friend = mFriends[i];
						FBFriend fbFriend = friends.Find(obj=>{return obj.id.Equals(friend.friendee.facebookId);} );
						if (fbFriend == null)
						{
							mFriendMap.Remove(friend.friendee.linkId);
							mIsDirty = true;
						}
					}
				}
			}

			// Runs even when the response has no data. With an empty queue and a current token, it
			// broadcasts onFriendSyncComplete.
			syncFBFriendOne();
		}

		private void onFacebookFriendInvitable(Facebook.Unity.IGraphResult result)
		{
			IDictionary<string,object> responce = result.ResultDictionary;
			object data;
			if (responce != null && responce.TryGetValue("data", out data))
			{
				foreach (object friend in (List<object>)data )
				{ Singleton<ServerManager>.instance.cFbFriends.Add(new FBFriend(friend)); }
			}
		}

		private void syncFBFriendOne()
		{
			Facebook.Unity.AccessToken token = Facebook.Unity.AccessToken.CurrentAccessToken;
			if (token == null)
			{
				return;
			}

			// 큐에서 꺼낸다
			FBFriend fbFriend = null;
			lock(mFBFriends)
			{
				do
				{
					if (mFBFriends.Count == 0)
					{
						System.inst.broadcast(Event.onFriendSyncComplete);
						return;
					}
					fbFriend = mFBFriends.Dequeue();
				} while (isGameFriendId(fbFriend.id));
			}

			// 친구가 게임에 등록되어 있는지 검사
			Player player = System.inst.currentUser.player;
			var query = new ParseQuery<Player>().WhereEqualTo("linkId", "fb://"+fbFriend.id);
			// Every outcome calls syncFBFriendOne again. The queue therefore drains one query at a
			// time until the empty-queue branch ends the chain.
			query.FirstOrDefaultAsync().ContinueWith(t =>
			{
				if (t.IsFaulted || t.IsCanceled)
				{
					// 다음 친구 동기화 처리
					syncFBFriendOne();
					return;
				}

				Player friendee = t.Result;
				if (friendee != null)
				{
					var friend = new Friend(player, friendee);
					friend.SaveAsync().ContinueWith(t2 =>
					{
						if (!t2.IsFaulted && !t2.IsCanceled)
						{ addFriend(friend); }

						// 다음 친구 동기화 처리
						syncFBFriendOne();
					});
				}
				else
				{
					// 다음 친구 동기화 처리
					syncFBFriendOne();
					return;
				}
			});
		}

		public void addFriend(Friend friend)
		{
			string key = friend.friendee.linkId;
			lock (mFriendMap)
			{
				if (mFriendMap.ContainsKey(key))
				{ mFriendMap[key] = friend; }
				else
				{ mFriendMap.Add(key, friend); }
				mIsDirty = true;
			}
		}

		public bool isGameFriendId(string friendFacebookId)
		{
			lock (mFriendMap)
			{
				return mFriendMap.ContainsKey("fb://"+friendFacebookId);
			}
		}

		public void unsync()
		{
			lock (mFBFriends)
			{ mFBFriends.Clear(); }
			lock (mFriendMap)
			{
				mFriends.Clear();
				mFriendMap.Clear();
				mIsDirty = false;
			}
		}
	}
}
