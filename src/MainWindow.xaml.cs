/*
 * Hosts a left menu that switches between the contacts panel and a text details view. The
 * constructor places a new ContactsManagerTabControl in content_Contacts, publishes it through
 * AppStaticData, and stores both menu buttons in the application properties.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Solredex.CC.AppStaticHelper;
using Solredex.CC.ContactsManagerControl;
using Solredex.CC.DigitalHelper;
using Solredex.CC.MainModel;
using Solredex.CC.MainService;
using Solredex.CC.Protocols;

namespace Solredex.CC
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑：左侧菜单，人脉与资料
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            var contactsManagerTabControl = new ContactsManagerTabControl();
            AppStaticData.m_ContactsManagerTabControl = contactsManagerTabControl;
            content_Contacts.Content = contactsManagerTabControl;

            Application.Current.Properties["LeftMenuFunction"] = new List<Button> { btn_Contacts, btn_Details };
        }

        private void btn_Contacts_Click(object sender, RoutedEventArgs e)
        {
            txt_Details.Visibility = Visibility.Collapsed;
            content_Contacts.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 显示 Tag 中名片ID的资料，未设置时显示自己的
        /// </summary>
        private void btn_Details_Click(object sender, RoutedEventArgs e)
        {
            var dal = new UserInfoDAL(Application.Current.Properties["DataBasePath"] + @"\info.db");
            // Tag holds a card ID. When Tag is null or not a number, the logged-in user's ID is
            // used; for example, Tag = null gives the UserLoginInfoID that App stored.
            int carteID = DigitalConvert.ToInt(btn_Details.Tag, (int)Application.Current.Properties["UserLoginInfoID"]);
            // GetModel returns null for an ID that isn't in info.db. App writes the user's own
            // card at startup, so the default ID has a row.
            var model = (UserInfoModel)P2PHelper.RetrieveObject(dal.GetModel(carteID).Carte);
            txt_Details.Text = string.Format("姓名：{0}\n账号：{1}\n性别：{2}\n状态：{3}",
                model.REAL_NAME, model.USER_IDENTITY, model.SEX ? "女" : "男",
                model.Login_state == ActiveStatus.OnLine ? "在线" : "离线");

            content_Contacts.Visibility = Visibility.Collapsed;
            txt_Details.Visibility = Visibility.Visible;
        }
    }
}
