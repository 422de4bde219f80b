/*
 * A chat window tied to one contact through m_FriedCarte. The caller sets m_FriedCarte before the
 * window loads, since Loaded and OnClosed both read it.
 */
using System;
using System.Windows;
using Solredex.CC.MainModel;

namespace Solredex.CC.ChatWindow
{
    /// <summary>
    /// 与一个联系人的对话窗口
    /// </summary>
    public partial class ChatToolWindow : Window
    {
        public FriedCarte m_FriedCarte;

        public ChatToolWindow()
        {
            InitializeComponent();
            Loaded += (sender, e) => Title = string.Format("与 {0}({1}) 对话", m_FriedCarte.RealName, m_FriedCarte.UserAccount);
        }

        /// <summary>
        /// 显示一条消息
        /// </summary>
        public string ShowMessage
        {
            set { listBox_Message.Items.Add(value); }
        }

        protected override void OnClosed(EventArgs e)
        {
            // Clears the contact's back-reference so that it no longer points to a closed window.
            m_FriedCarte.ChatWindow = null;
            base.OnClosed(e);
        }
    }
}
