/*
 * Groups the notice, watch-list and license settings, creating each with its defaults so none
 * starts null.
 */
namespace WatchBrowser.Model {
    internal class Setting {
        public Setting() {
            this.Notice = new Notice();
            this.WatchList = new WatchList();
            this.License = new License();
        }

        public Notice Notice { get; set; }
        public WatchList WatchList { get; set; }
        public License License { get; set; }


    }
}
