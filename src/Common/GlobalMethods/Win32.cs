using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace JalleRix.Common
{
    public static partial class GlobalMethods
    {
        /// <summary>
        /// 系统打印机方法
        /// </summary>
        public static class Win32
        {
            /// <summary>
            /// 获取已安装的打印机名称列表
            /// </summary>
            public static string[] GetPrinterList()
            {
                try
                {
                    PrinterSettings.StringCollection printers = PrinterSettings.InstalledPrinters;
                    string[] names = new string[printers.Count];
                    for (int i = 0; i < names.Length; i++)
                    {
                        names[i] = printers[i];
                    }
                    return names;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.Win32.GetPrinterList", ex);
                    return null;
                }
            }

            /// <summary>
            /// 获取系统默认打印机名称,没有打印机时返回空串
            /// </summary>
            public static string GetSysDefaultPrinter()
            {
                try
                {
                    string szPrinterName = new PrinterSettings().PrinterName;
                    return szPrinterName == null ? string.Empty : szPrinterName;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.Win32.GetSysDefaultPrinter", ex);
                    return string.Empty;
                }
            }

            /// <summary>
            /// 设置系统默认打印机(Windows的winspool),其它系统上返回false
            /// </summary>
            public static bool SetSysDefaultPrinter(string szPrinterName)
            {
                if (AppMisc.IsEmptyString(szPrinterName)
                    || Environment.OSVersion.Platform != PlatformID.Win32NT)
                {
                    return false;
                }
                try
                {
                    return SetDefaultPrinter(szPrinterName);
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.Win32.SetSysDefaultPrinter", ex);
                    return false;
                }
            }

            [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
            private static extern bool SetDefaultPrinter(string szPrinterName);
        }
    }
}
