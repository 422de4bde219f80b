/*
 * Reuses ConfirmWindow but hides the cancel button, so the only remaining button returns true.
 */
using System.Windows;

namespace Solredex.CC.PromptAppWindow
{
    /// <summary>
    /// 警告对话框：只有确定按钮
    /// </summary>
    public class WarningWindow : ConfirmWindow
    {
        public WarningWindow()
        {
            btn_Cancel.Visibility = Visibility.Collapsed;
        }
    }
}
