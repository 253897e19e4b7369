/*
 * Watch settings for a followed-user profile page. On top of the shared timing fields it adds a
 * newest-first flag, an optional price range, include and exclude title keywords, the last item
 * code found, an unserialized code list and the last followed URL, whose JSON key starts with a
 * capital letter unlike its siblings. A static check accepts only URLs matching the profile
 * pattern.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace WatchBrowser.Model
{
    public class WatchInfo_MercariFollow : BaseWatchInfo
    {
        public WatchInfo_MercariFollow()
        {
            IsNewCheck = true;
            IsPriceCheck = false;
            // Price bounds default to 300 and 10000 but stay inactive while IsPriceCheck is false;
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

        //最後に読み込んだフォローURL
        [JsonPropertyName("LastFollowUrl")]
        public string LastFollowUrl { get; set; }


        /// <summary>
        /// There is no null or empty guard: null makes Regex.IsMatch throw ArgumentNullException,
        /// while an empty string just fails to match and returns false.
        /// </summary>
        public static bool UrlIsValidCheck(string url)
        {
            if (Regex.IsMatch(url, @"https://jp.mercari.com/user/profile/.*") == false)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

    }
}
