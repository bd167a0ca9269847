/*
 * Reports whether the app is in the foreground by checking a fixed list of static trackers, which
 * activities such as Splash set on resume and clear on pause.
 */
namespace com.lanvoto.app.Activities
{
  using System.Linq;

  public static class ActivityTrackers
  {
    private static readonly ActivityTracker[] Trackers;

    static ActivityTrackers()
    {
      Trackers = new[]
      {
        Apply.Tracker,
        Candidate.Tracker,
        Disconnected.Tracker,
        FilePicker.Tracker,
        JobBasket.Tracker,
        JobDetail.Tracker,
        Search.Tracker,
        Splash.Tracker,
        Splash_ViewJob.Tracker,
        Splash_ApplyJob.Tracker,
      };
    }

    public static bool AppIsActive()
    {
      // Returns false when no tracker is set, for example between one activity pausing and the
      // next one resuming.
      return Trackers.Any((a) => a.IsActive);
    }
  }
}
