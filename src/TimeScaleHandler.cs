/*
 * Reference-counts pause requests: time freezes on the first stop and resumes only once every stop
 * has been matched by a start.
 */
using UnityEngine;

public class TimeScaleHandler
{
  static int requestedPauses = 0;
  
  public static bool IsPaused()
  {
    return requestedPauses > 0;
  }
  
  public static void RequestStop()
  {
    Time.timeScale = 0.0f;
    // A garbage collection is forced on every stop request.
    System.GC.Collect();
    requestedPauses++;
  }
  
  public static void RequestStart()
  {
    // Surplus starts are ignored: two stops then one start leave time paused, and the second start
    // restores scale 1.
    if(requestedPauses > 0)
    {
      requestedPauses--;
      if(requestedPauses == 0)
        Time.timeScale = 1.0f;
    }
  }
}
