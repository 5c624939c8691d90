/*
 * Keeps a disk cache of document templet bytes: user templets keyed by templet ID and system
 * default templets keyed by doc type ID, stored as .smdt files under the working path's Templets
 * folder. An XML index at Templets\index.xml records the ModifyTime of each cached item.
 * GetUserTemplet and GetSystemTemplet compare that time with the ModifyTime on the info passed in;
 * on an exact match with a readable file they return the file bytes, otherwise they download
 * through DataAccess and rewrite both the file and its index entry. Results follow the 0 =
 * success, nonzero = failure convention, and a failure to cache after a good download still
 * returns 0. The single shared instance comes from Instance.
 */
using System;
using System.Xml;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.DataLayer;
using System.IO;

namespace JalleRix.MedDoc.SysCache
{
    /// <summary>
    /// 文档模板(Templet)缓存
    /// </summary>
    internal class TempletCache
    {
        /// <summary>
        /// 唯一实例
        /// </summary>
        private static TempletCache m_instance;

        /// <summary>
        /// 缓存索引配置文件
        /// </summary>
        private string m_szCacheIndexFile;

        /// <summary>
        /// 取得文档模板(Templet)缓存的唯一实例
        /// </summary>
        public static TempletCache Instance
        {
            get
            {
                // Created lazily on first access and reused afterwards.
                if (m_instance == null)
                {
                    m_instance = new TempletCache();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// 构造方法(私有,处理Singleton)
        /// </summary>
        private TempletCache()
        {
            // The index path is fixed here once, while the templet file paths below ask for the
            // working path on every call.
            m_szCacheIndexFile = GlobalMethods.AppMisc.GetWorkingPath() + "\\Templets\\index.xml";
        }

        private string GetUserTempletCachePath(string szTempletID)
        {
            // For templet ID "T1" this gives "<working path>\Templets\User\T1.smdt"; the ID is
            // inserted as given, without trimming.
            return string.Format("{0}\\Templets\\User\\{1}.smdt", GlobalMethods.AppMisc.GetWorkingPath(), szTempletID);
        }

        private string GetSystemTempletCachePath(string szDocTypeID)
        {
            return string.Format("{0}\\Templets\\Default\\{1}.smdt", GlobalMethods.AppMisc.GetWorkingPath(), szDocTypeID);
        }

        /// <summary>
        /// 取得文档模板
        /// </summary>
        /// <param name="templetInfo">文档模板信息</param>
        /// <param name="byteTempletData">返回获得的模板数据,byte[]数组</param>
        /// <returns>0:正常 其他:失败</returns>
        public short GetUserTemplet(TempletInfo templetInfo, ref byte[] byteTempletData)
        {
            // A null info or empty ID fails with 1 before any disk or DataAccess work.
            if (templetInfo == null || GlobalMethods.AppMisc.IsEmptyString(templetInfo.TempletID))
            {
                return 1;
            }

            //1 根据模板信息查看本地是否有
            string szTempletPath = GetUserTempletCachePath(templetInfo.TempletID);
            // Passing null as the doc type makes the lookup read the UserItem entry for this
            // templet ID.
            DateTime dtModifyTime = GetTempletModifyTime(templetInfo.TempletID, null);

            //文档模板时间相同且文件存在,返回正常
            if (dtModifyTime.CompareTo(templetInfo.ModifyTime) == 0
                && GlobalMethods.IO.GetFileBytes(szTempletPath, ref byteTempletData))
            {
                return 0;
            }

            //5 文档模板不存在/改变
            //5.1 创建目录
            string szTempletFilePath = GlobalMethods.IO.GetFilePath(szTempletPath);
            // The directory is taken from the full file path and must exist before the downloaded
            // bytes can be written there.
            if (!GlobalMethods.IO.CreateDirectory(szTempletFilePath))
            {
                LogManager.Instance.WriteLog("DocumentCache.GetUserTemplet", 
                    new string[] { "templetInfo" }, new object[] { templetInfo }, "用户文档模板缓存目录创建失败!", null);
                return 1;
            }
            //5.2 下载文档模板
            short retGetDocTemplet = DataAccess.GetUserTemplet(templetInfo.TempletID, ref byteTempletData);
            // A download failure is logged and its DataAccess code returned unchanged, so callers
            // may see values other than 1.
            if (retGetDocTemplet != 0)
            {
                LogManager.Instance.WriteLog("DocumentCache.GetUserTemplet", 
                    new string[] { "templetInfo" }, new object[] { templetInfo }, "用户文档模板下载失败!", null);
                return retGetDocTemplet;
            }
            //5.3 记录本地缓存信息
            retGetDocTemplet = CacheUserTemplet(templetInfo, byteTempletData);
            // A caching failure is only logged: byteTempletData already holds the downloaded
            // bytes, so the call still succeeds, and the next call downloads again because the
            // index does not match.
            if (retGetDocTemplet != 0)
            {
                LogManager.Instance.WriteLog("DocumentCache.GetUserTemplet", 
                    new string[] { "templetInfo" }, new object[] { templetInfo }, "用户文档模板缓存到本地失败!", null);
            }

            return 0;
        }

        /// <summary>
        /// 取得系统缺省文档模板
        /// </summary>
        /// <param name="docTypeInfo">文档类型信息</param>
        /// <param name="byteTempletData">返回获得的系统缺省模板数据,byte[]数组</param>
        /// <returns>0:正常 其他:失败</returns>
        public short GetSystemTemplet(DocTypeInfo docTypeInfo, ref byte[] byteTempletData)
        {
            // Same flow as GetUserTemplet, keyed by doc type ID and reading the SystemItem index
            // entries.
            if (docTypeInfo == null || GlobalMethods.AppMisc.IsEmptyString(docTypeInfo.DocTypeID))
            {
                return 1;
            }

            //1 根据系统缺省模板信息查看本地是否有
            string szTempletPath = GetSystemTempletCachePath(docTypeInfo.DocTypeID);
            // Null templet ID makes the lookup fall through to the SystemItem entry for this doc
            // type.
            DateTime dtModifyTime = GetTempletModifyTime(null, docTypeInfo.DocTypeID);

            //系统缺省文档模板时间相同且文件存在,返回正常
            if (dtModifyTime.CompareTo(docTypeInfo.ModifyTime) == 0
                && GlobalMethods.IO.GetFileBytes(szTempletPath, ref byteTempletData))
            {
                return 0;
            }

            //5 系统缺省文档模板不存在/改变
            //5.1 创建目录
            string szTempletFilePath = GlobalMethods.IO.GetFilePath(szTempletPath);
            // As for user templets, the Default directory must exist before the file is written.
            if (!GlobalMethods.IO.CreateDirectory(szTempletFilePath))
            {
                LogManager.Instance.WriteLog("DocumentCache.GetSystemTemplet", 
                    new string[] { "docTypeInfo" }, new object[] { docTypeInfo }, "系统缺省文档模板缓存目录创建失败!", null);
                return 1;
            }
            //5.2 下载文档模板
            short retGetDocTemplet = DataAccess.GetSystemTemplet(docTypeInfo.DocTypeID, ref byteTempletData);
            if (retGetDocTemplet != 0)
            {
                LogManager.Instance.WriteLog("DocumentCache.GetSystemTemplet", 
                    new string[] { "docTypeInfo" }, new object[] { docTypeInfo }, "系统缺省文档模板下载失败!", null);
                return retGetDocTemplet;
            }
            //5.3 记录本地缓存信息
            retGetDocTemplet = CacheSystemTemplet(docTypeInfo, byteTempletData);
            // As with user templets, a caching failure is logged but the downloaded data is still
            // returned with 0.
            if (retGetDocTemplet != 0)
            {
                LogManager.Instance.WriteLog("DocumentCache.GetSystemTemplet", 
                    new string[] { "docTypeInfo" }, new object[] { docTypeInfo }, "系统缺省文档模板缓存到本地失败!", null);
            }

            return 0;
        }

        /// <summary>
        /// 取得文档模板修改时间
        /// </summary>
        /// <param name="szTempletID">文档模板ID</param>
        /// <param name="szDocTypeID">系统缺省模板的文档类型ID</param>
        /// <returns>缓存的修改时间,未找到时返回当前时间</returns>
        private DateTime GetTempletModifyTime(string szTempletID, string szDocTypeID)
        {
            // Every miss below, including an absent index file, returns DateTime.Now; callers
            // treat any time not equal to their ModifyTime as "download again".
            if (!File.Exists(m_szCacheIndexFile))
            {
                return DateTime.Now;
            }

            XmlDocument xmlCacheIndex = GlobalMethods.Xml.GetXmlDocument(m_szCacheIndexFile);
            if (xmlCacheIndex == null)
            {
                return DateTime.Now;
            }

            string szXPath = null;
            // The templet ID takes priority: when both IDs are given only the UserItem entry is
            // looked up.
            if (!GlobalMethods.AppMisc.IsEmptyString(szTempletID))
            {
                // Only this lookup trims the ID; the Cache methods build their XPath from the
                // untrimmed ID.
                szXPath = string.Format("/Templet/UserItem[@TempletID='{0}']", szTempletID.Trim());
            }
            else if (!GlobalMethods.AppMisc.IsEmptyString(szDocTypeID))
            {
                szXPath = string.Format("/Templet/SystemItem[@DocTypeID='{0}']", szDocTypeID.Trim());
            }
            else
            {
                return DateTime.Now;
            }

            XmlNode xmlNodeItem = GlobalMethods.Xml.SelectXmlNode(xmlCacheIndex, szXPath);
            if (xmlNodeItem == null)
            {
                return DateTime.Now;
            }

            string szModifyTime = null;
            // The attribute is written by the Cache methods with DateTime.ToString() and read back
            // here as text.
            if (!GlobalMethods.Xml.GetXmlNodeValue(xmlNodeItem, "./@ModifyTime", ref szModifyTime))
            {
                return DateTime.Now;
            }

            // dtMT starts at the current time, the same value every other miss returns, and is
            // then handed to StringToDate for the stored text.
            DateTime dtMT = DateTime.Now;
            GlobalMethods.Convert.StringToDate(szModifyTime, ref dtMT);
            return dtMT;
        }

        /// <summary>
        /// 缓存用户模板数据到缓存
        /// </summary>
        /// <param name="templetInfo">用户模板信息</param>
        /// <param name="byteTempletData">模板数据</param>
        /// <returns>0:正常 其他:失败</returns>
        private short CacheUserTemplet(TempletInfo templetInfo, byte[] byteTempletData)
        {
            // Empty data is rejected, so an empty file is never written into the cache.
            if (templetInfo == null || byteTempletData == null || byteTempletData.Length <= 0)
            {
                return 1;
            }

            //1 缓存用户文档模板
            string szTempletPath = GetUserTempletCachePath(templetInfo.TempletID);

            //2 缓存文档模板数据
            if (!GlobalMethods.IO.WriteFileBytes(szTempletPath, byteTempletData))
            {
                // Nothing in the index has changed yet, so a failed write leaves the previous
                // index entry in place.
                LogManager.Instance.WriteLog("DocumentCache.CacheUserTemplet",
                    new string[] { "templetInfo", "szTempletPath" }, new object[] { templetInfo, szTempletPath },
                    "用户模板数据缓存到本地失败!", null);
                return 1;
            }

            //3 创建/载入本地缓存信息的XML
            if (!File.Exists(m_szCacheIndexFile) && !GlobalMethods.Xml.CreateXmlFile(m_szCacheIndexFile, "Templet"))
            {
                // The index file is created with a "Templet" root only when absent, then loaded in
                // both cases on the next line.
                return 1;
            }
            XmlDocument xmlCacheIndex = GlobalMethods.Xml.GetXmlDocument(m_szCacheIndexFile);
            if (xmlCacheIndex == null)
            {
                return 1;
            }

            //4 创建文档模板缓存节点
            string szXPath = string.Format("/Templet/UserItem[@TempletID='{0}']", templetInfo.TempletID);
            XmlNode xmlNodeItem = null;
            try
            {
                // An existing entry for the ID is reused, so the index keeps one entry per templet
                // ID and its attributes are overwritten.
                xmlNodeItem = GlobalMethods.Xml.SelectXmlNode(xmlCacheIndex, szXPath);
                if (xmlNodeItem == null)
                {
                    xmlNodeItem = GlobalMethods.Xml.CreateXmlNode(xmlCacheIndex, null,
                        "UserItem", null);
                }
            }
            catch (Exception e)
            {
                LogManager.Instance.WriteLog("DocumentCache.CacheUserTemplet",
                    new string[] { "templetInfo" }, new string[] { templetInfo.ToString() },
                    "用户模板本地索引信息写入失败!", e);
                // An exception while finding or creating the entry returns 3, unlike the 1 used
                // for the other failures.
                return 3;
            }
            if (xmlNodeItem == null)
            {
                LogManager.Instance.WriteLog("DocumentCache.GetModifyTime",
                    new string[] { "docTypeInfo", "szXPath" }, new string[] { templetInfo.ToString(), szXPath },
                    "用户模板本地索引信息写入失败!无法创建节点!", null);
                return 1;
            }

            // The attributes change only the in-memory document; any early return before
            // SaveXmlDocument leaves the index file as it was, although the data file was already
            // rewritten at step 2.
            if (!GlobalMethods.Xml.SetXmlAttrValue(xmlNodeItem, "TempletID", templetInfo.TempletID.ToString()))
            {
                return 1;
            }
            if (!GlobalMethods.Xml.SetXmlAttrValue(xmlNodeItem, "TempletName", templetInfo.TempletName))
            {
                return 1;
            }
            // This stored text is what GetTempletModifyTime converts back and compares with
            // ModifyTime on the next request.
            if (!GlobalMethods.Xml.SetXmlAttrValue(xmlNodeItem, "ModifyTime", templetInfo.ModifyTime.ToString()))
            {
                return 1;
            }
            if (!GlobalMethods.Xml.SaveXmlDocument(xmlCacheIndex, m_szCacheIndexFile))
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 缓存系统缺省模板数据到缓存
        /// </summary>
        /// <param name="docTypeInfo">系统缺省模板的文档类型信息</param>
        /// <param name="byteTempletData">模板数据</param>
        /// <returns>0:正常 其他:失败</returns>
        private short CacheSystemTemplet(DocTypeInfo docTypeInfo, byte[] byteTempletData)
        {
            // Same sequence as CacheUserTemplet, writing into the Default folder and a SystemItem
            // entry keyed by doc type ID.
            if (docTypeInfo == null || byteTempletData == null || byteTempletData.Length <= 0)
            {
                return 1;
            }

            //1 缓存系统缺省模板
            string szTempletPath = GetSystemTempletCachePath(docTypeInfo.DocTypeID);

            //2 缓存系统缺省模板数据
            if (!GlobalMethods.IO.WriteFileBytes(szTempletPath, byteTempletData))
            {
                LogManager.Instance.WriteLog("DocumentCache.CacheSystemTemplet",
                    new string[] { "docTypeInfo", "szTempletPath" }, new object[] { docTypeInfo, szTempletPath },
                    "系统缺省模板数据缓存到本地失败!", null);
                // The data file is written before the index is touched, so on any later failure
                // the file exists but its entry may be stale.
                return 1;
            }

            //3 创建/载入本地缓存信息的XML
            if (!File.Exists(m_szCacheIndexFile) && !GlobalMethods.Xml.CreateXmlFile(m_szCacheIndexFile, "Templet"))
            {
                return 1;
            }
            XmlDocument xmlCacheIndex = GlobalMethods.Xml.GetXmlDocument(m_szCacheIndexFile);
            if (xmlCacheIndex == null)
            {
                return 1;
            }

            //4 创建缺省模板缓存节点
            string szXPath = string.Format("/Templet/SystemItem[@DocTypeID='{0}']", docTypeInfo.DocTypeID);
            XmlNode xmlNodeItem = null;
            try
            {
                // One SystemItem entry is kept per doc type ID: an existing node is updated rather
                // than duplicated.
                xmlNodeItem = GlobalMethods.Xml.SelectXmlNode(xmlCacheIndex, szXPath);
                if (xmlNodeItem == null)
                {
                    xmlNodeItem = GlobalMethods.Xml.CreateXmlNode(xmlCacheIndex, null,
                        "SystemItem", null);
                }
            }
            catch (Exception e)
            {
                LogManager.Instance.WriteLog("DocumentCache.CacheSystemTemplet",
                    new string[] { "docTypeInfo" }, new object[] { docTypeInfo },
                    "缺省模板本地索引信息写入失败!", e);
                // Exceptions here return 3, matching CacheUserTemplet.
                return 3;
            }
            if (xmlNodeItem == null)
            {
                LogManager.Instance.WriteLog("DocumentCache.CacheSystemTemplet",
                    new string[] { "docTypeInfo", "szXPath" }, new object[] { docTypeInfo, szXPath },
                    "缺省模板本地索引信息写入失败!无法创建节点!", null);
                return 1;
            }

            if (!GlobalMethods.Xml.SetXmlAttrValue(xmlNodeItem, "DocTypeID", docTypeInfo.DocTypeID))
            {
                return 1;
            }
            if (!GlobalMethods.Xml.SetXmlAttrValue(xmlNodeItem, "DocTypeName", docTypeInfo.DocTypeName))
            {
                return 1;
            }
            if (!GlobalMethods.Xml.SetXmlAttrValue(xmlNodeItem, "ModifyTime", docTypeInfo.ModifyTime.ToString()))
            {
                return 1;
            }
            // Saving is the last step; only after it succeeds will the next GetSystemTemplet find
            // a matching time.
            if (!GlobalMethods.Xml.SaveXmlDocument(xmlCacheIndex, m_szCacheIndexFile))
            {
                return 1;
            }

            return 0;
        }
    }
}
