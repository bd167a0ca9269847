/*
 * Holds one settable flag, IsActive, with no logic of its own.
 */
namespace com.lanvoto.app.Activities
{
    public class ActivityTracker
    {
        public bool IsActive { get; set; }
    }
}
