/*
 * Schedules local reminder notifications through UTNotifications while the app is in the
 * background, and cancels them when it returns. The Instance getter lazily binds the static
 * instance to the first object that reads it and initializes the notification manager once,
 * hooking the receive and click events that OnDestroy unhooks. Pausing or quitting runs
 * MakeScheduleNotification, which clears the three fixed IDs and then reschedules. It sets two
 * timed reminders, plus a third one hour before GameManager.FixedTerm when that time lies more
 * than a day ahead. Resuming cancels them, and clicking a notification opens the mailbox popup.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class NotificationManager : MonoBehaviour
{

    public static NotificationManager instance = null;
    /// <summary>
    /// Only the first read initializes: it stores this object and calls Initilaize. Later reads
    /// return that stored object even when it is read through another instance.
    /// </summary>
    public NotificationManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = this;
                instance.Initilaize();
            }
            return instance;
        }
    }

    /// <summary>
    /// Fixed notification IDs. Reusing them lets CancelScheduleNotification remove exactly these
    /// three scheduled entries before new ones are made.
    /// </summary>
    readonly int Id_ContectShort = 11;
    readonly int Id_ContectLong = 12;
    readonly int Id_Heart = 21;

    void Awake()
    {
        // Reading Instance here runs the one-time initialization, then clears any reminders still
        // pending from the previous session.
        Instance.CancelScheduleNotification();
    }

    public void Initilaize()
    {
        UTNotifications.Manager unManager = UTNotifications.Manager.Instance;
        // 시작 설정
        unManager.Initialize(true, 0, false);
        unManager.OnNotificationsReceived += onNotificationsReceived;
        unManager.OnNotificationClicked += onNotificationClicked;
    }

    void OnDestroy()
    {
        UTNotifications.Manager unManager = UTNotifications.Manager.Instance;
        unManager.OnNotificationsReceived -= onNotificationsReceived;
        unManager.OnNotificationClicked -= onNotificationClicked;
    }

    void onNotificationsReceived(System.Collections.Generic.IList<UTNotifications.ReceivedNotification> receivedNotifications)
    {
        UTNotifications.Manager unManager = UTNotifications.Manager.Instance;
        // 받은 noti 설정, 카운트 처리
        foreach (UTNotifications.ReceivedNotification aNotification in receivedNotifications)
        {
            // Raises the badge by one per received notification, so a batch of 3 adds 3 to the
            // current badge count.
            unManager.SetBadge(unManager.GetBadge() + 1);
        }
    }

    void onNotificationClicked(UTNotifications.ReceivedNotification receivedNotification)
    {
        // 눌러서 들어왔을때 호출
        Singleton<PopupManager>.instance.OpenMailbox();
    }

    /// <summary>
    /// Cancelling first keeps repeated pauses from stacking duplicate reminders under the same IDs.
    /// </summary>
    public void MakeScheduleNotification()
    {
        // 예약시 기존 예약 클리어
        CancelScheduleNotification();

        Dictionary<string, string> dic = new Dictionary<string, string>();
        // The same single-entry user-data dictionary is attached to every scheduled notification.
        dic.Add("user", "data");
        string title = string.Empty;
        title = Singleton<DataManager>.instance.GetVaule("Title_notag");
        // The push_msg_002 text is formatted with the number 30 in its {0} slot.
        string bodyMessage = string.Format(Singleton<DataManager>.instance.GetVaule("push_msg_002"), 30);
        TimeSpan intervalSpan = new TimeSpan(3, 00, 00, 00);    // 3일 뒤
        // TotalSeconds of 3 days is 259200, and that many seconds from now is the delay passed to
        // ScheduleNotification.
        UTNotifications.Manager.Instance.ScheduleNotification((int)intervalSpan.TotalSeconds, title, bodyMessage, Id_ContectShort, dic, "demo_notification_profile");

        bodyMessage = Singleton<DataManager>.instance.GetVaule("push_msg_003");
        // Seven days is 604800 seconds; title and user data are shared with the first reminder.
        intervalSpan = new TimeSpan(7, 00, 00, 00);    // 7일 뒤
        UTNotifications.Manager.Instance.ScheduleNotification((int)intervalSpan.TotalSeconds, title, bodyMessage, Id_ContectLong, dic, "demo_notification_profile");

        // 하트가 다 찼다는 것은 1시간 배송 아이템이 없다는 뜻이므로 체크가 필요하지 않다.
        if (Singleton<GameManager>.instance.FixedTerm - DateTime.Now.Ticks > TimeSpan.TicksPerDay)
        {
            bodyMessage = Singleton<DataManager>.instance.GetVaule("push_msg_001");
            // The delay is FixedTerm minus now minus one hour, all in ticks. For example, with
            // FixedTerm 48 hours ahead, the notification fires 47 hours from now. The check above
            // guarantees more than 24 hours remain, so the delay is never below 23 hours.
            intervalSpan = new TimeSpan(TimeSpan.FromTicks(Singleton<GameManager>.instance.FixedTerm - DateTime.Now.Ticks - new TimeSpan(0, 1, 0, 0).Ticks).Ticks);
            UTNotifications.Manager.Instance.ScheduleNotification((int)intervalSpan.TotalSeconds, title, bodyMessage, Id_Heart, dic, "demo_notification_profile");
        }
    }

    public void CancelScheduleNotification()
    {
        UTNotifications.Manager.Instance.CancelNotification(Id_ContectShort);
        UTNotifications.Manager.Instance.CancelNotification(Id_ContectLong);
        UTNotifications.Manager.Instance.CancelNotification(Id_Heart);
    }


    void OnApplicationQuit()
    {
        MakeScheduleNotification();
    }

    /// <summary>
    /// Going to background (true) schedules reminders; coming back (false) cancels them so none
    /// fire while the app is in use.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            MakeScheduleNotification();
        }
        else
        {
            CancelScheduleNotification();
        }
    }
}
