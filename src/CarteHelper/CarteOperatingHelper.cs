/*
 * Finds a contact card by account string or by numeric ID. It scans each group's collection in
 * CurrentCarteList in list order and returns the first match.
 */
using System;
using System.Linq;
using Solredex.CC.AppStaticHelper;
using Solredex.CC.MainModel;

namespace Solredex.CC.CarteHelper
{
    /// <summary>
    /// 在各分组中查找名片
    /// </summary>
    public static class CarteOperatingHelper
    {
        public static FriedCarte SearchCarte(string userAccount)
        {
            return SearchCarte(m => m.UserAccount == userAccount);
        }

        public static FriedCarte SearchCarte(int accountID)
        {
            return SearchCarte(m => m.AccountID == accountID);
        }

        /// <summary>
        /// 返回 CurrentCarteList 中的同一实例，找不到时为 null
        /// </summary>
        private static FriedCarte SearchCarte(Func<FriedCarte, bool> match)
        {
            // Because the first match wins, a contact listed in two groups resolves to the
            // instance in the earlier group.
            return AppStaticData.CurrentCarteList.SelectMany(m => m.Value).FirstOrDefault(match);
        }
    }
}
