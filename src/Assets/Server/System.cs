/*
 * Keeps one scene component that joins a Parse backend with Facebook login and relays server
 * events to the game. The constructor records the instance, init creates a host GameObject when
 * none exists, Awake registers the Parse object subclasses, and Start begins Facebook
 * initialization, whose callback queues onServerInit. Callers on any thread enqueue events through
 * broadcast. Update drains that queue in the frame loop, sends each event by name to every root
 * GameObject, and then advances the friend list. The shop, function and cash item lists are
 * replaced as whole lists under a shared lock.
 */
using System;
using UnityEngine;
using Parse;
using Facebook.Unity;
using System.Collections.Generic;

namespace Server
{
	public sealed class System : MonoBehaviour {
		/// <summary>
		/// Set by the constructor, so the static accessors return the most recently constructed
		/// instance.
		/// </summary>
		private static volatile System        msInstance = null;

		private Data.Friends                mFriends;
		private object                      mLockData           = new object();
		private List<DataShopItem>          mDataShopItems      = new List<DataShopItem>();
		private List<DataCashItem>          mDataCashItems      = new List<DataCashItem>();
		private List<DataFuncItem>          mDataFuncItems      = new List<DataFuncItem>();

		private class EventData {
			public Event evt;
			public object[] datas;
			public EventData(Event _evt, params object[] _datas) { evt = _evt; datas = _datas; }
		}
		/// <summary>
		/// Filled by broadcast and emptied by Update, always under a lock on the queue itself.
		/// </summary>
		Queue<EventData>				  mEvents			  = new Queue<EventData>();

		public System() {
			msInstance = this;
			mFriends = new Data.Friends();
		}

		/// <summary>
		/// Returns early when an instance exists, so repeated calls add no second host object.
		/// </summary>
		public static void init() {
			if (msInstance != null)
				return;

			GameObject obj = new GameObject();
			obj.AddComponent<System>();
			
		}

		void Start() {
			FB.Init(onFacebookInit);
		}

		void Awake() {
			ParseObject.RegisterSubclass<User>();
			ParseObject.RegisterSubclass<Player>();
			ParseObject.RegisterSubclass<Friend>();
			ParseObject.RegisterSubclass<Character>();
			ParseObject.RegisterSubclass<Score>();
			ParseObject.RegisterSubclass<Mail>();
			ParseObject.RegisterSubclass<Reward>();
			ParseObject.RegisterSubclass<Achieve>();
			ParseObject.RegisterSubclass<Purchase>();
			ParseObject.RegisterSubclass<DataItem>();
			ParseObject.RegisterSubclass<DataRewardItem>();
			ParseObject.RegisterSubclass<DataShopItem>();
			ParseObject.RegisterSubclass<DataFuncItem>();
			ParseObject.RegisterSubclass<DataCashItem>();
			ParseObject.RegisterSubclass<LogConnect>();
			ParseObject.RegisterSubclass<LogPlay>();
			ParseObject.RegisterSubclass<LogItem>();
			ParseObject.RegisterSubclass<LogGameMoney>();
			ParseObject.RegisterSubclass<Notice>();
			ParseObject.RegisterSubclass<Difficulty>();
		}

		void Update() {
			lock(mEvents) {
				while(mEvents.Count > 0) {
					EventData	evtData = mEvents.Dequeue();

					GameObject[] gos = (GameObject[]) FindObjectsOfType(typeof(GameObject));
					foreach (GameObject go in gos) {
						try {
							// BroadcastMessage already walks children, so sending from root
							// objects reaches each object once. A handler's exception is logged,
							// and the remaining objects still get the event.
							if (go.transform.parent == null) {
								// A single datum is passed unwrapped so a receiver can declare its
								// own parameter type. Zero or several data arrive as the object
								// array.
								if (evtData.datas.Length == 1)
									go.BroadcastMessage(evtData.evt.ToString(), evtData.datas[0], SendMessageOptions.DontRequireReceiver);
								else
									go.BroadcastMessage(evtData.evt.ToString(), evtData.datas, SendMessageOptions.DontRequireReceiver);
							}
						} catch(Exception e) { Debug.LogException(e); }
					}			  
				}
			}

			mFriends.update();
		}

		void onFacebookInit() {
			FB.ActivateApp();
			broadcast(Event.onServerInit);
		}

		public bool isLoginned() {
			return (ParseUser.CurrentUser != null);
		}

		/// <summary>
		/// True when a Parse user is signed in but Facebook is not logged in, or when its user ID
		/// differs from the stored facebookId. False when there is no Parse user.
		/// </summary>
		public bool isRequiredConnect() {
			User user = currentUser;
			if (user == null)
				return false;

			if (FB.IsLoggedIn == false)
				return true;			

			var aToken = AccessToken.CurrentAccessToken;
			if (string.Compare(user.facebookId, aToken.UserId) != 0)
				return true;

			return false;
		}

		public User currentUser
		{
			get { return (User) ParseUser.CurrentUser; }
		}		

		public void broadcast(Event evt, params object[] datas) {
			lock(mEvents) {
				mEvents.Enqueue(new EventData(evt, datas));
			}
		}

		public void onLoginComplete() {
			if (FB.IsLoggedIn)
				Request.link();
		}

		public void onLinkFacebook() {
			mFriends.sync();
		}

		public void onFriendSyncNext() {
			mFriends.syncFacebookFriend();
		}

		/// <summary>
		/// Each overload copies the items into a new list and swaps the field, so a list already
		/// returned by a getter is left unchanged.
		/// </summary>
		public void updateData(IEnumerable<DataShopItem> items) {
			lock (mLockData)
			{
				mDataShopItems = new List<DataShopItem>(items);
			}
		}

		public void updateData(IEnumerable<DataFuncItem> items) {
			lock (mLockData)
			{
				mDataFuncItems = new List<DataFuncItem>(items);
			}
		}

		public void updateData(IEnumerable<DataCashItem> items) {
			lock (mLockData)
			{
				mDataCashItems = new List<DataCashItem>(items);
			}
		}

		public static Data.Friends friends { get { return msInstance.mFriends; } }

		public List<DataShopItem> shopItems
		{
			get
			{
				// The lock covers only the read of the field, and the caller receives the stored
				// list itself.
				lock (mLockData)
				{
					return mDataShopItems;
				}
			}
		}

		public List<DataFuncItem> funcItems
		{
			get
			{
				lock (mLockData)
				{
					return mDataFuncItems;
				}
			}
		}

		public List<DataCashItem> cashItems
		{
			get
			{
				lock (mLockData)
				{
					return mDataCashItems;
				}
			}
		}

		/// <summary>
		/// Null until a System component has been constructed.
		/// </summary>
		public static Server.System inst { get { return msInstance; } }
	}
}
