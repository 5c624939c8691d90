/*
 * Loads the export-format switches once from the system_options table into a read-only object that
 * only Load can create.
 */
using System.Collections.Generic;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 病历保存后导出到FTP服务器的文件格式配置(system_options表的DocEx.*项)
    /// </summary>
    public class DocExConfig
    {
        public bool SaveAsHtml { get; private set; }
        public bool SaveAsPdf { get; private set; }

        private DocExConfig()
        {
        }

        internal static DocExConfig Load()
        {
            Dictionary<string, string> options = null;
            // The return code is ignored: on failure options stays null and is replaced by an
            // empty dictionary below, so both switches fall back to their defaults, HTML on and
            // PDF off.
            DataAccess.GetSystemOptions(ref options);
            if (options == null)
            {
                options = new Dictionary<string, string>();
            }
            DocExConfig config = new DocExConfig();
            config.SaveAsHtml = SystemOption.GetBool(options, "DocEx.SaveAsHtml", true);
            config.SaveAsPdf = SystemOption.GetBool(options, "DocEx.SaveAsPdf", false);
            return config;
        }
    }
}
