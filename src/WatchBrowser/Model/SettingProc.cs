/*
 * Settings holders with defaults: toast and sound notices off, SubWindow false by default, a list
 * limit of 100, and an empty license mail rather than null.
 */
namespace WatchBrowser.Model
{
    public class Notice
    {
        public Notice()
        {
            WindowsToast = false;
            Sound = false;
        }
        public bool WindowsToast { get; set; }
        public bool Sound { get; set; }
        public bool SubWindow { get; set; }
    }

    public class WatchList
    {
        public WatchList()
        {
            ListMax = 100;
        }
        public int ListMax { get; set; }
    }


    public class License
    {
        public License()
        {
            Mail = "";
        }
        public string Mail { get; set; }
    }
}
