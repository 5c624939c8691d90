/*
 * Builds a read-only set of system options from name/value pairs returned by
 * DataAccess.GetSystemOptions. Load is the only way to create an instance, and it fills each
 * property once. A property falls back to a fixed default whenever its key is missing, its value
 * is null, or the value fails to parse. GetText, GetBool and GetFloat implement that fallback
 * rule. GetText and GetBool are internal so other code in the assembly can reuse them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 系统选项,从system_options表读取,未配置的项取缺省值
    /// </summary>
    public class SystemOption
    {
        public string HospitalName { get; private set; }
        /// <summary>
        /// 授权证书代码
        /// </summary>
        public string CertCode { get; private set; }
        public EditorName DefaultEditor { get; private set; }
        public string DefaultFontName { get; private set; }
        public float DefaultFontSize { get; private set; }
        /// <summary>
        /// 缺省行距倍数
        /// </summary>
        public int DefaultLineSpace { get; private set; }
        /// <summary>
        /// 病历列表中显示历次修订
        /// </summary>
        public bool DisplayEditHistory { get; private set; }
        public string DocTimeFormat { get; private set; }
        /// <summary>
        /// 修订他人病历时留下修改痕迹
        /// </summary>
        public bool EditTraceEnabled { get; private set; }
        /// <summary>
        /// 模板须审核通过才能使用
        /// </summary>
        public bool NeedCheckTemplet { get; private set; }
        /// <summary>
        /// 界面显示病历的记录时间而非创建时间
        /// </summary>
        public bool ShowAsRecordTime { get; private set; }
        /// <summary>
        /// 病程记录按顺序续写
        /// </summary>
        public bool WritingBySerial { get; private set; }
        public string BindDateFormat { get; private set; }
        public string BindTimeFormat { get; private set; }

        private SystemOption()
        {
        }

        /// <summary>
        /// 读取系统选项,读取失败时全部取缺省值
        /// </summary>
        internal static SystemOption Load()
        {
            Dictionary<string, string> options = null;
            // The returned status is not checked. If options is still null after the call, an
            // empty dictionary replaces it, so every option takes its default.
            DataAccess.GetSystemOptions(ref options);
            if (options == null)
            {
                options = new Dictionary<string, string>();
            }

            SystemOption option = new SystemOption();
            option.HospitalName = GetText(options, "HospitalName", string.Empty);
            option.CertCode = GetText(options, "CertCode", string.Empty);
            EditorName editor = EditorName.Baodian;
            // Matching is case-insensitive. On failure TryParse overwrites editor with
            // default(EditorName), so an unrecognised name yields Baodian only if Baodian is the
            // enum's zero value.
            Enum.TryParse(GetText(options, "DefaultEditor", "Baodian"), true, out editor);
            option.DefaultEditor = editor;
            option.DefaultFontName = GetText(options, "DefaultFontName", "宋体");
            option.DefaultFontSize = GetFloat(options, "DefaultFontSize", 10.5f);
            int nLineSpace = 1;
            // A null default makes a missing key fail TryParse and fall back to 1. "2" gives 2,
            // but "1.5" fails integer parsing and also gives 1.
            option.DefaultLineSpace = int.TryParse(GetText(options, "DefaultLineSpace", null), out nLineSpace) ? nLineSpace : 1;
            option.DisplayEditHistory = GetBool(options, "DisplayEditHistory", false);
            option.DocTimeFormat = GetText(options, "DocTimeFormat", "yyyy-MM-dd HH:mm");
            // Edit tracing is the only flag here whose default is on.
            option.EditTraceEnabled = GetBool(options, "EditTraceEnabled", true);
            option.NeedCheckTemplet = GetBool(options, "NeedCheckTemplet", false);
            option.ShowAsRecordTime = GetBool(options, "ShowAsRecordTime", false);
            option.WritingBySerial = GetBool(options, "WritingBySerial", false);
            option.BindDateFormat = GetText(options, "BindDateFormat", "yyyy-MM-dd");
            option.BindTimeFormat = GetText(options, "BindTimeFormat", "yyyy-MM-dd HH:mm");
            return option;
        }

        internal static string GetText(Dictionary<string, string> options, string szName, string szDefault)
        {
            string szValue = null;
            // A key with a null value counts as missing. An empty string is returned unchanged, so
            // an empty DocTimeFormat row gives an empty format, not the default.
            if (options.TryGetValue(szName, out szValue) && szValue != null)
            {
                return szValue;
            }
            return szDefault;
        }

        internal static bool GetBool(Dictionary<string, string> options, string szName, bool bDefault)
        {
            bool bValue = bDefault;
            // bool.TryParse accepts "true" or "false" in any case, with surrounding whitespace,
            // but not "1" or "Y". Those values, and missing keys, return bDefault.
            return bool.TryParse(GetText(options, szName, null), out bValue) ? bValue : bDefault;
        }

        private static float GetFloat(Dictionary<string, string> options, string szName, float fDefault)
        {
            float fValue = fDefault;
            // With invariant culture, "10.5" parses as 10.5 on any locale. "10,5" fails under
            // NumberStyles.Float and yields fDefault.
            return float.TryParse(GetText(options, szName, null), NumberStyles.Float,
                CultureInfo.InvariantCulture, out fValue) ? fValue : fDefault;
        }
    }
}
