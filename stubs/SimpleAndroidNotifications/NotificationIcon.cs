// Stand-in for the Simple Android Notifications plug-in's icon enum (NotificationIcon).
namespace Assets.SimpleAndroidNotifications
{
    /// <summary>The notification's small icon; the game names none.</summary>
    public enum NotificationIcon
    {
    }
}
