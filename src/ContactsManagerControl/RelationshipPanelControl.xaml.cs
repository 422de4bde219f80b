/*
 * Builds and edits the contact-group tree: each group from AppStaticData becomes a TreeViewItem
 * whose children are the friends that have a stored card in the local info.db. The group lists,
 * the TreeViewItem list and the per-group friend collections live in AppStaticData, and LoadCards,
 * SaveGroup and DeleteGroups_Click keep them in step with the tree. Group edits go through one
 * inline Expander with a TextBox. AddGroup_Click or GroupUpdate_Click opens it, and a lost focus
 * or a mouse-down on the tree commits it through SaveGroup. Each create, rename or delete calls
 * SearchUserService first and changes the local state only when the server reports success.
 */
namespace Solredex.CC.ContactsManagerControl
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Solredex.CC.MainService;
    using Solredex.CC.MainModel;
    using Solredex.CC.DigitalHelper;
    using Solredex.CC.AppStaticHelper;
    using Solredex.CC.PromptAppWindow;
    using Solredex.CC.ContactsManagerControl.ContactsServer;

    /// <summary>
    /// RelationshipPanelControl.xaml 的交互逻辑
    /// </summary>
    public partial class RelationshipPanelControl : UserControl
    {
        #region Data

        /// <summary>
        /// The TextBox inside the inline group editor; it is set by CreateGroupUIElement and
        /// cleared to null once SaveGroup finishes, whether the save succeeds or fails.
        /// </summary>
        private TextBox m_txtboxEdit = null;

        /// <summary>
        /// The pending edit Expander. When it is not null an edit is open, and the LostFocus and
        /// tree MouseDown handlers use that null check so one edit is saved only once.
        /// </summary>
        private Expander m_CurrExpander = null;

        /// <summary>
        /// The group item last right-clicked; renaming and deleting act on it, and a rename hides
        /// it while the editor is shown.
        /// </summary>
        private TreeViewItem m_OperTreeViewItem = null;

        /// <summary>
        /// true means SaveGroup creates a new group; false means it renames m_OperTreeViewItem.
        /// </summary>
        private bool m_OperType = true;

        #endregion


        #region Creation

        /// <summary>
        /// 初始化 RelationshipPanelControl 类的新实例。
        /// </summary>
        public RelationshipPanelControl()
        {
            InitializeComponent();

            // Preview events tunnel from the root, so this panel-level handler runs before the
            // handler attached to each group item and resets the menu first.
            PreviewMouseRightButtonUp += RelationshipPanelControl_MouseRightButtonUp;
            Loaded += RelationshipPanelControl_Loaded;
            TreeView_Expander.MouseDown += TreeView_Expander_MouseDown;
        }

        #endregion


        #region RelationshipPanelControl

        private void RelationshipPanelControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The thread only calls Dispatcher.Invoke, so the load itself runs on the UI thread
            // while this background thread waits for it to finish.
            var thread = new Thread(LoadCards);
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        [STAThread]
        private void LoadCards()
        {
            Application.Current.Dispatcher.Invoke(
                new Action(() =>
                    {
                        // The string Replace doubles any single quote so the user ID stays inside
                        // the SQL string literal; the filter leaves out the logged-in user's own
                        // card.
                        UserInfoDAL infoDal = new UserInfoDAL(Application.Current.Properties["DataBasePath"] + @"\info.db");
                        List<CarteInfoModel> carteList = infoDal.GetListArray(
                            " CarteID !='" + Convert.ToString(Application.Current.Properties["UserLoginInfoID"]).Replace("'", "''") + "' ");

                        // The tree is rebuilt from scratch, but TreeViewItemList and
                        // CurrentCarteList below are only appended to here.
                        TreeView_Expander.Items.Clear();

                        foreach (CarteGroup group in AppStaticData.CurrentUserGroupList)
                        {
                            var provider = new ObservableCollection<FriedCarte>();
                            List<FriedCarte> infoList;

                            infoList = AppStaticData.CurrentFriedCarteList.FindAll(m => m.GroupID == group.GroupID);

                            // Online count for the header. For example, a group "Work" with 5
                            // friends, 2 of them OnLine, shows "Work [2/5]". The total counts
                            // every friend in the group, including those skipped below for lacking
                            // a card.
                            int count = AppStaticData.CurrentFriedCarteList.FindAll(m => m.GroupID == group.GroupID && m.Login_state == Protocols.ActiveStatus.OnLine).Count;
                            TreeViewItem treeViewItem = new TreeViewItem
                            {
                                Header = string.Format("{0} [{1}/{2}]", group.GroupName, count, infoList.Count),
                                Tag = group.GroupID,
                                Style = Resources["TreeViewItem_Style"] as Style,
                                ContextMenu = menu_GroupMenu
                            };

                            treeViewItem.PreviewMouseRightButtonUp += RelationshipPanelControl_MouseRightButtonUp;
                            treeViewItem.Expanded += treeViewItem_Expanded;
                            treeViewItem.Collapsed += treeViewItem_Collapsed;

                            // Registered so DeleteGroups_Click can later find the item by its
                            // group ID Tag.
                            AppStaticData.TreeViewItemList.Add(treeViewItem);

                            foreach (var item in infoList)
                            {
                                // Friends with no matching card record are left out of the group's
                                // children.
                                var info = carteList.Find(m => m.CarteID == item.AccountID);
                                if (info != null)
                                {
                                    UserInfoModel model = (UserInfoModel)P2PHelper.RetrieveObject(info.Carte);
                                    UserInfoControl control = new UserInfoControl();

                                    //设置头像
                                    ImageBrush brush = item.Sex ?
                                        control.Resources["app_Avatar_WomenBrush"] as ImageBrush :
                                        control.Resources["app_Avatar_ManBrush"] as ImageBrush;

                                    // Sex true selects the women avatar; offline friends get a
                                    // grayscale copy of the same brush.
                                    if (item.Login_state == Protocols.ActiveStatus.OnLine)
                                        control.border_Avatar.Background = brush;
                                    else
                                    {
                                        control.border_Avatar.Background = ImageConvert.SetImageGray32Float(brush);
                                    }

                                    control.m_loginStaut = item.Login_state;
                                    control.m_GroupID = group.GroupID;
                                    control.m_userID = item.AccountID;
                                    control.Tag = model;
                                    control.DataContext = model;
                                    item.UserInfoControl = control;

                                    provider.Add(item);
                                }
                            }

                            // The sorted collection, not provider, is bound and also stored in
                            // CurrentCarteList, so later count lookups see the displayed list.
                            ObservableCollection<FriedCarte> lastList = LinqSequence.LinqDescending(provider);
                            treeViewItem.ItemsSource = lastList;
                            TreeView_Expander.Items.Add(treeViewItem);

                            AppStaticData.CurrentCarteList.Add(
                                new KeyValuePair<int?, ObservableCollection<FriedCarte>>(group.GroupID, lastList));
                        }
                    }));
        }

        private void RelationshipPanelControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Right-click on empty panel space offers only "add group".
            if (sender is RelationshipPanelControl)
            {
                AddGroup.Visibility = System.Windows.Visibility.Visible;
                GroupUpdate.Visibility = System.Windows.Visibility.Collapsed;
                DeleteGroups.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (sender is TreeViewItem)
            {
                //记录右键TreeViewItem项
                m_OperTreeViewItem = sender as TreeViewItem;

                // Only groups whose Tag converts to an ID above 0 can be renamed or deleted; for
                // others the update and delete entries stay collapsed by the panel handler that
                // ran first.
                if (DigitalConvert.ToInt(m_OperTreeViewItem.Tag, 0) > 0)
                {
                    GroupUpdate.Visibility = System.Windows.Visibility.Visible;
                    DeleteGroups.Visibility = System.Windows.Visibility.Visible;
                }

                AddGroup.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// 新增一个可编辑的组
        /// </summary>
        /// <param name="defText"></param>
        /// <returns></returns>
        private Expander CreateGroupUIElement(string defText = "")
        {
            // The Expander and TextBox are kept in fields because SaveGroup reads the text and
            // removes this Expander from the tree.
            m_CurrExpander = new Expander();
            m_CurrExpander.Margin = new Thickness(-19d, 0d, 0d, 0d);
            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;

            // MaxLength caps group names at 20 characters.
            m_txtboxEdit = new TextBox
            {
                Width = 200d,
                Height = 23,
                Text = defText,
                MaxLength = 20
            };
            m_txtboxEdit.Loaded += txtboxEdit_Loaded;
            m_txtboxEdit.LostFocus += txtboxEdit_LostFocus;

            TextBlock subTB = new TextBlock()
            {
                Text = "请填写所属行业。",
                Foreground = new SolidColorBrush(Colors.Gray),
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0)
            };

            stackPanel.Children.Add(m_txtboxEdit);
            stackPanel.Children.Add(subTB);
            m_CurrExpander.Header = stackPanel;
            return m_CurrExpander;
        }

        private void txtboxEdit_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once the TextBox is in the visual tree, where focus can be given, so the user
            // can type over the default text at once.
            m_txtboxEdit.Focus();
            m_txtboxEdit.SelectAll();
        }

        private void txtboxEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            if (m_CurrExpander != null)
                SaveGroup();
        }

        /// <summary>
        /// Returns true when Convert.ToInt32 parses the text. "123" gives true. "12a", "" and
        /// values beyond Int32 range throw inside Convert.ToInt32 and give false.
        /// </summary>
        private bool IsNumeric(string oText)
        {
            try
            {
                Convert.ToInt32(oText);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void TreeView_Expander_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_CurrExpander != null)
                SaveGroup();   
        }

        private void SaveGroup()
        {
            try
            {
                // Names made only of digits are refused. Only when the prompt's ShowDialog returns
                // true does the method return with the editor still open and its text reselected;
                // any other result goes on to the save.
                if (IsNumeric(m_txtboxEdit.Text.Trim()))
                {
                    PromptWindow promptWindow = new PromptWindow();
                    promptWindow.SetPromptText("组名称不能全是数字！");
                    if (promptWindow.ShowDialog() == true)
                    {
                        m_txtboxEdit.SelectAll();
                        m_txtboxEdit.Focus();
                        return;
                    }
                }

                SearchUserService searchUserService = new SearchUserService();

                if (m_OperType)//新增
                {
                    // AddUserGroup returns int?; a null result makes groupID > 0 false and leads
                    // to the failure path.
                    int? groupID = searchUserService.AddUserGroup(AppStaticData.CurrentUserInfo.ID, m_txtboxEdit.Text.Trim());

                    if (groupID > 0)
                    {
                        TreeViewItem newGroup = new TreeViewItem
                        {
                            Header = m_txtboxEdit.Text.Trim(),
                            Tag = groupID,
                            Style = Resources["TreeViewItem_Style"] as Style,
                            ContextMenu = menu_GroupMenu
                        };

                        newGroup.PreviewMouseRightButtonUp += RelationshipPanelControl_MouseRightButtonUp;
                        newGroup.Expanded += treeViewItem_Expanded;
                        newGroup.Collapsed += treeViewItem_Collapsed;

                        // The editor Expander is still in Items when this index is taken. With the
                        // editor at index 0 and three groups, Count is 4 and the new group lands
                        // at index 2, ahead of the last two entries.
                        TreeView_Expander.Items.Insert(TreeView_Expander.Items.Count - 2, newGroup);
                        TreeView_Expander.Items.Remove(m_CurrExpander);

                        //保存在内存中
                        AppStaticData.CurrentCarteList.Add(
                            new KeyValuePair<int?, ObservableCollection<FriedCarte>>(
                                groupID, new ObservableCollection<FriedCarte>()));

                        // The new group is added to the same shared lists LoadCards fills, so
                        // rename and delete can look it up without a reload.
                        AppStaticData.TreeViewItemList.Add(newGroup);

                        AppStaticData.CurrentUserGroupList.Add(new CarteGroup
                        {
                            GroupID = groupID,
                            GroupName = m_txtboxEdit.Text.Trim()
                        });
                    }
                    else
                        throw new InvalidOperationException("服务器未能新增该组。");
                }
                else//更新
                {
                    // Rename path. First throws if the group has no entry in CurrentCarteList, and
                    // the catch below reports that.
                    int groupID = DigitalConvert.ToInt(m_OperTreeViewItem.Tag, 0);
                    if (searchUserService.ChangeUserGroupName(groupID, m_txtboxEdit.Text.Trim()))
                    {
                        int count = AppStaticData.CurrentCarteList
                            .First(m => m.Key == groupID).Value.Count(m => m.Login_state == Protocols.ActiveStatus.OnLine);

                        //保存
                        AppStaticData.CurrentUserGroupList
                            .Find(m => m.GroupID == groupID).GroupName = m_txtboxEdit.Text.Trim();

                        // The header is rebuilt in the same "name [online/total]" form LoadCards
                        // uses, from the group's current collection.
                        m_OperTreeViewItem.Header =
                            string.Format(
                                "{0} [{1}/{2}]",
                                m_txtboxEdit.Text.Trim(),
                                count,
                                AppStaticData.CurrentCarteList.First(m => m.Key == groupID).Value.Count);

                        // Shows again the original item that GroupUpdate_Click hid while the
                        // editor was open.
                        m_OperTreeViewItem.Visibility = System.Windows.Visibility.Visible;
                        TreeView_Expander.Items.Remove(m_CurrExpander);

                        AppStaticData.CurrentUserGroupList
                            .Find(m => m.GroupID == groupID).GroupName = m_txtboxEdit.Text.Trim();
                    }
                    else
                        throw new InvalidOperationException("服务器未能修改组名称。");
                }

                // Clearing both fields ends the edit, so later LostFocus or tree clicks do not
                // save again.
                m_CurrExpander = null;
                m_txtboxEdit = null;
            }
            catch (Exception ex)
            {
                //保存失败：撤销编辑，恢复原来的组
                TreeView_Expander.Items.Remove(m_CurrExpander);
                // Any failure, from the service, from a lookup or from the explicit throws, drops
                // the editor and restores the hidden group item.
                if (m_OperTreeViewItem != null)
                    m_OperTreeViewItem.Visibility = System.Windows.Visibility.Visible;
                m_CurrExpander = null;
                m_txtboxEdit = null;

                // The warning is a modal dialog owned by the main window.
                WarningWindow warningWindow = new WarningWindow();
                warningWindow.SetWarningText("保存组失败：" + ex.Message);
                warningWindow.Owner = Application.Current.MainWindow;
                warningWindow.ShowDialog();
            }
        }

        #endregion

        #region  Event Handle

        private void AddGroup_Click(object sender, RoutedEventArgs e)
        {
            m_OperType = true;
            // The editor always opens at the top of the tree, empty, in create mode.
            TreeView_Expander.Items.Insert(0, CreateGroupUIElement(""));
        }

        private void GroupUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (m_OperTreeViewItem != null)
            {
                // Switches to rename mode, hides the group and shows the editor prefilled with the
                // group's current name from CurrentUserGroupList.
                m_OperType = false;
                m_OperTreeViewItem.Visibility = System.Windows.Visibility.Collapsed;

                TreeView_Expander.Items.Insert(0, CreateGroupUIElement(
                    AppStaticData.CurrentUserGroupList.Find(m => m.GroupID == (int?)m_OperTreeViewItem.Tag).GroupName));
            }
        }

        private void DeleteGroups_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int groupID = DigitalConvert.ToInt(m_OperTreeViewItem.Tag, 0);
                var pair = AppStaticData.CurrentCarteList.First(m => m.Key == groupID);

                // Only a group with no friends in its CurrentCarteList entry can be deleted;
                // otherwise a warning is shown and nothing changes.
                if (pair.Value.Count == 0)
                {

                    SearchUserService searchUserService = new SearchUserService();
                    //先删除服务器数据
                    if (searchUserService.DeleteUserGroup(groupID))
                    {
                        // The server delete has already succeeded here, so the local state is
                        // removed: the tree item, the group record and the TreeViewItemList entry.
                        TreeViewItem itemSource = AppStaticData.TreeViewItemList.Find(m => (int?)m.Tag == groupID);

                        if (itemSource != null)
                        {
                            // The friend collection entry is removed only when a matching tree
                            // item was registered.
                            AppStaticData.CurrentCarteList.Remove(pair);
                        }

                        //再删除本地数据
                        TreeView_Expander.Items.Remove(itemSource);

                        AppStaticData.CurrentUserGroupList.Remove(AppStaticData.CurrentUserGroupList.Find(m => m.GroupID == groupID));

                        AppStaticData.TreeViewItemList.Remove(AppStaticData.TreeViewItemList.Find(m => (int?)m.Tag == groupID));
                    }
                    else
                        throw new InvalidOperationException("服务器未能删除该组。");

                }
                else
                {
                    WarningWindow warningWindow = new WarningWindow();
                    warningWindow.SetWarningText("该组存在用户无法删除！");
                    warningWindow.Owner = Application.Current.MainWindow;
                    warningWindow.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                WarningWindow warningWindow = new WarningWindow();
                warningWindow.SetWarningText("删除组失败：" + ex.Message);
                warningWindow.Owner = Application.Current.MainWindow;
                warningWindow.ShowDialog();
            }
        }

        private void treeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            // Passing null to BeginAnimation removes the opacity animation and stops the flicker
            // started on collapse.
            TreeViewItem tvItem = sender as TreeViewItem;
            //停止数据的下拉数据的闪烁

            tvItem.BeginAnimation(TreeViewItem.OpacityProperty, null);
        }

        private void treeViewItem_Collapsed(object sender, RoutedEventArgs e)
        {
            // With no unread messages there is nothing to flag, and the loop is skipped.
            if (AppStaticData.UnreadMessageList.Count <= 0)
                return;

            TreeViewItem tvItem = sender as TreeViewItem;

            foreach (FriedCarte item in tvItem.Items)
            {
                // List.Find returns a default KeyValuePair when no key matches, and its Value is
                // null; that is what the null check tests.
                var pair = AppStaticData.UnreadMessageList.Find(m => m.Key == item.UserAccount);
                if (pair.Value != null)//存在新消息需要下拉条目闪烁
                {
                    // The flicker starts at the first friend with unread messages, and break keeps
                    // it from starting more than once; the Expanded handler stops it again.
                    Storyboard board = (Storyboard)tvItem.FindResource("storyboard_TreeItemFlicker");

                    tvItem.BeginStoryboard(board);
                    break;
                }
            }

        }
        #endregion
    }
}
