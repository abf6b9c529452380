// Stand-in for the UTNotifications plugin: local notifications are kept in `scheduled` (one per id) instead of handed
// to the device; cancelling removes them. The badge number is kept. There is no device to deliver notifications, so
// nothing raises the events for notifications received or tapped (a test raises them as the device would).
using System.Collections.Generic;

namespace UTNotifications
{
	public partial class ReceivedNotification
	{
		public string title, text, notificationProfile;
		public int id, triggerInSeconds;
		public IDictionary<string, string> userData;
	}

	public partial class Manager
	{
		static Manager instance_;
		public static Manager Instance { get { return instance_ ?? (instance_ = new Manager()); } }

		public readonly List<ReceivedNotification> scheduled = new List<ReceivedNotification>();
		public delegate void OnNotificationsReceivedHandler(IList<ReceivedNotification> receivedNotifications);
		public delegate void OnNotificationClickHandler(ReceivedNotification notification);
#pragma warning disable CS0067	// raised by the device only
		public event OnNotificationsReceivedHandler OnNotificationsReceived;
		public event OnNotificationClickHandler OnNotificationClicked;
#pragma warning restore CS0067
		int badge_;

		/// <summary>
		/// Ignores its arguments and always reports success, where the plugin can fail on an
		/// unsupported device.
		/// </summary>
		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false) { return true; }
		public int GetBadge() { return badge_; }
		public void SetBadge(int badgeNumber) { badge_ = badgeNumber; }

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null)
		{
			CancelNotification(id);
			scheduled.Add(new ReceivedNotification { triggerInSeconds = triggerInSeconds, title = title, text = text, id = id, userData = userData, notificationProfile = notificationProfile });
		}

		public void CancelNotification(int id) { scheduled.RemoveAll(n => n.id == id); }
	}
}
