using System;
using System.Drawing;
using System.Windows;

namespace Solredex.CC.AppResource.Properties
{
    /// <summary>
    /// 程序资源
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// 托盘图标（占位图）
        /// </summary>
        public static readonly Icon Logo =
            new Icon(Application.GetResourceStream(new Uri("pack://application:,,,/AppResource/Logo.ico")).Stream);
    }
}
