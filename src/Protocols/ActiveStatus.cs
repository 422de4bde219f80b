/*
 * Integer login states compared against Login_state. In the shown UI, only OnLine counts as
 * online.
 */
namespace Solredex.CC.Protocols
{
    /// <summary>
    /// 用户在线状态
    /// </summary>
    public static class ActiveStatus
    {
        public const int OffLine = 0;

        public const int OnLine = 1;

        public const int Hidden = 2;
    }
}
