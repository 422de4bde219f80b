/*
 * A contact group. App uses a null GroupID for the default friends group and -1 and 0 for its
 * fixed groups.
 */
namespace Solredex.CC.MainModel
{
    /// <summary>
    /// 联系人分组
    /// </summary>
    public class CarteGroup
    {
        public int? GroupID { get; set; }

        public string GroupName { get; set; }
    }
}
