/*
 * Runs at startup. It reads the login user ID from the first command-line argument and loads that
 * user and their friends through SearchUserService. It then fills the shared AppStaticData lists
 * before any window opens. The friends' cards and the user's own card are written into the local
 * info.db store. Every stored card except the user's own is then read back and turned into a
 * FriedCarte, so the contact list comes from the database and not only from the service reply. The
 * tray icon and its blink timer are created next, and MainWindow is shown last, after all shared
 * data is in place.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using Solredex.CC.AppStaticHelper;
using Solredex.CC.ContactsManagerControl.ContactsServer;
using Solredex.CC.DigitalHelper;
using Solredex.CC.MainModel;
using Solredex.CC.MainModel.Search;
using Solredex.CC.MainService;

namespace Solredex.CC
{
    /// <summary>
    /// App.xaml 的交互逻辑：登录用户，填充 AppStaticData，打开主窗口
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //登录用户：第一个参数，默认 1
            int userID = e.Args.Length > 0 ? DigitalConvert.ToInt(e.Args[0], 1) : 1;
            Properties["UserLoginInfoID"] = userID;
            // Trailing separators are trimmed so that appending @"\info.db" here and in MainWindow
            // gives a single backslash.
            Properties["DataBasePath"] = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');

            var service = new SearchUserService();
            SearchUserInfo user = service.SearchUserByID(userID);
            AppStaticData.CurrentUserInfo = (UserInfoModel)Generic.copyObject2Vo(user, new UserInfoModel());

            #region 分组
            // The fixed groups surround the user's own groups in this order: null for the default
            // friends group, then the service's groups, then -1 for strangers and 0 for the
            // blacklist.
            AppStaticData.CurrentUserGroupList.Add(new CarteGroup { GroupID = null, GroupName = "我的好友" });
            AppStaticData.CurrentUserGroupList.AddRange(service.GetUserGroupList(userID));
            AppStaticData.CurrentUserGroupList.Add(new CarteGroup { GroupID = -1, GroupName = "陌生人" });
            AppStaticData.CurrentUserGroupList.Add(new CarteGroup { GroupID = 0, GroupName = "黑名单" });
            #endregion

            #region 名片
            var dal = new UserInfoDAL(Properties["DataBasePath"] + @"\info.db");
            List<SearchUserInfo> friendList = service.GetFriendCardList(userID);
            // The user's own record is added after the friends so that it is cached in info.db as
            // well, where MainWindow's details view reads it by default.
            var userList = new List<SearchUserInfo>(friendList) { user };
            foreach (SearchUserInfo item in userList)
            {
                var carte = new CarteInfoModel
                {
                    CarteID = item.ID,
                    Carte = P2PHelper.GetBinaryFormatData(Generic.copyObject2Vo(item, new UserInfoModel()))
                };
                // Creates the row only when no row with this CarteID exists and updates it
                // otherwise, so a repeat launch doesn't insert a duplicate primary key.
                if (dal.GetModel(item.ID) == null)
                    dal.Create(carte);
                else
                    dal.Update(carte);
            }

            // Reads back every cached card except the user's own, including cards from earlier
            // runs whose owner is no longer in friendList. Those cards find no friend and so get a
            // null RemotePoint.
            foreach (CarteInfoModel carte in dal.GetListArray(" CarteID !='" + userID + "' "))
            {
                var model = (UserInfoModel)P2PHelper.RetrieveObject(carte.Carte);
                SearchUserInfo friend = friendList.Find(m => m.ID == model.ID);
                AppStaticData.CurrentFriedCarteList.Add(new FriedCarte
                {
                    AccountID = model.ID,
                    GroupID = model.GroupID,
                    UserAccount = model.USER_IDENTITY,
                    RealName = model.REAL_NAME,
                    Sex = model.SEX,
                    Login_state = model.Login_state,
                    RemotePoint = friend == null || string.IsNullOrEmpty(friend.Ip) ?
                        null : new IPEndPoint(IPAddress.Parse(friend.Ip), friend.Port)
                });
            }
            #endregion

            Properties["CardLayerWindow"] = new CardLayerWindow();

            #region 托盘图标
            AppStaticData.NotifyIcon = new System.Windows.Forms.NotifyIcon
            {
                Icon = AppResource.Properties.Resources.Logo,
                Text = "Solredex CC",
                Visible = true
            };
            // The timer is created stopped. While it runs, each 500 ms tick switches the tray icon
            // between the logo and no icon, which makes it blink.
            AppStaticData.NotifyIconFlicker_Timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            //托盘图标闪烁：有未读消息时开启，打开对话后停止
            AppStaticData.NotifyIconFlicker_Timer.Tick += (s, a) =>
                AppStaticData.NotifyIcon.Icon = AppStaticData.NotifyIcon.Icon == null ? AppResource.Properties.Resources.Logo : null;
            #endregion

            MainWindow = new MainWindow();
            MainWindow.Show();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Removes the tray icon when the application exits.
            AppStaticData.NotifyIcon.Dispose();
        }
    }
}
