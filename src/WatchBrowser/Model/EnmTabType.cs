namespace WatchBrowser.Model
{
    /// <summary>
    /// Values are explicit and 2 is unused; keep existing numbers unchanged, since a stored tab
    /// type maps back by value.
    /// </summary>
    public enum EnmTabType
    {
        /// <summary>
        /// メルカリ検索
        /// </summary>
        Mercari_Search = 0,
        /// <summary>
        /// メルカリフォロー
        /// </summary>
        Mercari_Follow = 1,

        /// <summary>
        /// ペイぺ
        /// </summary>
        PayPayFurima_Search = 3,

        /// <summary>
        /// 楽天ラクマ
        /// </summary>
        Rakuma_Search = 4,
        /// <summary>
        /// 更新チェック
        /// </summary>
        Update_Check = 5,
    }
}
