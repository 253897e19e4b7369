/*
 * Watch settings for a third site's search-results page, sharing the other search variants'
 * fields: a newest-first flag, an optional price range, include and exclude title keywords, the
 * last item code found and an unserialized code list. Its static check accepts only URLs whose
 * path right after the host is s followed by a query.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace WatchBrowser.Model
{
    public class WatchInfo_RakumaSearch : BaseWatchInfo
    {
        public WatchInfo_RakumaSearch()
        {
            IsNewCheck = true;
            IsPriceCheck = false;
            // Price bounds 300 to 10000 are preset but inactive while IsPriceCheck is false;
            // keyword texts and LastItemCodeSpare start null.
            PriceMin = 300;
            PriceMax = 10000;

            IsTitleIncludeCheck = false;
            IsTitleExcluciveCheck = false;
        }

        //新着順チェックフラグ
        [JsonPropertyName("isNewCheck")]
        public bool IsNewCheck { get; set; }

        //価格指定
        [JsonPropertyName("isPriceCheck")]
        public bool IsPriceCheck { get; set; }

        [JsonPropertyName("priceMin")]
        public int PriceMin { get; set; }

        [JsonPropertyName("priceMax")]
        public int PriceMax { get; set; }


        //含むキーワードを指定
        [JsonPropertyName("isTitleIncludeCheck")]
        public bool IsTitleIncludeCheck { get; set; }

        [JsonPropertyName("titleIncludeText")]
        public string TitleIncludeText { get; set; }


        //含まないキーワードを指定
        [JsonPropertyName("isTitleExcluciveCheck")]
        public bool IsTitleExcluciveCheck { get; set; }

        [JsonPropertyName("titleExcluciveText")]
        public string TitleExcluciveText { get; set; }



        //最後に見つけた商品コード
        [JsonPropertyName("lastItemCode")]
        public string LastItemCode { get; set; }

        //商品コード
        [System.Text.Json.Serialization.JsonIgnore]
        public List<string> LastItemCodeSpare { get; set; }



        public static bool UrlIsValidCheck(string url)
        {
            // Null or empty input returns false before the regex, which would throw on null.
            if ((url == null) || (url == ""))
            {
                return false;
            }

            // The question mark is escaped, so only the search page "s?..." matches.
            if (Regex.IsMatch(url, @"https://fril.jp/s\?.*") == false)
            {
                // A URL whose path after the host is search, or any other path not beginning with
                // s?, ends here.
                return false;
            }
            else
            {
                return true;
            }
        }



    }
}
