// Stands in for the Unbiased Time plugin: UnbiasedTime.Instance.Now() gives the device clock (DateTime.Now).
// Leaves out the native boot-time clock that resists clock changes, and its component and session handling.
using System;

public class UnbiasedTime
{
    private static readonly UnbiasedTime _instance = new UnbiasedTime();

    public static UnbiasedTime Instance
    {
        get { return _instance; }
    }

    public DateTime Now()
    {
        return DateTime.Now;
    }
}
