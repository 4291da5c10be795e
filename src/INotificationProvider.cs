/*
 * Builds and returns a list of NotificationController notifications.
 */
using System.Collections.Generic;

public interface INotificationProvider
{
	List<NotificationController.Notification> CreateNotifications();
}
