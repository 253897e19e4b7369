/*
 * A TextBox that accepts only digit keystrokes and backspace, and exposes its text as an int
 * through Number. IME input and shortcuts such as paste are turned off in the constructor, which
 * leaves typed keys to the KeyPress filter.
 */
using System.Windows.Forms;

namespace Common.Control
{
    public class NumberTextBox : TextBox
    {
        //テキスト値int
        public int Number
        {
            get
            {
                // 空欄（バックスペースで消した場合）や int に収まらない桁数は 0 とする
                int.TryParse(Text, out int number);
                return number;
            }

            set
            {
                Text = value.ToString();
            }
        }
        public NumberTextBox()
        {
            // 日本語入力を無効化
            ImeMode = ImeMode.Disable;

            // ショートカット（貼り付け等）を無効化
            ShortcutsEnabled = false;

            KeyPress += new KeyPressEventHandler(this.NumberTextBox_KeyPress);
        }

        /// <summary>
        /// Only backspace and '0' to '9' get through, so a minus sign is rejected too. Typing
        /// cannot make Number negative, though the setter can still write a negative value into
        /// Text.
        /// </summary>
        private void NumberTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // バックスペースは入力を許可
            if (e.KeyChar == (char)Keys.Back)
            {
                return;
            }
            //数字以外か
            if (e.KeyChar < '0' || '9' < e.KeyChar)
            {
                //キーを無効
                e.Handled = true;
            }
        }

    }
}
