using System;

namespace AlveTra.Utility
{
  /// <summary>
  /// Repeating timer: after Start it waits Delay milliseconds, then calls Elapsed every Interval
  /// milliseconds until Stop.
  /// </summary>
  public class Timer
  {
    System.Threading.Timer timer;

    public int Interval;
    public int Delay;
    public Action Elapsed;

    public Timer()
    {
    }

    public Timer(int interval)
    {
      Interval = interval;
    }

    public void Start()
    {
      Stop();
      timer = new System.Threading.Timer(_ => Elapsed?.Invoke(), null, Delay, Interval > 0 ? Interval : System.Threading.Timeout.Infinite);
    }

    public void Stop()
    {
      if (timer != null)
      {
        timer.Dispose();
        timer = null;
      }
    }
  }
}
