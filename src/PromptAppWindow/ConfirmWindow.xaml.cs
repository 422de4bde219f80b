/*
 * A yes/no dialog. When it is shown with ShowDialog, setting DialogResult from either button
 * closes it, with true only for btn_OK.
 */
using System.Windows;

namespace Solredex.CC.PromptAppWindow
{
    /// <summary>
    /// 确认对话框：确定返回 true，取消返回 false
    /// </summary>
    public partial class ConfirmWindow : Window
    {
        public ConfirmWindow()
        {
            InitializeComponent();
        }

        public void SetWarningText(string text)
        {
            txt_Message.Text = text;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = sender == btn_OK;
        }
    }
}
