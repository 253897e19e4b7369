/*
 * Four time units, from seconds to days, for choosing watch timing.
 */
namespace WatchBrowser.Model
{
    public enum EnmWatchTimingKind
    {
        Second,
        Minute,
        Hour,
        Day,
    }
}
