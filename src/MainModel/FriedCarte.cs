/*
 * A contact node in the tree. App builds it from a cached card plus the friend's address when the
 * service supplied one.
 */
using System.Net;
using System.Windows;

namespace Solredex.CC.MainModel
{
    /// <summary>
    /// 人脉树中的一个联系人
    /// </summary>
    public class FriedCarte
    {
        public int AccountID { get; set; }

        public int? GroupID { get; set; }

        public string UserAccount { get; set; }

        public string RealName { get; set; }

        public bool Sex { get; set; }

        public int Login_state { get; set; }

        /// <summary>
        /// Null when the service gave no IP for this contact or the contact is not in the current
        /// friend list.
        /// </summary>
        public IPEndPoint RemotePoint { get; set; }

        /// <summary>
        /// 树中显示的 UserInfoControl
        /// </summary>
        public object UserInfoControl { get; set; }

        /// <summary>
        /// 打开的对话窗口，未打开时为 null
        /// </summary>
        public Window ChatWindow { get; set; }
    }
}
