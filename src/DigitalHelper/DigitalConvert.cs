/*
 * Converts loosely typed values and returns a default on failure. For example, ToInt(null, 1)
 * turns null into an empty string, fails to parse it and returns 1.
 */
using System;

namespace Solredex.CC.DigitalHelper
{
    /// <summary>
    /// 数值转换，无法转换时返回默认值
    /// </summary>
    public static class DigitalConvert
    {
        public static int ToInt(object value, int defaultValue)
        {
            int result;
            return int.TryParse(Convert.ToString(value), out result) ? result : defaultValue;
        }

        public static string ToString(object value, string defaultValue)
        {
            return value == null ? defaultValue : Convert.ToString(value);
        }
    }
}
