namespace WatchBrowser.Model
{
    /// <summary>
    /// Values are explicit; keep them stable when adding states.
    /// </summary>
    public enum EnmWebStatus
    {
        /// <summary>
        /// 未初期化
        /// </summary>
        NoInialize = 0,
        /// <summary>
        /// 復元開始
        /// </summary>
        Restoreing = 1,
        /// <summary>
        /// 検索休止中
        /// </summary>
        Idle = 2,
        /// <summary>
        /// 次回待ち
        /// </summary>
        WatchEndWaiting = 3,
        /// <summary>
        /// 監視終了
        /// </summary>
        WatchEnd = 4,
    }
}
