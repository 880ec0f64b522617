/*
 * A Button whose OnClick ignores clicks that arrive while an earlier click's handlers are still
 * running, tracked by one flag set around the base call.
 */
using System;
using System.Windows.Forms;

namespace PribeTix
{
    /// <summary>
    /// ダブルクリック防止ボタン
    /// 前回のClick処理中に届いたクリックは破棄する
    /// </summary>
    public class DoubleClickPreventionButton : Button
    {
        private bool m_Clicking = false;

        /// <summary>
        /// Click処理
        /// </summary>
        /// <param name="e">イベントパラメタ</param>
        protected override void OnClick(EventArgs e)
        {
            // Clicks dispatched re-entrantly, such as by DoEvents below, return here without
            // raising Click.
            if (m_Clicking)
                return;

            m_Clicking = true;
            try
            {
                base.OnClick(e);
                // 処理中に溜まったクリックをここで読み捨てる
                Application.DoEvents();
            }
            finally
            {
                // Cleared in finally so a throwing handler does not leave the button ignoring all
                // later clicks.
                m_Clicking = false;
            }
        }
    }
}
