/*
 * The base dialog for watch settings. Before ShowDialog the caller fills WatchInfoObject and
 * WatchInfoJson, and after an OK result it reads WatchInfoJson back. This class handles the stop
 * button and the cancel button. Stop clears IsWatch and serialises the object again under its
 * runtime type; cancel returns Cancel and changes nothing. UpdateWatchLabel shows the watching
 * state as red or gray text.
 */
using System.Text.Json;
using WatchBrowser.Model;

namespace WatchBrowser.UI.WatcherSettingForm
{
    /// <summary>
    /// 監視設定画面の基底画面
    /// 監視間隔・ライトロード・監視状態と、監視開始／監視停止／キャンセルボタンを持つ。
    /// 監視開始ボタンのクリック処理は継承先の画面で設定する。
    /// フォントは継承先のデザイナーの基準（Segoe UI 9pt）に合わせ、自動スケーリングは継承先の画面で行う。
    /// </summary>
    public partial class BaseWatcher : Form
    {
        /// <summary>
        /// 監視情報（ShowDialogの前に呼び出し元が設定し、OK時に呼び出し元が読み取る）
        /// </summary>
        public BaseWatchInfo? WatchInfoObject { get; set; }

        /// <summary>
        /// 監視情報のJSON文字列
        /// </summary>
        public string WatchInfoJson { get; set; } = "";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BaseWatcher()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 監視状態のラベルを更新する
        /// </summary>
        /// <param name="isWatch">監視中の場合はtrue</param>
        public void UpdateWatchLabel(bool isWatch)
        {
            // The label shows either watching in red or stopped in gray, and both branches set
            // both the text and the colour.
            if (isWatch)
            {
                lblWatchStatus.Text = "監視中";
                lblWatchStatus.ForeColor = Color.Red;
            }
            else
            {
                lblWatchStatus.Text = "停止中";
                lblWatchStatus.ForeColor = Color.Gray;
            }
        }

        /// <summary>
        /// 監視停止ボタン時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnWatchStop_Click(object? sender, EventArgs e)
        {
            // 監視フラグを落とし、継承先の型のままJSONに格納し直す
            if (WatchInfoObject != null)
            {
                // With no WatchInfoObject the JSON is left as it was, yet OK is still returned
                // below.
                WatchInfoObject.IsWatch = false;
                // Passing the runtime type writes the properties of the derived info class too.
                // With the static type BaseWatchInfo, only the base properties would be kept.
                WatchInfoJson = JsonSerializer.Serialize(WatchInfoObject, WatchInfoObject.GetType());
            }

            // OK tells the caller to read WatchInfoJson, which now holds the stopped state.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// キャンセルボタン時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object? sender, EventArgs e)
        {
            // The caller keeps its previous settings on Cancel and reads neither property.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
