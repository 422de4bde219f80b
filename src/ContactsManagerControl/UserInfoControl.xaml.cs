/*
 * Shows one contact card in the contacts tree and handles its avatar hover card, its right-click
 * menu (moving the contact to another group, adding them as a friend, deleting, opening chat,
 * opening the detailed card) and its online or offline avatar look. State is shared through
 * AppStaticData: CurrentCarteList holds each group's cards keyed by group ID, and TreeViewItemList
 * holds the tree nodes that show them. A group change first goes to the server through
 * SearchUserService, then to the local info.db through UserInfoDAL, then to the in-memory card
 * lists. After that, SetTreeViewItem and Refresh rebuild the affected group's node and its
 * online/total header. m_GroupID must be set before the control loads, because both the menu
 * layout and every list lookup depend on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Solredex.CC.MainModel;
using Solredex.CC.AppStaticHelper;
using Solredex.CC.MainService;
using Solredex.CC.ContactsManagerControl.ContactsServer;
using Solredex.CC.Protocols;
using Solredex.CC.DigitalHelper;
using System.Windows.Controls;
using UserInfoModel = Solredex.CC.MainModel.UserInfoModel;

namespace Solredex.CC.ContactsManagerControl
{
    /// <summary>
    /// UserInfoControl.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoControl : UserControl
    {
        public int m_loginStaut = 0;
        public int m_userID = 0;

        /// <summary>
        /// Fetched from the control's resources in the constructor; FlickerAvatarStart and
        /// FlickerAvatarStop begin and stop it against this control.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard m_storyboard_FlickerAvatar;
        public System.Windows.Media.Animation.Storyboard m_storyboard_BorderBrush;
        /// <summary>
        /// Set only by FlickerAvatarStart and FlickerAvatarStop; OpenChat reads it to decide
        /// whether to hand queued unread messages to a new chat window.
        /// </summary>
        bool IsAvatarFlicker = false;
        /// <summary>
        /// Key into AppStaticData.CurrentCarteList and into the tree node tags; null is also a real
        /// key, used for cards added through menuItem_Add_Click.
        /// </summary>
        public int? m_GroupID = null;

        #region UserInfoControl
        /// <summary>
        /// 构造函数
        /// </summary>
        public UserInfoControl()
        {
            // Must run first: the Resources lookups and border_Avatar below only exist after the
            // XAML is loaded.
            InitializeComponent();
            //动画
            this.m_storyboard_FlickerAvatar = this.Resources["storyboard_FlickerAvatar"] as System.Windows.Media.Animation.Storyboard;
            this.m_storyboard_BorderBrush = this.Resources["storyboard_BorderBrush"] as System.Windows.Media.Animation.Storyboard;

            //控件事件
            this.border_Avatar.MouseEnter += new System.Windows.Input.MouseEventHandler(border_Avatar_MouseEnter);
            this.border_Avatar.MouseLeave += new System.Windows.Input.MouseEventHandler(border_Avatar_MouseLeave);

            //自己消息
            this.MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(UserInfoControl_MouseRightButtonUp);
            this.Loaded += new RoutedEventHandler(UserInfoControl_Loaded);
        }
        #endregion

        void UserInfoControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.ContextMenu = cmenu_UserMenu;
            // Comparisons on int? are false when the value is null. So 0 or -1 shows the Add item,
            // while null or 3 shows the move-to-group submenu.
            if (m_GroupID.HasValue && m_GroupID <= 0)
            {
                menuItem_Add.Visibility = Visibility.Visible;
            }
            else
            {
                menuItem_MobileCard.Visibility = Visibility.Visible;
            }
        }

        #region 头像MouseEnter事件
        private void border_Avatar_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The card window is one shared instance stored in the application properties; it
            // receives the identity kept in txt_USER_IDENTITY.Tag.
            var cardWindow = (Application.Current.Properties["CardLayerWindow"] as CardLayerWindow);
            cardWindow.ShowDelay();
            cardWindow.SetUserInfo(this.txt_USER_IDENTITY.Tag);

            // The avatar's top-left corner is converted to this control's coordinates and then to
            // screen coordinates. The card is placed 70 pixels above it, with its right edge one
            // pixel left of the main window. For example, main Left 500 and card width 300 give
            // Left 199.
            var locationBorder = this.border_Avatar.TranslatePoint(new System.Windows.Point(0, 0), this);
            var locationScreen = this.PointToScreen(locationBorder);
            cardWindow.Top = locationScreen.Y - 70;
            cardWindow.Left = 
                Application.Current.MainWindow.Left - cardWindow.ActualWidth -1;
        }
        #endregion

        #region 头像MouseLeave事件
        private void border_Avatar_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var cardWindow = (Application.Current.Properties["CardLayerWindow"] as CardLayerWindow);
            // Hides only after a delay, matching the delayed show on MouseEnter.
            cardWindow.HideDelay();
        }
        #endregion

        #region 右键菜单事件
        private void UserInfoControl_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The submenu is rebuilt on every right-click, so it reflects the current group list
            // and this card's current group.
            menuItem_MobileCard.Items.Clear();
            foreach (var group in AppStaticData.CurrentUserGroupList)
            {
                // Skips the card's own group. Any other group whose ID is zero or less is skipped
                // too, while a null ID passes. For example, with m_GroupID 2 and groups null, 0, 2
                // and 5, items are made for null and 5.
                if (group.GroupID != m_GroupID)
                {
                    if(group.GroupID!=null&&group.GroupID<=0)
                        continue;
                    var menuItem = new System.Windows.Controls.MenuItem();
                    menuItem.Header = group.GroupName;
                    menuItem.Tag = group.GroupID;
                    menuItem.Click += new RoutedEventHandler(menuItem_Click);
                    menuItem_MobileCard.Items.Add(menuItem);
                }
            }
        }

        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            // The Tag holds a boxed int?, so a group with a null ID comes back as null here.
            var newGroupID = menuItem.Tag as int?;
            // The contact's user ID is kept in txt_UserName.Tag and becomes 0 if it cannot be
            // converted.
            var userID = DigitalConvert.ToInt(txt_UserName.Tag,0);

            var searchUserService = new SearchUserService();
            // Local changes happen only if the server accepts the move. The stored card is
            // deserialized, its GroupID is changed and it is serialized back into info.db.
            if (searchUserService.MoveUserToOtherGroup(AppStaticData.CurrentUserInfo.ID, userID, newGroupID))
            {
                var dal = new UserInfoDAL(Application.Current.Properties["DataBasePath"] + "\\info.db");
                var carteModel = dal.GetModel(userID);
                var userModel = P2PHelper.RetrieveObject(carteModel.Carte) as UserInfoModel;
                userModel.GroupID = newGroupID;
                dal.Update(new CarteInfoModel { CarteID = userModel.ID, Carte = P2PHelper.GetBinaryFormatData(userModel) });

                var carteInfo = Solredex.CC.CarteHelper.CarteOperatingHelper.SearchCarte(userID);

                // First throws if CurrentCarteList has no entry for the old group key.
                var oldGroup = AppStaticData.CurrentCarteList.First(m => m.Key == this.m_GroupID);
                oldGroup.Value.Remove(carteInfo);
                (AppStaticData.m_ContactsManagerTabControl as ContactsManagerTabControl).SetTreeViewItem(this.m_GroupID, 
                    LinqSequence.LinqDescending(oldGroup.Value));
                carteInfo.GroupID = newGroupID;
                // The old group is refreshed before m_GroupID is reassigned, so its header count
                // drops. Refresh(newGroupID) then updates the target group.
                this.Refresh(m_GroupID);
                m_GroupID = newGroupID;
                var newGroup = AppStaticData.CurrentCarteList.First(m => m.Key == newGroupID);
                newGroup.Value.Add(carteInfo);
                (AppStaticData.m_ContactsManagerTabControl as ContactsManagerTabControl).SetTreeViewItem(newGroupID, 
                    LinqSequence.LinqDescending(newGroup.Value));
                this.Refresh(newGroupID);
            }
        }

        private void menuItem_OpenChat_Click(object sender, RoutedEventArgs e)
        {
            OpenChat();
        }

        private void OpenChat_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            OpenChat();
        }

        /// <summary>
        /// Opens a chat with the contact held in Tag. If that contact already has a chat window, it
        /// is only restored to normal size.
        /// </summary>
        public void OpenChat()
        {
            //隐藏卡片
            (Application.Current.Properties["CardLayerWindow"] as CardLayerWindow).HideDelay();

            //打开聊天窗口
            var user_Identity = (this.Tag as UserInfoModel).USER_IDENTITY;
            var friedCarte = Solredex.CC.CarteHelper.CarteOperatingHelper.SearchCarte(user_Identity);
            if (friedCarte.ChatWindow == null)
            {
                var chatWindow = new Solredex.CC.ChatWindow.ChatToolWindow();
                chatWindow.m_FriedCarte = friedCarte;
                friedCarte.ChatWindow = chatWindow;
                friedCarte.ChatWindow.Show();

                // When the avatar was flashing, queued messages for this identity are assigned to
                // the new window's ShowMessage in list order, then removed from the queue.
                if (IsAvatarFlicker)
                {
                    FlickerAvatarStop();
                    var list = AppStaticData.UnreadMessageList.FindAll(m => m.Key == user_Identity);
                    foreach (var item in list)
                    {
                        chatWindow.ShowMessage = item.Value;
                    }
                    AppStaticData.UnreadMessageList.RemoveAll(m => m.Key == user_Identity);
                    // Only when no unread messages remain for anyone does the tray icon stop
                    // flashing and go back to the logo.
                    if (AppStaticData.UnreadMessageList.Count == 0)
                    {
                        AppStaticData.NotifyIconFlicker_Timer.Stop();
                        AppStaticData.NotifyIcon.Icon = Solredex.CC.AppResource.Properties.Resources.Logo;

                        var item = AppStaticData.TreeViewItemList.Find(m => (int?)m.Tag == friedCarte.GroupID);
                        // Passing null removes the opacity animation from the tree node of the
                        // contact's group.
                        item.BeginAnimation(Control.OpacityProperty, null);
                    }
                }
            }
            else
            {
                (friedCarte.ChatWindow as Solredex.CC.ChatWindow.ChatToolWindow).WindowState = WindowState.Normal;
            }
        }

        private void menuItem_DetailedCard_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the second left-menu button: its Tag is set to this contact's user ID, and a
            // Click event is raised on it so its own handler opens the detailed card.
            var leftMenuFunction = Application.Current.Properties["LeftMenuFunction"] as List<Button>;
            leftMenuFunction[1].Tag = this.txt_UserName.Tag;
            var newEventArgs = new System.Windows.RoutedEventArgs(System.Windows.Controls.Button.ClickEvent, leftMenuFunction[1]);
            leftMenuFunction[1].RaiseEvent(newEventArgs);
        }

        private void menuItem_Add_Click(object sender, RoutedEventArgs e)
        {
            var userID = DigitalConvert.ToInt(txt_UserName.Tag, 0);
            // A user ID of 0 means txt_UserName.Tag had no usable ID, so nothing is sent.
            if (userID > 0)
            {
                var searchUserService = new SearchUserService();
                var resultNum = searchUserService.AddFriendCard(AppStaticData.CurrentUserInfo.ID, userID);
                if (resultNum > 0)
                {
                    // The card is removed from its current group and from info.db, then recreated
                    // below from fresh server data.
                    localDelete(userID);

                    //库中操作
                    var dal = new UserInfoDAL(Application.Current.Properties["DataBasePath"] + "\\info.db");

                    var newUser = searchUserService.SearchUserByID(userID);
                    // Copies the server result into a UserInfoModel, which is then serialized for
                    // storage.
                    var userModel = (UserInfoModel)Generic.copyObject2Vo(newUser, new UserInfoModel());
                    if (userModel != null)
                    {
                        dal.Create(new CarteInfoModel { CarteID = newUser.ID, Carte = P2PHelper.GetBinaryFormatData(userModel) });

                        //UI
                        var carteCurrent = new UserInfoControl();
                        ImageBrush brush;
                        // SEX true picks the women's avatar. Contacts who are not online get a
                        // grayscale copy of the brush.
                        if (userModel.SEX)
                            brush = carteCurrent.Resources["app_Avatar_WomenBrush"] as ImageBrush;
                        else
                            brush = carteCurrent.Resources["app_Avatar_ManBrush"] as ImageBrush;

                        if (userModel.Login_state == ActiveStatus.OnLine)
                        {
                            carteCurrent.SetAvatar(brush);
                        }
                        else
                        {
                            carteCurrent.SetAvatar(ImageConvert.SetImageGray32Float(brush));
                        }
                        // New friends go into the group keyed by null, and the same key is used
                        // below to add the card and rebuild the tree.
                        carteCurrent.m_GroupID = null;
                        carteCurrent.Tag = userModel;
                        carteCurrent.DataContext = userModel;

                        System.Net.IPEndPoint endpoint = null;
                        // The endpoint stays null when no IP is known; IPAddress.Parse throws on a
                        // string it cannot parse.
                        if (!String.IsNullOrEmpty(newUser.Ip))
                        {
                            endpoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(newUser.Ip), newUser.Port);
                        }

                        //默认我的好友
                        AppStaticData.CurrentCarteList.First(m => m.Key == carteCurrent.m_GroupID).Value.
                            Add(new FriedCarte
                            {
                                AccountID = userModel.ID,
                                GroupID = userModel.GroupID,
                                RemotePoint = endpoint,
                                Login_state = userModel.Login_state,
                                RealName = userModel.REAL_NAME,
                                UserAccount = userModel.USER_IDENTITY,
                                UserInfoControl = carteCurrent
                            });

                        var friendGroup=AppStaticData.CurrentCarteList.First(m => m.Key == carteCurrent.m_GroupID);
                        var carteList = LinqSequence.LinqDescending(friendGroup.Value);
                        (AppStaticData.m_ContactsManagerTabControl as ContactsManagerTabControl).SetTreeViewItem(carteCurrent.m_GroupID, carteList);
                        Refresh(carteCurrent.m_GroupID);
                    }
                }
            }
        }

        private void menuItem_Delete_Click(object sender, RoutedEventArgs e)
        {
            var confirmWindow = new Solredex.CC.PromptAppWindow.ConfirmWindow();
            confirmWindow.Owner = System.Windows.Application.Current.MainWindow;
            confirmWindow.SetWarningText(string.Format("确定要删“{0}({1})”？", this.txt_UserName.Text, this.txt_USER_IDENTITY.Tag));
            // ShowDialog returns bool?, so only an explicit confirm continues.
            if (confirmWindow.ShowDialog() == true)
            {
                var userID = DigitalConvert.ToInt(txt_UserName.Tag, 0);
                // A negative group is deleted only locally. A null group fails this comparison, so
                // it goes through the server delete first.
                if (m_GroupID < 0)
                {
                    localDelete(userID);
                }
                else
                {
                    var searchUserService = new SearchUserService();
                    int resultNum = searchUserService.DeleteFriendCard(AppStaticData.CurrentUserInfo.ID, userID);
                    if (resultNum > 0)
                    {
                        localDelete(userID);
                    }
                }
            }
        }

        /// <summary>
        /// Closes any open chat with the contact and removes their card from this card's group. It
        /// then deletes the stored record and refreshes the group's tree node.
        /// </summary>
        private void localDelete(int userID)
        {
            // Found before anything is removed, so its Key can be passed to Refresh afterwards.
            var currentGroup = AppStaticData.CurrentCarteList.First(m => m.Key == this.m_GroupID);
            //UI
            var carteInfo = Solredex.CC.CarteHelper.CarteOperatingHelper.SearchCarte(userID);
            if (carteInfo.ChatWindow != null)
            {
                carteInfo.ChatWindow.Close();
            }
            currentGroup.Value.Remove(carteInfo);
            (AppStaticData.m_ContactsManagerTabControl as ContactsManagerTabControl).SetTreeViewItem(m_GroupID, currentGroup.Value);
            //库中操作
            var dal = new UserInfoDAL(Application.Current.Properties["DataBasePath"] + "\\info.db");
            dal.Delete(userID);
            //刷新当前卡片显示
            this.Refresh(currentGroup.Key);
        }

        private void menuItem_Blacklist_Click(object sender, RoutedEventArgs e)
        {

        }

        #endregion

        #region Refresh
        /// <summary>
        /// Rebuilds the group's tree node from its cards in LinqDescending order. It then writes
        /// the header as "name [online/total]": a group with 5 cards, 2 of them online, shows
        /// "Friends [2/5]".
        /// </summary>
        public void Refresh(int? group)
        {
            // First throws if the group key is not in CurrentCarteList.
            var collection = AppStaticData.CurrentCarteList.First(m => m.Key == group).Value;
            var carteList = LinqSequence.LinqDescending(collection);
            (AppStaticData.m_ContactsManagerTabControl as ContactsManagerTabControl).SetTreeViewItem(group, carteList);
            foreach (var treeViewItem in AppStaticData.TreeViewItemList)
            {
                // Only the first node whose Tag matches the group is updated.
                if ((int?)treeViewItem.Tag == group)
                {
                    var onLine = collection.Count(m => m.Login_state == ActiveStatus.OnLine);
                    string name = AppStaticData.CurrentUserGroupList.Find(m => m.GroupID == group).GroupName;
                    treeViewItem.Header = string.Format("{0} [{1}/{2}]", name,
                        onLine, collection.Count);
                    break;
                }
            }
        }
        #endregion

        #region 头像设置
        public void SetAvatar(System.Windows.Media.ImageBrush brush)
        {
            this.border_Avatar.Background = brush;
        }
        #endregion

        #region 头像闪动
        /// <summary>
        /// 开启头像闪动
        /// </summary>
        public void FlickerAvatarStart()
        {
            this.IsAvatarFlicker = true;
            // Begun as controllable, which Stop(this) in FlickerAvatarStop needs in order to stop
            // it.
            m_storyboard_FlickerAvatar.Begin(this, true);
        }

        /// <summary>
        /// 停止头像闪动
        /// </summary>
        public void FlickerAvatarStop()
        {
            this.IsAvatarFlicker = false;
            m_storyboard_FlickerAvatar.Stop(this);
        }

        #endregion

        #region 在线
        /// <summary>
        /// 在线
        /// </summary>
        private void OnLine()
        {
            ImageBrush brush;
            // Restores the colour avatar from DataContext, which must hold a UserInfoModel.
            if ((this.DataContext as UserInfoModel).SEX)
            {//女  
                brush = this.Resources["app_Avatar_WomenBrush"] as ImageBrush;
            }
            else
            {//男
                brush = this.Resources["app_Avatar_ManBrush"] as ImageBrush;
            }
            border_Avatar.Background = brush;
        }

        /// <summary>
        /// 离线
        /// </summary>
        private void Downline()
        {
            // Converts whatever brush is shown now to grayscale.
            border_Avatar.Background = ImageConvert.SetImageGray32Float(border_Avatar.Background as ImageBrush);
        }

        /// <summary>
        /// Online restores the colour avatar, while Hidden and OffLine both gray it. Other values
        /// leave it unchanged, and the group is refreshed in every case. An exception from any of
        /// these steps, Refresh included, is caught and ignored.
        /// </summary>
        public void SetStatu(int statu, int? group)
        {
            try
            {
                if (statu == ActiveStatus.OnLine)
                {
                    OnLine();
                }
                else if (statu == ActiveStatus.Hidden)
                {
                    Downline();
                }
                else if (statu == ActiveStatus.OffLine)
                {
                    Downline();
                }
                //刷新
                Refresh(group);
            }
            catch (Exception)
            {

            }
        }


        public void Rainbow()
        {

        }
        #endregion
    }
}
