/*
 * Update-check settings serialized to JSON under fixed property names: an on/off flag, whether the
 * check is for text appearing or disappearing, and the text itself.
 */
using System.Text.Json.Serialization;

namespace WatchBrowser.Model
{
    public class WatchInfo_UpdateCheck : BaseWatchInfo
    {
        public enum EnmUpdateCheckType
        {
            ShowText,
            HideText,
        }

        /// <summary>
        /// Labels for the two check types, ShowText and HideText.
        /// </summary>
        public const string CHECK_TYPE_SHOWTEXT = "以下のテキストが表示された場合";
        public const string CHECK_TYPE_HIDETEXT = "以下のテキストが消えた場合";

        [JsonPropertyName("isCheck")]
        public bool IsCheck { get; set; }
        [JsonPropertyName("checkType")]
        public EnmUpdateCheckType CheckType { get; set; }
        [JsonPropertyName("text1")]
        public string Text1 { get; set; }

        public WatchInfo_UpdateCheck()
        {
            this.IsCheck = false;
            this.CheckType = EnmUpdateCheckType.ShowText;
            // Starts empty rather than null.
            this.Text1 = "";
        }
    }
}
