namespace Solredex.CC.MainModel.Search
{
    /// <summary>
    /// 人脉服务返回的用户资料：名片字段（好友的 GroupID 为所在分组，按ID查找时为 null）及地址
    /// </summary>
    public class SearchUserInfo : UserInfoModel
    {
        public string Ip { get; set; }

        public int Port { get; set; }
    }
}
