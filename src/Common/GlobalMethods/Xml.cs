using System;
using System.IO;
using System.Xml;

namespace JalleRix.Common
{
    public static partial class GlobalMethods
    {
        /// <summary>
        /// XML文档读写方法,失败时返回null或false
        /// </summary>
        public static class Xml
        {
            private const string XSI_NAMESPACE = "http://www.w3.org/2001/XMLSchema-instance";

            /// <summary>
            /// 创建带XML声明和指定根节点的文档对象
            /// </summary>
            public static XmlDocument CreateXmlDocument(string szRootName)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.AppendChild(xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null));
                xmlDoc.AppendChild(xmlDoc.CreateElement(szRootName));
                return xmlDoc;
            }

            /// <summary>
            /// 创建只含根节点的XML文件,所在目录不存在时一并创建
            /// </summary>
            public static bool CreateXmlFile(string szFileName, string szRootName)
            {
                return SaveXmlDocument(CreateXmlDocument(szRootName), szFileName);
            }

            /// <summary>
            /// 从文件装载XML文档
            /// </summary>
            public static XmlDocument GetXmlDocument(string szFileName)
            {
                if (AppMisc.IsEmptyString(szFileName) || !File.Exists(szFileName))
                {
                    return null;
                }
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(szFileName);
                    return xmlDoc;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.Xml.GetXmlDocument", ex);
                    return null;
                }
            }

            /// <summary>
            /// 从XML文本装载XML文档
            /// </summary>
            public static XmlDocument GetXmlDocumentByData(string szXmlData)
            {
                if (AppMisc.IsEmptyString(szXmlData))
                {
                    return null;
                }
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(szXmlData);
                    return xmlDoc;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.Xml.GetXmlDocumentByData", ex);
                    return null;
                }
            }

            /// <summary>
            /// 保存XML文档到文件(UTF-8),所在目录不存在时一并创建
            /// </summary>
            public static bool SaveXmlDocument(XmlDocument xmlDoc, string szFileName)
            {
                if (xmlDoc == null || AppMisc.IsEmptyString(szFileName))
                {
                    return false;
                }
                try
                {
                    IO.CreateDirectory(IO.GetFilePath(szFileName));
                    xmlDoc.Save(szFileName);
                    return true;
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.Xml.SaveXmlDocument", ex);
                    return false;
                }
            }

            /// <summary>
            /// 在根节点上声明文档遵循的XML架构(xsi:noNamespaceSchemaLocation)
            /// </summary>
            public static bool AddSchemaDeclaration(XmlDocument xmlDoc, string szSchema)
            {
                if (xmlDoc == null || xmlDoc.DocumentElement == null || AppMisc.IsEmptyString(szSchema))
                {
                    return false;
                }
                XmlElement root = xmlDoc.DocumentElement;
                root.SetAttribute("xmlns:xsi", XSI_NAMESPACE);
                root.SetAttribute("noNamespaceSchemaLocation", XSI_NAMESPACE, szSchema);
                return true;
            }

            /// <summary>
            /// 创建节点并追加到父节点下;父节点为null时追加到根节点下,
            /// 文本为null时不设置节点文本
            /// </summary>
            public static XmlNode CreateXmlNode(XmlDocument xmlDoc, XmlNode parent, string szName, string szText)
            {
                if (xmlDoc == null || AppMisc.IsEmptyString(szName))
                {
                    return null;
                }
                if (parent == null)
                {
                    parent = xmlDoc.DocumentElement;
                }
                if (parent == null)
                {
                    parent = xmlDoc;
                }
                try
                {
                    XmlElement element = xmlDoc.CreateElement(szName);
                    if (szText != null)
                    {
                        element.InnerText = szText;
                    }
                    return parent.AppendChild(element);
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.Xml.CreateXmlNode", ex);
                    return null;
                }
            }

            /// <summary>
            /// 按XPath查找第一个匹配的节点
            /// </summary>
            public static XmlNode SelectXmlNode(XmlNode node, string szXPath)
            {
                if (node == null || AppMisc.IsEmptyString(szXPath))
                {
                    return null;
                }
                try
                {
                    return node.SelectSingleNode(szXPath);
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.Xml.SelectXmlNode", ex);
                    return null;
                }
            }

            /// <summary>
            /// 按XPath查找所有匹配的节点
            /// </summary>
            public static XmlNodeList SelectXmlNodes(XmlNode node, string szXPath)
            {
                if (node == null || AppMisc.IsEmptyString(szXPath))
                {
                    return null;
                }
                try
                {
                    return node.SelectNodes(szXPath);
                }
                catch (Exception ex)
                {
                    LogManager.Instance.WriteLog("GlobalMethods.Xml.SelectXmlNodes", ex);
                    return null;
                }
            }

            /// <summary>
            /// 获取XPath所指节点(属性或元素)的文本值,节点不存在时返回false
            /// </summary>
            public static bool GetXmlNodeValue(XmlNode node, string szXPath, ref string szValue)
            {
                XmlNode valueNode = SelectXmlNode(node, szXPath);
                if (valueNode == null)
                {
                    return false;
                }
                szValue = valueNode.InnerText;
                return true;
            }

            /// <summary>
            /// 获取XPath所指节点的内部XML文本,节点不存在时返回false
            /// </summary>
            public static bool GetXmlNodeXmlText(XmlNode node, string szXPath, ref string szXmlText)
            {
                XmlNode textNode = SelectXmlNode(node, szXPath);
                if (textNode == null)
                {
                    return false;
                }
                szXmlText = textNode.InnerXml;
                return true;
            }

            /// <summary>
            /// 设置元素节点的属性值,属性不存在时创建
            /// </summary>
            public static bool SetXmlAttrValue(XmlNode node, string szAttrName, string szValue)
            {
                XmlElement element = node as XmlElement;
                if (element == null || AppMisc.IsEmptyString(szAttrName))
                {
                    return false;
                }
                element.SetAttribute(szAttrName, szValue == null ? string.Empty : szValue);
                return true;
            }

            /// <summary>
            /// 从父节点中删除节点
            /// </summary>
            public static bool DeleteXmlNode(XmlNode node)
            {
                if (node == null || node.ParentNode == null)
                {
                    return false;
                }
                node.ParentNode.RemoveChild(node);
                return true;
            }

            /// <summary>
            /// 将节点移动到同一父节点下的参考节点之前
            /// </summary>
            public static bool MoveXmlNode(XmlNode node, XmlNode refNode)
            {
                if (node == null || refNode == null || refNode.ParentNode == null)
                {
                    return false;
                }
                if (node == refNode)
                {
                    return true;
                }
                refNode.ParentNode.InsertBefore(node, refNode);
                return true;
            }
        }
    }
}
