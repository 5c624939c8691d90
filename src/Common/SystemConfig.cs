using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

namespace JalleRix.Common
{
    /// <summary>
    /// 系统配置:读写程序目录下的SystemConfig.xml,
    /// 每项配置为根节点下的一个&lt;Config Name="..." Value="..." /&gt;节点
    /// </summary>
    public static class SystemConfig
    {
        private const string CONFIG_FILE = "SystemConfig.xml";
        private const string ROOT_NAME = "SystemConfig";
        private const string NODE_NAME = "Config";
        private static readonly object m_SyncRoot = new object();

        /// <summary>
        /// 获取配置文件路径
        /// </summary>
        private static string ConfigFile
        {
            get { return Path.Combine(GlobalMethods.AppMisc.GetWorkingPath(), CONFIG_FILE); }
        }

        public static string GetConfigData(string szKey, string szDefault)
        {
            string szValue = ReadValue(szKey);
            return szValue == null ? szDefault : szValue;
        }

        public static bool GetConfigData(string szKey, bool bDefault)
        {
            bool bValue;
            return bool.TryParse(ReadValue(szKey), out bValue) ? bValue : bDefault;
        }

        public static int GetConfigData(string szKey, int nDefault)
        {
            int nValue;
            string szValue = ReadValue(szKey);
            return int.TryParse(szValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue)
                ? nValue : nDefault;
        }

        /// <summary>
        /// 读取浮点配置,接受invariant格式和当前区域格式(float.ToString()写入的值)
        /// </summary>
        public static float GetConfigData(string szKey, float fDefault)
        {
            float fValue;
            string szValue = ReadValue(szKey);
            if (float.TryParse(szValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue)
                || float.TryParse(szValue, NumberStyles.Float, CultureInfo.CurrentCulture, out fValue))
            {
                return fValue;
            }
            return fDefault;
        }

        /// <summary>
        /// 读取颜色配置,值为Color.ToArgb()的整数
        /// </summary>
        public static Color GetConfigData(string szKey, Color defaultColor)
        {
            int nArgb;
            string szValue = ReadValue(szKey);
            return int.TryParse(szValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nArgb)
                ? Color.FromArgb(nArgb) : defaultColor;
        }

        /// <summary>
        /// 写入配置项并保存配置文件,文件或配置项不存在时创建
        /// </summary>
        public static bool WriteConfigData(string szKey, string szValue)
        {
            if (GlobalMethods.AppMisc.IsEmptyString(szKey))
            {
                return false;
            }
            lock (m_SyncRoot)
            {
                XmlDocument xmlDoc = GlobalMethods.Xml.GetXmlDocument(ConfigFile);
                if (xmlDoc == null || xmlDoc.DocumentElement == null)
                {
                    xmlDoc = GlobalMethods.Xml.CreateXmlDocument(ROOT_NAME);
                }
                XmlNode node = FindNode(xmlDoc, szKey);
                if (node == null)
                {
                    node = GlobalMethods.Xml.CreateXmlNode(xmlDoc, null, NODE_NAME, null);
                    GlobalMethods.Xml.SetXmlAttrValue(node, "Name", szKey);
                }
                GlobalMethods.Xml.SetXmlAttrValue(node, "Value", szValue);
                return GlobalMethods.Xml.SaveXmlDocument(xmlDoc, ConfigFile);
            }
        }

        /// <summary>
        /// 读取配置项的值,配置项不存在时返回null
        /// </summary>
        private static string ReadValue(string szKey)
        {
            lock (m_SyncRoot)
            {
                XmlDocument xmlDoc = GlobalMethods.Xml.GetXmlDocument(ConfigFile);
                XmlElement node = FindNode(xmlDoc, szKey) as XmlElement;
                if (node == null || !node.HasAttribute("Value"))
                {
                    return null;
                }
                return node.GetAttribute("Value");
            }
        }

        private static XmlNode FindNode(XmlDocument xmlDoc, string szKey)
        {
            if (xmlDoc == null || xmlDoc.DocumentElement == null)
            {
                return null;
            }
            foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.Name == NODE_NAME && element.GetAttribute("Name") == szKey)
                {
                    return element;
                }
            }
            return null;
        }
    }
}
