/*
 * Adds a relationship panel as a tab of this control, then works on that panel's tree of group
 * nodes, which are matched by their Tag against a group ID. AutoCitiesSelectCarte looks up a card
 * by user identity, finds its group node, highlights the matching entry, and expands and focuses
 * the group. SetTreeViewItem binds a list of cards to a group node, and those are the entries the
 * lookup then walks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Solredex.CC.MainModel;
using Solredex.CC;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using Solredex.CC.CarteHelper;
using Solredex.CC.MainModel.Search;
using Solredex.CC.DigitalHelper;

namespace Solredex.CC.ContactsManagerControl
{
    /// <summary>
    /// ContactsManagerTabControl.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsManagerTabControl : UserControl
    {
        /// <summary>
        /// Created once in the constructor; both methods search its TreeView_Expander items.
        /// </summary>
        private RelationshipPanelControl m_relationshipPanelControl { get; set; }

        public ContactsManagerTabControl()
        {
            InitializeComponent();

            m_relationshipPanelControl = new RelationshipPanelControl();

            // The tab's style comes from this control's own resources.
            tabControl_ContactsManage.Items.Add(
                        new System.Windows.Controls.TabItem()
                        {
                            Header = "人脉关系",
                            Content = m_relationshipPanelControl,
                            Style = this.Resources["app_TabItemStyle"] as Style
                        }
                   );
        }

        /// <summary>
        /// 自动定位到相应的名片
        /// </summary>
        /// <param name="user_Identity"></param>
        public bool AutoCitiesSelectCarte(string user_Identity)
        {
            FriedCarte carte = CarteOperatingHelper.SearchCarte(user_Identity);
            // Stays false if no entry matches, or if an exception is swallowed below, such as when
            // the card lookup returns null and GroupID is read.
            bool found = false;
            try
            {
                foreach (UIElement tvi in m_relationshipPanelControl.TreeView_Expander.Items)
                {
                    if (tvi is TreeViewItem)
                    {
                        TreeViewItem group_tvi = tvi as TreeViewItem;
                        // A null Tag matches only a null GroupID; a Tag that isn't an int makes
                        // the cast throw, and the catch below ends the search.
                        if ((int?)group_tvi.Tag == carte.GroupID)
                        {
                            foreach (FriedCarte fc in group_tvi.Items)
                            {
                                UserInfoControl fc_UserInfoControl = fc.UserInfoControl as UserInfoControl;
                                if (DigitalConvert.ToString(fc_UserInfoControl.txt_USER_IDENTITY.Tag, "") == user_Identity)
                                {
                                    fc_UserInfoControl.m_storyboard_BorderBrush.Begin(fc_UserInfoControl);
                                    group_tvi.IsExpanded = true;
                                    group_tvi.Focus();
                                    found = true;
                                    // Leaves only the inner loop, so the remaining group nodes are
                                    // still checked.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return found;
        }

        /// <summary>
        /// 设置TreeViewItem数据
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="group_list"></param>
        public void SetTreeViewItem(int? groupID, ObservableCollection<FriedCarte> group_list)
        {
            foreach (UIElement tvi in m_relationshipPanelControl.TreeView_Expander.Items)
            {
                if (tvi is TreeViewItem)
                {
                    TreeViewItem tv = tvi as TreeViewItem;
                    // Only the first matching node gets the list; if none matches, nothing
                    // changes.
                    if ((int?)tv.Tag == groupID)
                    {
                        tv.ItemsSource = group_list;
                        break;
                    }
                }
            }
        }
    }
}
