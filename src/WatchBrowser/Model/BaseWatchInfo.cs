/*
 * Base of the per-site watch settings: whether watching is on, the next due time, an interval
 * value and unit, and a light-load flag, each bound to a fixed JSON key.
 */
using System;
using System.Text.Json.Serialization;

namespace WatchBrowser.Model
{
    public class BaseWatchInfo
    {
        public BaseWatchInfo()
        {
            // Every subtype starts at 3 minutes, because this constructor runs before the derived
            // one.
            WatchTimingVal = 3;
            WatchTimingKind = EnmWatchTimingKind.Minute;
        }


        [JsonPropertyName("isWatch")]
        public bool IsWatch { get; set; }

        //次回の監視の日時
        [JsonPropertyName("nextWatchTiming")]
        public DateTime NextWatchTiming { get; set; }

        //監視タイミングの数値
        [JsonPropertyName("watchTimingVal")]
        public int WatchTimingVal { get; set; }

        //監視タイミングの単位
        [JsonPropertyName("watchTimingKind")]
        public EnmWatchTimingKind WatchTimingKind { get; set; }

        //ライトロードオプション  画像読み込みを無効にして高速化する
        [JsonPropertyName("isLightLoad")]
        public bool IsLightLoad { get; set; }

    }
}
