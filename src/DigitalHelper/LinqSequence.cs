/*
 * Orders contacts with online ones first. OrderByDescending on a bool puts true before false, and
 * because the sort is stable, contacts with the same state keep their input order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Solredex.CC.MainModel;
using Solredex.CC.Protocols;

namespace Solredex.CC.DigitalHelper
{
    /// <summary>
    /// 名片排序
    /// </summary>
    public static class LinqSequence
    {
        /// <summary>
        /// 在线的排在前面，其余保持原有顺序
        /// </summary>
        public static ObservableCollection<FriedCarte> LinqDescending(IEnumerable<FriedCarte> collection)
        {
            return new ObservableCollection<FriedCarte>(
                collection.OrderByDescending(m => m.Login_state == ActiveStatus.OnLine));
        }
    }
}
