/*
 * Caches document-type data in a single process-wide instance, backed by three hashtables that are
 * created on first use. Type details are keyed by type ID and fetched from the database on a cache
 * miss. The user's frequent types are keyed by type ID and user ID and reloaded whenever the
 * signed-in user changes. Department-recommended types are loaded once, under both a
 * type-plus-department key and the bare type ID. The methods return short codes, with 0 meaning
 * success or yes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JalleRix.Common;             //通用类型
using JalleRix.DataLayer;
using JalleRix.DataLayer;

namespace JalleRix.MedDoc.SysCache
{
    /// <summary>
    /// 病历类型缓存对象
    /// </summary>
    internal class DocTypeCache
    {
        private static DocTypeCache m_instance;                             //唯一实例
        private Hashtable m_htDocTypeInfo;                                  //病历类型信息
        private Hashtable m_htDeptDocType;                                  //科室推荐病历类型列表
        private Hashtable m_htUserDocType;                                  //用户常用病历类型列表

        private string m_szCurrentUserID;                                   //当前用户ID

        /// <summary>
        /// 获取唯一实例
        /// </summary>
        public static DocTypeCache Instance
        {
            // The instance is created on the first access and is never replaced, so every caller
            // shares the same tables.
            get
            {
                if (m_instance == null)
                {
                    m_instance = new DocTypeCache();
                }
                return m_instance;
            }
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        private DocTypeCache()
        {
        }

        // 与数据库交互的方法
        #region
        /// <summary>
        /// 缓存病历类型信息
        /// </summary>
        /// <param name="docTypeInfo">病历类型信息</param>
        public void CacheDocTypeInfo(DocTypeInfo docTypeInfo)
        {
            // A null entry or one with an empty type ID is silently ignored.
            if (docTypeInfo == null || string.IsNullOrEmpty(docTypeInfo.DocTypeID))
            {
                return;
            }

            if (m_htDocTypeInfo == null)
            {
                m_htDocTypeInfo = new Hashtable();
            }

            // For a duplicate ID the entry already cached is kept and the new one is dropped.
            if (!m_htDocTypeInfo.Contains(docTypeInfo.DocTypeID))
            {
                m_htDocTypeInfo.Add(docTypeInfo.DocTypeID, docTypeInfo);
            }
        }

        /// <summary>
        /// 获取病历类型信息
        /// </summary>
        /// <param name="szDocTypeID">病历类型ID</param>
        /// <param name="docTypeInfo">病历类型信息</param>
        /// <returns>操作结果 0:成功 非0:失败</returns>
        public short GetDocTypeInfo(string szDocTypeID, ref DocTypeInfo docTypeInfo)
        {            
            if (JalleRix.Common.GlobalMethods.AppMisc.IsEmptyString(szDocTypeID))
            {
                return 1;
            }

            if (m_htDocTypeInfo == null)
            {
                m_htDocTypeInfo = new Hashtable();
            }

            if (m_htDocTypeInfo.Contains(szDocTypeID))
            {
                docTypeInfo = m_htDocTypeInfo[szDocTypeID] as DocTypeInfo;

                if (docTypeInfo != null)
                {
                    return 0;
                }

                // A stored value that is null or not a DocTypeInfo is removed here, so the Add
                // after the database fetch does not fail on a duplicate key.
                m_htDocTypeInfo.Remove(szDocTypeID);
            }

            //调用数据库访问
            short nRet = DataAccess.GetDocTypeInfo(szDocTypeID, ref docTypeInfo);
            // When the fetch fails, 1 is returned and nothing is cached.
            if (nRet != 0)
            {
                return 1;
            }

            // Whatever the database call returned is cached, including null. A cached null is
            // removed and fetched again on the next lookup.
            m_htDocTypeInfo.Add(szDocTypeID, docTypeInfo);
            return 0;
        }
        #endregion

        #region 用户常用病历
        /// <summary>
        /// 下载用户常用病历类型列表
        /// </summary>
        /// <returns>操作结果 0:成功 非0:失败</returns>
        private short LoadUserDocTypeList()
        {
            if (SystemParam.Instance.UserInfo == null)
            {
                return 1;
            }

            string szUserID = SystemParam.Instance.UserInfo.ID;
            List<UserDocType> docTypeList = null;
            short nRet = DataAccess.GetUserDocTypeList(szUserID, ref docTypeList);
            if (nRet != 0)
            {
                // This returns before the table is cleared, so a failed download leaves the
                // previous contents in place.
                JalleRix.Common.GlobalMethods.MessageBox.Show("用户常用病历类型列表下载失败!");
                return 1;
            }

            if (m_htUserDocType == null)
            {
                m_htUserDocType = new Hashtable();
            }
            
            // The table is cleared before the early return below, so an empty download leaves it
            // empty and still reports success.
            m_htUserDocType.Clear();

            if ((docTypeList == null) || (docTypeList.Count <= 0))
            {
                return 0;
            }

            for (int i = 0; i < docTypeList.Count; i++)
            {
                UserDocType userDocType = docTypeList[i];
                if (userDocType == null || string.IsNullOrEmpty(userDocType.DocTypeID))
                {
                    continue;
                }

                // For example, type D01 for user U7 gives the key D01_U7; the same shape is used
                // by Add, Remove and IsUserDocType.
                string szkey = userDocType.DocTypeID + "_" + SystemParam.Instance.UserInfo.ID;

                //添加用户常用病历
                if (!m_htUserDocType.Contains(szkey))
                {
                    // For duplicate type IDs, the first row is kept.
                    m_htUserDocType.Add(szkey, userDocType);
                }
            }

            return 0; 
        }

        /// <summary>
        /// 添加用户常用病历
        /// </summary>
        /// <param name="userDocType">用户常用病历</param>
        /// <returns>操作结果 0:成功 非0:失败</returns>
        public short AddUserDocType(UserDocType userDocType)
        {
            //判断输入参数是否正确
            if (userDocType == null)
            {
                return 1;
            }

            if (m_htUserDocType == null)
            {
                m_htUserDocType = new Hashtable();
            }

            // The entry changes only the in-memory table; adding a key that already exists does
            // nothing and still returns 0.
            string szkey = userDocType.DocTypeID + "_" + SystemParam.Instance.UserInfo.ID;

            //添加用户常用病历
            if (!m_htUserDocType.Contains(szkey))
            {
                m_htUserDocType.Add(szkey, userDocType);
            }

            return 0;
        }

        /// <summary>
        /// 删除用户常用病历类型
        /// </summary>
        /// <param name="szDocTypeID">病历类型</param>
        /// <returns>操作结果 0:成功 非0:失败</returns>
        public short RemoveUserDocType(string szDocTypeID)
        {
            //若列表为空时不需要删除
            if (m_htUserDocType == null)
            {
                return 0;
            }

            // Removing a key that is not present, like finding no table, still counts as success.
            string szkey = szDocTypeID + "_" + SystemParam.Instance.UserInfo.ID;

            //删除用户常用病历
            if (m_htUserDocType.Contains(szkey))
            {
                m_htUserDocType.Remove(szkey);
            }

            return 0;
        }

        /// <summary>
        /// 判断病历ID是否为用户常用病历
        /// </summary>
        /// <param name="szDocTypeID">病历类型</param>
        /// <returns>0:是 1:失败 2:不是</returns>
        /// 2009年8月3日  增加判断当前用户如果与之前加载的用户不一致的时候，重新加载
        public short IsUserDocType(string szDocTypeID)
        {
            //判断输入参数是否正确
            if (SystemParam.Instance.UserInfo == null)
            {
                return 1;
            }

            if (string.IsNullOrEmpty(szDocTypeID))
            {
                return 2;
            }

            short nRet = 0;

            // The list is loaded on the first call and reloaded when the signed-in user ID differs
            // from the one recorded at the last load; the new ID is recorded before the load runs.
            if (m_htUserDocType == null || m_szCurrentUserID != SystemParam.Instance.UserInfo.ID)
            {
                //若当前用户ID与文件中存储的上个加载的用户ID不一致
                //重新下载文件
                m_szCurrentUserID = SystemParam.Instance.UserInfo.ID;
                nRet = LoadUserDocTypeList();
            }

            //加载用户常用文件失败
            if (nRet != 0)
            {
                return 1;
            }

            //判断是否在列表中
            if (m_htUserDocType == null)
            {
                return 0;
            }

            // Continuing the example, D01 for user U7 returns 0 if D01_U7 was loaded or added and
            // 2 otherwise.
            string szkey = szDocTypeID + "_" + SystemParam.Instance.UserInfo.ID;
            if (!m_htUserDocType.Contains(szkey))
            {
                return 2;
            }

            return 0;
        }
        #endregion

        #region 科室推荐病历
        /// <summary>
        /// 下载科室推荐病历类型列表
        /// </summary>
        /// <returns>操作结果 0:成功 非0:失败</returns>
        private short LoadDeptDocTypeList()
        {
            List<DeptDocType> docTypeList = null;
            short nRet = DataAccess.GetDeptDocTypeList(ref docTypeList);
            if (nRet != 0)
            {
                // The failure returns before the table is created on a first load, so the table
                // stays null and the next IsDeptDocType call tries the download again.
                JalleRix.Common.GlobalMethods.MessageBox.Show("科室病历类型列表下载失败!");
                return 1;
            }

            if (m_htDeptDocType == null)
            {
                m_htDeptDocType = new Hashtable();
            }
            m_htDeptDocType.Clear();

            if ((docTypeList == null) || (docTypeList.Count <= 0))
            {
                return 0;
            }

            string szkey = null;
            for (int i = 0; i < docTypeList.Count; i++)
            {
                DeptDocType ddt = docTypeList[i];
                if ((ddt == null) || string.IsNullOrEmpty(ddt.DocTypeID))
                {
                    continue;
                }

                //用科室ID和病历类型组成关键字
                szkey = ddt.DocTypeID + "_" + ddt.DeptCode;

                if (!m_htDeptDocType.Contains(szkey))
                {
                    //把科室文件类型添加到列表中
                    m_htDeptDocType.Add(szkey, ddt);
                }

                //把病历类型添加到列表中
                if (!m_htDeptDocType.Contains(ddt.DocTypeID))
                {
                    m_htDeptDocType.Add(ddt.DocTypeID, ddt);
                }
            }

            return 0;
        }
       
        /// <summary>
        /// 判断病历ID是否为科室时常病历
        /// </summary>
        /// <param name="szDocTypeID">病历类型</param>
        /// <returns>0:是 1:失败 2:不是</returns>
        public short IsDeptDocType(string szDocTypeID)
        {
            short nRet = 0;

            //若列表为空，继续加载下载列表
            if (m_htDeptDocType == null)
            {
                // The load runs only while the table is null, so once one load succeeds the list
                // is not downloaded again.
                nRet = LoadDeptDocTypeList();
            }

            //下载文件失败
            if (nRet != 0)
            {
                return 1;
            }

            //判断是否在列表中
            if (m_htDeptDocType == null || SystemParam.Instance.UserInfo == null)
            {
                return 0;
            }

            if (string.IsNullOrEmpty(szDocTypeID) || (!m_htDeptDocType.Contains(szDocTypeID)))
            {
                return 0;
            }

            // With the example keys, D01 for a user in department 1020 returns 0, and for a user
            // in department 9999 returns 2.
            string szkey = szDocTypeID + "_" + SystemParam.Instance.UserInfo.DeptCode;

            if (!m_htDeptDocType.Contains(szkey))
            {
                return 2;
            }

            return 0;
        }
        #endregion
    }
}
