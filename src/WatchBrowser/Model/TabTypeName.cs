/*
 * Fixed Japanese display labels: three search-result views, one follow view and a site update
 * check.
 */
namespace WatchBrowser.Model
{
    public class TabTypeName
    {
        public const string MercariSearch = "メルカリ（検索結果）";
        public const string MercariFollow = "メルカリ（フォロー）";

        public const string PayPayFurimaSearch = "Yahooフリマ（検索結果）";
        public const string RakumaSearch = "ラクマ（検索結果）";

        public const string UpdateCheck = "サイト更新チェック";
    }
}
