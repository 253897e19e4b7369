/*
 * A modal dialog for a new tab that asks for a name, a kind and a grid of screens, each side from
 * 1 to 4. After an OK result the caller reads the answers from TabName, TabType, WidthNum and
 * HeightNum. The kind is looked up by combo index in TabTypes, so the item order in the
 * constructor must match that array. For example, index 2 gives PayPayFurima_Search.
 */
using WatchBrowser.Model;

namespace Common.Window
{
    /// <summary>
    /// タブの追加画面
    /// </summary>
    public partial class CreateTab : Form
    {
        /// <summary>
        /// タブの種類（コンボボックスの並び順に対応）
        /// </summary>
        private static readonly EnmTabType[] TabTypes =
        {
            EnmTabType.Mercari_Search,
            EnmTabType.Mercari_Follow,
            EnmTabType.PayPayFurima_Search,
            EnmTabType.Rakuma_Search,
            EnmTabType.Update_Check,
        };

        /// <summary>
        /// タブ名
        /// </summary>
        public string TabName => txtTabName.Text;

        /// <summary>
        /// タブの種類
        /// </summary>
        public EnmTabType TabType => TabTypes[cmbTabType.SelectedIndex];

        /// <summary>
        /// 横に並べる画面の数
        /// </summary>
        public int WidthNum => (int)numWidthNum.Value;

        /// <summary>
        /// 縦に並べる画面の数
        /// </summary>
        public int HeightNum => (int)numHeightNum.Value;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CreateTab()
        {
            InitializeComponent();

            // コンボの初期化（TabTypesと同じ順番）
            cmbTabType.Items.AddRange(new object[] {
                TabTypeName.MercariSearch,
                TabTypeName.MercariFollow,
                TabTypeName.PayPayFurimaSearch,
                TabTypeName.RakumaSearch,
                TabTypeName.UpdateCheck });
            // Preselecting the first item keeps SelectedIndex from being -1. With -1, TabType
            // would index outside TabTypes.
            cmbTabType.SelectedIndex = 0;
        }

        /// <summary>
        /// OKボタン時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object? sender, EventArgs e)
        {
            // タブ名が空の場合は画面を閉じない
            if (txtTabName.Text.Trim() == "")
            {
                // The name is checked after trimming, so a name of only spaces is refused as well.
                MessageBox.Show("タブ名を入力してください。");
                // Returning leaves the dialog open and DialogResult unset, so the user can correct
                // the name.
                return;
            }

            // A name that passes keeps its surrounding spaces, because TabName returns the raw
            // text.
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
            // The caller tells this result apart from OK and ignores the property values.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
