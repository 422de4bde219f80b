/*
 * A hover card that appears or disappears after a 400 ms delay. ShowDelay and HideDelay each stop
 * the other timer before starting their own. Moving quickly on and off an avatar therefore cancels
 * the pending action, and only the last request takes effect.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Solredex.CC.CarteHelper;
using Solredex.CC.MainModel;
using Solredex.CC.Protocols;

namespace Solredex.CC
{
    /// <summary>
    /// 鼠标停在头像上时显示的名片
    /// </summary>
    public partial class CardLayerWindow : Window
    {
        private readonly DispatcherTimer m_showTimer;

        private readonly DispatcherTimer m_hideTimer;

        public CardLayerWindow()
        {
            InitializeComponent();
            m_showTimer = CreateTimer(Show);
            m_hideTimer = CreateTimer(Hide);
        }

        private static DispatcherTimer CreateTimer(Action action)
        {
            // Each timer stops itself on its first tick, so its action runs once per Start.
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                action();
            };
            return timer;
        }

        /// <summary>
        /// 显示联系人的名字、账号与状态
        /// </summary>
        public void SetUserInfo(object userIdentity)
        {
            // Looks the contact up in CurrentCarteList by account string. The account is expected
            // to be present there when this is called.
            FriedCarte carte = CarteOperatingHelper.SearchCarte(Convert.ToString(userIdentity));
            txt_RealName.Text = carte.RealName;
            txt_UserAccount.Text = carte.UserAccount;
            // Any state other than OnLine, including Hidden, is shown as offline.
            txt_Status.Text = carte.Login_state == ActiveStatus.OnLine ? "在线" : "离线";
        }

        /// <summary>
        /// 延时显示
        /// </summary>
        public void ShowDelay()
        {
            m_hideTimer.Stop();
            m_showTimer.Start();
        }

        /// <summary>
        /// 延时隐藏
        /// </summary>
        public void HideDelay()
        {
            m_showTimer.Stop();
            m_hideTimer.Start();
        }
    }
}
