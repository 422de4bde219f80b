/*
 * The card record serialized into info.db. It is marked Serializable so that P2PHelper can store
 * it with BinaryFormatter, and Login_state holds an ActiveStatus value.
 */
using System;

namespace Solredex.CC.MainModel
{
    /// <summary>
    /// 名片：保存在 info.db 中的联系人资料
    /// </summary>
    [Serializable]
    public class UserInfoModel
    {
        public int ID { get; set; }

        public int? GroupID { get; set; }

        public string USER_IDENTITY { get; set; }

        public string REAL_NAME { get; set; }

        /// <summary>
        /// true：女
        /// </summary>
        public bool SEX { get; set; }

        public int Login_state { get; set; }
    }
}
