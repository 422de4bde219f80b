/*
 * Holds the process-wide state shared between windows: the logged-in user, contact groups, cards,
 * tree items, unread messages and the tray icon. App.Application_Startup sets the user, fills the
 * group and card lists, and creates the tray icon and its timer before MainWindow opens.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Threading;
using Solredex.CC.MainModel;

namespace Solredex.CC.AppStaticHelper
{
    /// <summary>
    /// 程序运行时的全局数据，由 App 启动时填充
    /// </summary>
    public static class AppStaticData
    {
        /// <summary>
        /// 当前登录的用户
        /// </summary>
        public static UserInfoModel CurrentUserInfo;

        /// <summary>
        /// Holds the groups in the order App builds them: the null-ID friends group, the service's
        /// groups, then -1 and 0.
        /// </summary>
        public static List<CarteGroup> CurrentUserGroupList = new List<CarteGroup>();

        /// <summary>
        /// A flat list built from info.db at startup. The lookups in CarteOperatingHelper search
        /// CurrentCarteList, not this list.
        /// </summary>
        public static List<FriedCarte> CurrentFriedCarteList = new List<FriedCarte>();

        /// <summary>
        /// 各分组的名片，由 RelationshipPanelControl.LoadCards 填充
        /// </summary>
        public static List<KeyValuePair<int?, ObservableCollection<FriedCarte>>> CurrentCarteList =
            new List<KeyValuePair<int?, ObservableCollection<FriedCarte>>>();

        public static List<TreeViewItem> TreeViewItemList = new List<TreeViewItem>();

        /// <summary>
        /// 未读消息：用户账号，消息内容
        /// </summary>
        public static List<KeyValuePair<string, string>> UnreadMessageList = new List<KeyValuePair<string, string>>();

        public static System.Windows.Forms.NotifyIcon NotifyIcon;

        public static DispatcherTimer NotifyIconFlicker_Timer;

        /// <summary>
        /// 主窗口显示的 ContactsManagerTabControl
        /// </summary>
        public static object m_ContactsManagerTabControl;
    }
}
