/*
 * Defines event argument classes that carry information about the current medical document from
 * MedDocCtrl to outside handlers. DocumentEventArgs holds the shared document, patient, visit and
 * user fields, with public getters and internal setters. Its Initialize copies those fields from a
 * DocumentInfo and a UserInfo. The static Create factories of the base, save, update and cancel
 * classes each build an instance, call Initialize and then add their own keyword, id or time
 * values. The opened and closed classes fill only id, type id and title directly. ToString builds
 * a semicolon-separated line that subclasses extend. Three standalone classes carry template-save,
 * title-change and full-screen data.
 */
using System;

namespace JalleRix.MedDoc
{
    /// <summary>
    /// MedDocCtrl控件的一些事件的参数类
    /// 此类提供一些方法，将MedDocCtrl控件内当前病历的相关信息作为参数，
    /// 传递给外部的事件处理函数。
    /// </summary>
    public class DocumentEventArgs : EventArgs
    {
        /// <summary>
        /// 获取病历的ID号
        /// </summary>
        public string DocID
        {
            get { return m_szDocID; }
            internal set { m_szDocID = value; }
        }
        /// <summary>
        /// 获取病历的类型ID
        /// </summary>
        public string DocTypeID
        {
            get { return m_szDocTypeID; }
            internal set { m_szDocTypeID = value; }
        }
        /// <summary>
        /// 获取病历的标题
        /// </summary>
        public string DocTitle
        {
            get { return m_szDocTitle; }
            internal set { m_szDocTitle = value; }
        }
        /// <summary>
        /// 获取病历的创建者的ID
        /// </summary>
        public string UserID
        {
            get { return m_szUserID; }
            internal set { m_szUserID = value; }
        }
        /// <summary>
        /// 获取病历的创建者的姓名
        /// </summary>
        public string UserName
        {
            get { return m_szUserName; }
            internal set { m_szUserName = value; }
        }
        /// <summary>
        /// 获取病人的ID号
        /// </summary>
        public string PatientID
        {
            get { return m_szPatientID; }
            internal set { m_szPatientID = value; }
        }
        /// <summary>
        /// 获取病人的姓名
        /// </summary>
        public string PatientName
        {
            get { return m_szPatientName; }
            internal set { m_szPatientName = value; }
        }
        /// <summary>
        /// 获取本次就诊的ID
        /// </summary>
        public string VisitID
        {
            get { return m_szVisitID; }
            internal set { m_szVisitID = value; }
        }
        /// <summary>
        /// 获取本次就诊的就诊类型；是否住院
        /// </summary>
        public DataLayer.VisitType VisitType
        {
            get { return m_eVisitType; }
            internal set { m_eVisitType = value; }
        }
        /// <summary>
        /// 获取就诊时间
        /// </summary>
        public DateTime VisitTime
        {
            get { return m_dtVisitTime; }
            internal set { m_dtVisitTime = value; }
        }
        /// <summary>
        /// 获取本次就诊的所在科室的ID
        /// </summary>
        public string VisitDeptCode
        {
            get { return m_szVisitDeptCode; }
            internal set { m_szVisitDeptCode = value; }
        }
        /// <summary>
        /// 获取本次就诊的所在科室的名称
        /// </summary>
        public string VisitDeptName
        {
            get { return m_szVisitDeptName; }
            internal set { m_szVisitDeptName = value; }
        }

        /// <summary>
        /// The fields are protected so the opened and closed subclasses can set them without
        /// Initialize. Every string starts empty, the visit type starts as IP and the visit time
        /// starts as the moment of construction, and any field Initialize does not reach keeps
        /// these defaults.
        /// </summary>
        protected string m_szDocID = string.Empty;              // 病历ID
        protected string m_szDocTypeID = string.Empty;          // 病历类型ID
        protected string m_szDocTitle = string.Empty;           // 病历标题
        protected string m_szPatientID = string.Empty;          // 病人ID
        protected string m_szPatientName = string.Empty;        // 病人姓名
        protected string m_szUserID = string.Empty;             // 病历创建者ID
        protected string m_szUserName = string.Empty;           // 病历创建者姓名
        protected string m_szVisitID = string.Empty;            // 就诊ID
        protected DataLayer.VisitType m_eVisitType = DataLayer.VisitType.IP;  // 就诊类型
        protected DateTime m_dtVisitTime = DateTime.Now;       // 就诊时间
        protected string m_szVisitDeptCode = string.Empty;      // 就诊科室编码
        protected string m_szVisitDeptName = string.Empty;      // 就诊科室名称

        /// <summary>
        /// 此函数用于从病历类信息属性获得信息，并填充到事件的参数类对象中去；
        /// 仅在本类内部使用，外部程序不能调用
        /// </summary>
        /// <param name="document">当前病历信息数据类</param>
        /// <param name="userInfo">用户信息类</param>
        internal void Initialize(Document.DocumentInfo document, DataLayer.UserInfo userInfo)
        {
            // 获取病历执行人信息
            if (!object.Equals(userInfo, null))
            {
                // Reached only for a non-null userInfo. A null user leaves the user ID and name
                // empty, and the document fields are still filled.
                m_szUserID = userInfo.ID;
                m_szUserName = userInfo.Name;
            }

            // 获取病历控件上病历的相关信息
            if (document != null)
            {
                // A null document leaves every document, patient and visit field at its default,
                // including a visit time equal to the construction time.
                m_szDocID = document.DocID;
                m_szDocTypeID = document.DocTypeID;
                m_szDocTitle = document.DocTitle;
                m_szPatientID = document.PatientID;
                m_szPatientName = document.PatientName;
                m_szVisitID = document.VisitID;

                // The comparison is an exact, case-sensitive string match. "OP", an empty string,
                // null or a lower-case "ip" all map to OP.
                if (document.VisitType == "IP")
                {
                    m_eVisitType = DataLayer.VisitType.IP;
                }
                else
                {
                    m_eVisitType = DataLayer.VisitType.OP;
                }
                m_dtVisitTime = document.VisitTime;
                m_szVisitDeptCode = document.DeptCode;
                m_szVisitDeptName = document.DeptName;
            }
        }

        /// <summary>
        /// 创建一个事件参数对象，此对象包含相关信息；
        /// 函数仅在此类内部使用，外部程序不能调用
        /// </summary>
        /// <param name="document">病历数据对象</param>
        /// <param name="userInfo">用户信息数据对象</param>
        /// <returns>事件参数对象</returns>
        internal static DocumentEventArgs Create(Document.DocumentInfo document, DataLayer.UserInfo userInfo)
        {
            // Both parameters may be null, because only Initialize reads them and it checks each
            // one.
            DocumentEventArgs temp = new DocumentEventArgs();
            temp.Initialize(document, userInfo);
            return temp;
        }
        /// <summary>
        /// 返回当前类的字符串
        /// </summary>
        /// <returns>当前类的字符串</returns>
        public override string ToString()
        {
            // Writes twelve values in a fixed order, joined by semicolons, with no escaping of the
            // values. The visit type is written as IP or OP, and the visit time is written to the
            // second in 24-hour form.
            return string.Format("{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11}", m_szDocID, m_szDocTypeID, m_szDocTitle, m_szUserID, m_szUserName,
                m_szPatientID, m_szPatientName, m_szVisitID, (m_eVisitType == DataLayer.VisitType.IP) ? "IP" : "OP",
                m_dtVisitTime.ToString("yyyy-MM-dd HH:mm:ss"), m_szVisitDeptCode, m_szVisitDeptName);
        }
    }

    /// <summary>
    /// 病历保存事件的参数类
    /// 扩展了DocumentEventArgs类，提供了病历创建时间、保存时间、关键词等参数和方法
    /// </summary>
    public class DocSavedEventArgs : DocumentEventArgs
    {
        /// <summary>
        /// Both times stay at DateTime's default unless set through Create or the internal setters.
        /// </summary>
        private DateTime m_dtSaveTime;                              // 病历保存时间
        private DateTime m_dtCreateTime;                            // 病历创建时间

        /// <summary>
        /// 获取病历的保存时间
        /// </summary>
        public DateTime SaveTime
        {
            get { return m_dtSaveTime; }
            internal set { m_dtSaveTime = value; }
        }
        /// <summary>
        /// 获取病历的创建时间
        /// </summary>
        public DateTime CreateTime
        {
            get { return m_dtCreateTime; }
            internal set { m_dtCreateTime = value; }
        }

        private string m_szDocKeyWord = string.Empty;             // 病历关键词
        /// <summary>
        /// 获取病历的关键词
        /// </summary>
        public string DocKeyWord
        {
            get { return m_szDocKeyWord; }
            internal set { m_szDocKeyWord = value; }
        }

        /// <summary>
        /// 创建一个保存事件的参数类对象
        /// 包含病历相关信息
        /// 仅在内部使用，外部程序不能调用
        /// </summary>
        /// <param name="document">病历数据对象</param>
        /// <param name="userInfo">当前用户信息</param>
        /// <returns>保存病历事件参数对象</returns>
        internal static DocSavedEventArgs Create(Document.DocumentInfo document, DataLayer.UserInfo userInfo, string szDocKeyWord)
        {
            // The base Create returns the base type, so this factory builds its own instance and
            // calls Initialize on it.
            DocSavedEventArgs temp = new DocSavedEventArgs();
            temp.Initialize(document, userInfo);
            temp.DocKeyWord = szDocKeyWord;
            // Here the document is used directly, so this factory needs a non-null document even
            // though Initialize accepts null. CreateTime comes from the document, while SaveTime
            // is read from SysTimeHelper when the arguments are built.
            temp.CreateTime = document.GetUIDisplayTime();
            temp.SaveTime = DataLayer.SysTimeHelper.Instance.Now;
            return temp;
        }
        /// <summary>
        /// 返回当前参数类的字符串
        /// </summary>
        /// <returns>当前类的字符串</returns>
        public override string ToString()
        {
            // Appends keyword, create time and save time to the base line, giving fifteen
            // semicolon-separated values.
            return string.Format("{0};{1};{2};{3}", base.ToString(), m_szDocKeyWord, m_dtCreateTime.ToString("yyyy-MM-dd HH:mm:ss"), m_dtSaveTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }

    /// <summary>
    /// 病历创改事件的参数类
    /// 扩展了DocumentEventArgs类，提供了病历创改时间、原病历ID、关键词等参数和方法
    /// </summary>
    public class DocUpdatedEventArgs : DocumentEventArgs
    {
        /// <summary>
        /// Unlike the keyword, this field starts as null. String.Format writes a null value as an
        /// empty string in ToString.
        /// </summary>
        private string m_szDocOldID;                            //原病历ID

        /// <summary>
        /// 获取原病历ID
        /// </summary>
        public string DocOldID
        {
            get { return m_szDocOldID; }
            internal set { m_szDocOldID = value; }
        }

        private DateTime m_dtUpdateTime;                        // 病历创改时间

        /// <summary>
        /// 获得病历创改时间
        /// </summary>
        public DateTime UpdateTime
        {
            get { return m_dtUpdateTime; }
            internal set { m_dtUpdateTime = value; }
        }
        private string m_szKeyWord = string.Empty;              // 病历的关键词
        /// <summary>
        /// 获取病历的关键词
        /// </summary>
        public string DocKeyWord
        {
            get { return m_szKeyWord; }
            internal set { m_szKeyWord = value; }
        }

        /// <summary>
        /// 创建一个病历创改事件的参数类对象，此类包含病历的相关信息；
        /// 仅在内部使用，外部程序不能调用
        /// </summary>
        /// <param name="document">病历数据对象</param>
        /// <param name="userInfo">当前用户信息</param>
        /// <returns>病历创改事件的参数类对象</returns>
        internal static DocUpdatedEventArgs Create(Document.DocumentInfo document, DataLayer.UserInfo userInfo, string szDocOldID, string szDocKeyWord)
        {
            // Only Initialize reads the document, so a null document is accepted here. UpdateTime
            // is read from SysTimeHelper when the arguments are built.
            DocUpdatedEventArgs temp = new DocUpdatedEventArgs();
            temp.Initialize(document, userInfo);
            temp.DocOldID = szDocOldID;
            temp.DocKeyWord = szDocKeyWord;
            temp.UpdateTime = DataLayer.SysTimeHelper.Instance.Now;
            return temp;
        }
        /// <summary>
        /// 返回当前类的字符串
        /// </summary>
        /// <returns>当前类的字符串</returns>
        public override string ToString()
        {
            // Appends keyword, old ID and update time to the base line, giving fifteen values.
            return string.Format("{0};{1};{2};{3}", base.ToString(), m_szKeyWord, m_szDocOldID, m_dtUpdateTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }

    /// <summary>
    /// 病历作废事件的参数类
    /// 扩展病历作废的相关信息
    /// </summary>
    public class DocCanceledEventArgs : DocumentEventArgs
    {
        /// <summary>
        /// Set only from the caller's dtOperateTime argument in Create, not from a clock.
        /// </summary>
        private DateTime m_dtCancelTime;                            // 病历作废时间

        /// <summary>
        /// 获取病历作废时间
        /// </summary>
        public DateTime CancelTime
        {
            get { return m_dtCancelTime; }
            internal set { m_dtCancelTime = value; }
        }

        /// <summary>
        /// 创建一个病历作废事件触发时的参数对象
        /// 此类包含病历的相关信息
        /// 仅在内部使用，外部程序不能调用
        /// </summary>
        /// <param name="document">病历数据对象</param>
        /// <param name="userInfo">当前用户对象</param>
        /// <returns>病历作废事件参数对象</returns>
        internal static DocCanceledEventArgs Create(Document.DocumentInfo document, DataLayer.UserInfo userInfo, DateTime dtOperateTime)
        {
            DocCanceledEventArgs temp = new DocCanceledEventArgs();
            temp.Initialize(document, userInfo);
            // The cancel time is taken as passed rather than read from SysTimeHelper, which
            // differs from the save and update factories.
            temp.CancelTime = dtOperateTime;
            return temp;
        }

        /// <summary>
        /// 返回当前参数类字符串
        /// </summary>
        /// <returns>参数类字符串</returns>
        public override string ToString()
        {
            // Appends the cancel time to the base line, giving thirteen values.
            return string.Format("{0};{1}", base.ToString(), m_dtCancelTime.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }

    /// <summary>
    /// 病历打开事件的数据类
    /// 扩充了病历的基本信息
    /// </summary>
    public class DocOpenedEventArgs : DocumentEventArgs
    {
        /// <summary>
        /// Only ID, type ID and title are set here. User, patient and visit fields keep their
        /// defaults because Initialize is not called.
        /// </summary>
        public DocOpenedEventArgs(string szDocID, string szDocTypeID, string szDocTitle)
        {
            m_szDocID = szDocID;
            m_szDocTypeID = szDocTypeID;
            m_szDocTitle = szDocTitle;
        }
    }

    /// <summary>
    /// 病历关闭事件的数据类
    /// 扩充了病历的基本信息
    /// </summary>
    public class DocClosedEventArgs : DocumentEventArgs
    {
        /// <summary>
        /// As for the opened arguments, only these three fields are filled and the others keep
        /// their defaults.
        /// </summary>
        public DocClosedEventArgs(string szDocID, string szDocTypeID, string szDocTitle)
        {
            m_szDocID = szDocID;
            m_szDocTypeID = szDocTypeID;
            m_szDocTitle = szDocTitle;
        }
    }

    /// <summary>
    /// 保存为个性化模板事件的参数类
    /// </summary>
    public class UserTempletSavedEventArgs : EventArgs
    {
        /// <summary>
        /// These initial values are replaced in the constructor by whatever is passed, including
        /// null, and no setter can change them afterwards.
        /// </summary>
        private string m_szCurrDocID = string.Empty;        // 病历ID
        private string m_szTempletID = string.Empty;        // 模板ID
        private string m_szTempletName = string.Empty;      // 模板名称
        /// <summary>
        /// 病历ID
        /// </summary>
        public string CurrDocID
        {
            get { return m_szCurrDocID; }
        }
        /// <summary>
        /// 模板ID
        /// </summary>
        public string TempletID
        {
            get { return m_szTempletID; }
        }
        /// <summary>
        /// 模板名称
        /// </summary>
        public string TempletName
        {
            get { return m_szTempletName; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public UserTempletSavedEventArgs(string szCurrDocID, string szTempletID, string szTempletName)
        {
            m_szCurrDocID = szCurrDocID;
            m_szTempletID = szTempletID;
            m_szTempletName = szTempletName;
        }
    }

    /// <summary>
    /// 文档标题改变事件的参数类
    /// </summary>
    public class DocTitleModifiedEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor overwrites both initial values with the passed arguments, null included,
        /// and the values are read-only after that.
        /// </summary>
        private string m_szCurrDocID = string.Empty;      // 病历ID
        private string m_szDocTitle = string.Empty;       // 病历标题
        /// <summary>
        /// 病历ID
        /// </summary>
        public string CurrDocID
        {
            get { return m_szCurrDocID; }
        }
        /// <summary>
        /// 病历标题
        /// </summary>
        public string DocTitle
        {
            get { return m_szDocTitle; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public DocTitleModifiedEventArgs(string szCurrDocID, string szDocTitle)
        {
            m_szCurrDocID = szCurrDocID;
            m_szDocTitle = szDocTitle;
        }
    }

    /// <summary>
    /// 全屏状态改变事件的参数
    /// </summary>
    public class FullScreenButtonClickEventArgs : EventArgs
    {
        private bool m_bFullScreen;

        /// <summary>
        /// 获取当前的全屏状态
        /// </summary>
        public bool FullScreen
        {
            get { return m_bFullScreen; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="bFullScreen">当前的全屏状态</param>
        public FullScreenButtonClickEventArgs(bool bFullScreen)
        {
            // Stores the full-screen state given by the caller. The class has no other way to set
            // it.
            m_bFullScreen = bFullScreen;
        }
    }
}
