/*
 * Fills the structured elements of a newly opened document with data. Initialize hooks a
 * MedDocCtrl's document-opened and system-info-changed events into the lazily created singleton.
 * When a New document opens and was not loaded from cache, HandleStructDataBind first pushes a
 * "key=value|" list into the editor. That list holds user, patient, visit and current-time values.
 * It then runs the bind configs stored for the document type: each config's condition paths are
 * resolved by reflection against the binder, formatted into a query and executed, and the result
 * either triggers a message or close action or produces element text for a second batch
 * replacement. The user/patient/visit text is cached until system info changes, and the configs
 * are cached per document type.
 */
using System;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

using JalleRix.Common;
using JalleRix.CtrlsLib;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.PadWrapper.Baodian;

using JalleRix.DataLayer;

namespace JalleRix.MedDoc.Utility
{
    /// <summary>
    /// 结构元素数据绑定
    /// </summary>
    internal class StructBinder
    {
        #region 字段...

        // StructBinder实例
        private static StructBinder m_instance = null;

        // 数据绑定配置
        private Hashtable m_htBindConfig = null;

        // 固定绑定数据
        private string m_szFixBindData = null;

        #endregion
        
        #region 构造函数...
        
        /// <summary>
        /// 结构元素数据绑定类
        /// </summary>
        private StructBinder()
        { }

        #endregion
        
        #region 属性...

        /// <summary>
        /// StructBinder实例
        /// </summary>
        public static StructBinder Instance
        {
            // Created on first access and reused afterwards; the private constructor keeps this
            // the only way to get an instance.
            get
            {
                if (m_instance == null)
                {
                    m_instance = new StructBinder();
                }

                return m_instance;
            }
        }

        /// <summary>
        /// 用户信息
        /// </summary>
        public UserInfo UserInfo
        {
            // These public properties are the roots for condition paths such as "PatientInfo.ID".
            // GetPropertyValue(string, ref object) starts its reflection walk at the binder
            // itself.
            get { return SystemParam.Instance.UserInfo; }
        }

        /// <summary>
        /// 病人信息
        /// </summary>
        public PatientInfo PatientInfo
        {
            get { return SystemParam.Instance.PatientInfo; }
        }

        /// <summary>
        /// 病人就诊信息
        /// </summary>
        public VisitInfo VisitInfo
        {
            get { return SystemParam.Instance.VisitInfo; }
        }

        /// <summary>
        /// 固定绑定数据
        /// 固定绑定数据为与体单标签无关的用户信息、病人信息和就诊信息的集合
        /// </summary>
        public string FixBindData
        {
            get
            {
                // Cached until MedDocCtrl_SysInfoChanged sets the field to null. If user, patient
                // and visit are all null the result is an empty string, which IsNullOrEmpty treats
                // as uncached, so it is rebuilt on every access.
                if (string.IsNullOrEmpty(m_szFixBindData))
                {
                    // Each part ends with "|", so plain concatenation still gives one well-formed
                    // list, e.g. "k1=a|k2=b|" + "k3=c|". A missing part contributes an empty
                    // string.
                    m_szFixBindData = MakeUserData() + MakePatientData() + MakeVisitData();
                }

                return m_szFixBindData;
            }
        }

        /// <summary>
        /// 绑定的日期格式
        /// </summary>
        public string BindDateFormat
        {
            get { return SystemParam.Instance.SystemOption.BindDateFormat; }
        }

        /// <summary>
        /// 绑定的时间格式
        /// </summary>
        public string BindTimeFormat
        {
            get { return SystemParam.Instance.SystemOption.BindTimeFormat; }
        }

        #endregion
        
        #region 方法...

        /// <summary>
        /// 初始化StructBinder
        /// </summary>
        /// <param name="medDocCtrl">关联的MedDocCtrl实例</param>
        public void Initialize(MedDocCtrl medDocCtrl)
        {
            // 检查MedDocCtrl
            if (medDocCtrl == null
                || medDocCtrl.IsDisposed)
            {
                // Nothing is subscribed for a null or disposed control.
                return;
            }

            // 创建事件处理器
            EventHandler sysInfoChangedHandler = new EventHandler(
                MedDocCtrl_SysInfoChanged);
            // Delegates built on the same singleton instance and method compare equal. The -=
            // calls therefore remove any earlier subscription, so calling Initialize repeatedly
            // never makes the handlers fire twice.
            MedDocCtrl.DocOpenedHandler docOpenedHandler = new MedDocCtrl.DocOpenedHandler(
                MedDocCtrl_DocOpened);

            // 不论是否已经加载了事件，首先退掉事件
            medDocCtrl.DocOpened -= docOpenedHandler;
            medDocCtrl.SysInfoChanged -= sysInfoChangedHandler;

            // 再加载体单打开完成事件
            medDocCtrl.DocOpened += docOpenedHandler;

            // 加载系统信息修改完成事件
            medDocCtrl.SysInfoChanged += sysInfoChangedHandler;
        }

        /// <summary>
        /// 重置StructBinder
        /// </summary>
        /// <param name="sender">事件触发者</param>
        /// <param name="e">事件参数</param>
        private void MedDocCtrl_SysInfoChanged(object sender, EventArgs e)
        {
            // Forces FixBindData to rebuild from the current SystemParam values on its next
            // access.
            m_szFixBindData = null;
        }

        /// <summary>
        /// 体单打开事件
        /// </summary>
        /// <param name="sender">事件触发者</param>
        /// <param name="e">事件参数</param>
        private void MedDocCtrl_DocOpened(object sender, DocOpenedEventArgs e)
        {
            // 检查MedDocCtrl
            MedDocCtrl medDocCtrl = sender as MedDocCtrl;
            // The handler only acts when the event comes from a live MedDocCtrl.
            if (medDocCtrl == null
                || medDocCtrl.IsDisposed)
            {
                return;
            }

            // Binding runs only for the active document. It must exist and be in New state, and it
            // must not have been loaded from cache. Afterwards IsModified is reset so the
            // automatic fill does not count as an edit.
            IDocumentForm documentForm = medDocCtrl.ActiveDocument;

            // 检查体单
            if (documentForm == null
                || documentForm.Document == null)
            {
                return;
            }

            // 检查体单状态
            if (documentForm.Document.DocState != DocumentState.New)
            {
                return;
            }

            // 检查体单的打开方式
            if (documentForm.FromCache == false)
            {
                // 如果是从服务器获取的体单，需要执行数据绑定
                HandleStructDataBind(documentForm);

                // 修改状态为未修改
                documentForm.MedEditor.IsModified = false;
            }
        }

        /// <summary>
        /// 得到基本信息绑定数据
        /// </summary>
        /// <returns>基本信息绑定数据</returns>
        public string GetBaseInfoBindData()
        {
            // The fixed part comes from the cache, but the time entries use a fresh system time on
            // every call. Date keys get BindDateFormat and time keys get BindTimeFormat.
            StringBuilder builder = new StringBuilder();

            builder.Append(FixBindData);

            // 当前时间绑定数据
            DateTime now = SysTimeHelper.Instance.Now;

            builder.Append("yyyy年M月d日");
            builder.Append("=");
            builder.Append(now.ToString(BindDateFormat));

            builder.Append("|");
            builder.Append("yyyy年M月d日 HH:mm");
            builder.Append("=");
            builder.Append(now.ToString(BindTimeFormat));

            builder.Append("|");
            builder.Append("出院日期");
            builder.Append("=");
            builder.Append(now.ToString(BindDateFormat));

            builder.Append("|");
            builder.Append("出院时间");
            builder.Append("=");
            builder.Append(now.ToString(BindTimeFormat));

            builder.Append("|");

            // 只有就诊状态信息不为空时才能替换
            VisitInfo visitInfo = SystemParam.Instance.VisitInfo;
            // The days-in-hospital entry is computed from the visit time to now. It is added only
            // when a visit exists, so otherwise that key stays unreplaced.
            if (visitInfo != null)
            {
                builder.Append("在院天数");
                builder.Append("=");
                builder.Append(GlobalMethods.SysTime.GetInpDays(visitInfo.Time, now));
                builder.Append("|");
            }

            return builder.ToString();
        }

        /// <summary>
        /// 制作用户绑定数据
        /// </summary>
        /// <returns>用户绑定数据</returns>
        private string MakeUserData()
        {
            // An empty string lets FixBindData's concatenation simply omit the user part.
            UserInfo user = SystemParam.Instance.UserInfo;
            if (user == null)
            {
                return string.Empty;
            }

            // 用户信息
            StringBuilder builder = new StringBuilder();

            builder.Append("用户编号");
            builder.Append("=");
            builder.Append(user.ID);

            builder.Append("|");
            builder.Append("用户姓名");
            builder.Append("=");
            builder.Append(user.Name);

            builder.Append("|");
            builder.Append("用户科室");
            builder.Append("=");
            builder.Append(user.DeptName);

            builder.Append("|");

            return builder.ToString();
        }

        /// <summary>
        /// 制作病人绑定数据
        /// </summary>
        /// <returns>病人绑定数据</returns>
        private string MakePatientData()
        {
            PatientInfo patient = SystemParam.Instance.PatientInfo;
            if (patient == null)
            {
                return string.Empty;
            }

            // 病人信息
            StringBuilder builder = new StringBuilder();

            builder.Append("病人编号");
            builder.Append("=");
            builder.Append(patient.ID);

            builder.Append("|");
            builder.Append("病人姓名");
            builder.Append("=");
            builder.Append(patient.Name);

            builder.Append("|");
            builder.Append("病人性别");
            builder.Append("=");
            builder.Append(patient.Gender);

            builder.Append("|");
            builder.Append("病人生日");
            builder.Append("=");
            // The birth date uses the same configured date format as the other date entries.
            builder.Append(patient.BirthTime.ToString(BindDateFormat));

            builder.Append("|");
            builder.Append("病人年龄");
            builder.Append("=");

            // 当前时间
            DateTime now = DateTime.Now;

            // 当前就诊信息可能为空
            if (SystemParam.Instance.VisitInfo != null)
            {
                // Age is measured at the visit time when a visit exists, otherwise at system time.
                // The DateTime.Now initial value is overwritten in both branches.
                now = SystemParam.Instance.VisitInfo.Time;
            }
            else
            {
                now = SysTimeHelper.Instance.Now;
            }

            builder.Append(GlobalMethods.SysTime.GetAgeText(patient.BirthTime, now));

            builder.Append("|");
            builder.Append("病人出生地");
            builder.Append("=");
            builder.Append(patient.BirthPlace);

            builder.Append("|");
            builder.Append("病人家庭住址");
            builder.Append("=");
            builder.Append(patient.FamilyAddr);

            builder.Append("|");
            builder.Append("病人工作单位");
            builder.Append("=");
            builder.Append(patient.Department);

            builder.Append("|");
            builder.Append("病人婚姻状况");
            builder.Append("=");
            builder.Append(patient.Marital);

            builder.Append("|");
            builder.Append("病人民族");
            builder.Append("=");
            builder.Append(patient.RaceName);

            builder.Append("|");

            return builder.ToString();
        }

        /// <summary>
        /// 制作就诊绑定数据
        /// </summary>
        /// <returns>就诊绑定数据</returns>
        private string MakeVisitData()
        {
            // With no visit the whole visit part is omitted.
            VisitInfo visitInfo = SystemParam.Instance.VisitInfo;
            if (visitInfo == null)
            {
                return string.Empty;
            }

            // 就诊信息
            StringBuilder builder = new StringBuilder();

            builder.Append("就诊序号");
            builder.Append("=");
            builder.Append(visitInfo.ID);

            builder.Append("|");
            PatientInfo patientInfo = SystemParam.Instance.PatientInfo;

            builder.Append("门诊号");
            builder.Append("=");
            // Uses the patient's ID, falling back to the visit ID when no patient is set.
            builder.Append(patientInfo == null ? visitInfo.ID : patientInfo.ID);

            builder.Append("|");
            builder.Append("住院号");
            builder.Append("=");
            builder.Append(visitInfo.InpID);

            builder.Append("|");
            builder.Append("就诊时间");
            builder.Append("=");
            // The visit-time, admission-time and admission-date entries all come from the same
            // visit Time, differing only in format.
            builder.Append(visitInfo.Time.ToString(BindTimeFormat));

            builder.Append("|");
            builder.Append("入院时间");
            builder.Append("=");
            builder.Append(visitInfo.Time.ToString(BindTimeFormat));

            builder.Append("|");
            builder.Append("入院日期");
            builder.Append("=");
            builder.Append(visitInfo.Time.ToString(BindDateFormat));

            builder.Append("|");
            builder.Append("就诊科室");
            builder.Append("=");
            builder.Append(visitInfo.DeptName);

            builder.Append("|");
            builder.Append("就诊病区");
            builder.Append("=");
            builder.Append(visitInfo.WardName);

            builder.Append("|");
            builder.Append("就诊护理单元");
            builder.Append("=");
            builder.Append(visitInfo.CareName);

            builder.Append("|");
            // The bed entry and its separator are added only when a bed code exists.
            if (!string.IsNullOrEmpty(visitInfo.BedCode))
            {
                builder.Append("就诊床号");
                builder.Append("=");
                builder.Append(visitInfo.BedCode);

                builder.Append("|");
            }

            return builder.ToString();
        }

        /// <summary>
        /// 得到属性信息
        /// </summary>
        /// <param name="type">类型</param>
        /// <param name="szPropertyName">属性名称</param>
        /// <returns>属性信息</returns>
        private PropertyInfo GetPropertyInfo(Type type, string szPropertyName)
        {
            // 检查参数
            if (type == null
                || GlobalMethods.AppMisc.IsEmptyString(szPropertyName))
            {
                // Null type or empty name gives null, which callers treat as "no such property".
                return null;
            }

            try
            {
                // Type.GetProperty(string) searches public properties case-sensitively and returns
                // null when none matches. An ambiguous match throws; that is logged here and also
                // yields null.
                return type.GetProperty(szPropertyName);
            }
            catch (Exception ex)
            {
                LogManager.Instance.WriteLog("StructBinder.GetPropertyInfo", ex);
                return null;
            }
        }

        /// <summary>
        /// 得到属性的值
        /// </summary>
        /// <param name="obj">对象</param>
        /// <param name="propertyInfo">属性名称</param>
        /// <returns>属性的值</returns>
        private object GetPropertyValue(object obj, PropertyInfo propertyInfo)
        {
            // 检查参数
            if (obj == null
                || propertyInfo == null)
            {
                return null;
            }

            try
            {
                // Exceptions from the getter are logged, and null is returned instead.
                return propertyInfo.GetValue(obj, null);
            }
            catch (Exception ex)
            {
                LogManager.Instance.WriteLog("StructBinder.GetPropertyValue", ex);
                return null;
            }
        }

        /// <summary>
        /// 得到属性指定的值
        /// </summary>
        /// <param name="szPropertyText">属性文本</param>
        /// <param name="objValue">属性的值</param>
        /// <returns>得到属性指定的值是否成功</returns>
        private bool GetPropertyValue(string szPropertyText, ref object objValue)
        {
            // 属性文本以.分割
            string[] szPropertys = szPropertyText.Split(new char[] { '.' });
            if (szPropertys == null)
            {
                return false;
            }

            // The walk starts at the binder. For "PatientInfo.ID" the first step reads
            // this.PatientInfo and the next step reads that object's ID. Empty segments are
            // skipped. A segment naming no property leaves the current object unchanged, so
            // "PatientInfo.X" yields the PatientInfo object itself. Once a step yields null, the
            // remaining segments are skipped.
            object obj = this;

            // 通过反射得到最后的属性值
            for (int i = 0; i < szPropertys.Length; i++)
            {
                // 获取属性名称
                string szProperty = szPropertys[i];
                if (obj == null
                    || GlobalMethods.AppMisc.IsEmptyString(szProperty))
                {
                    continue;
                }

                // 得到属性信息
                PropertyInfo propertyInfo = GetPropertyInfo(obj.GetType(), szProperty);

                if (propertyInfo != null)
                {
                    obj = GetPropertyValue(obj, propertyInfo);
                }
            }

            // If no segment resolved, obj is still the binder and objValue keeps the caller's
            // value. The method still returns true, e.g. "X" leaves objValue null.
            if (obj != this)
            {
                objValue = obj;
            }

            return true;
        }

        /// <summary>
        /// 得到MedDocCtrl控件
        /// </summary>
        /// <param name="documentForm">体单窗体</param>
        /// <returns>MedDocCtrl控件</returns>
        private MedDocCtrl GetMedDocCtrl(IDocumentForm documentForm)
        {
            // 检查体单窗体
            if (documentForm == null || documentForm.IsDisposed)
            {
                return null;
            }

            // Walks from the document's dock panel up the Parent chain to the first enclosing
            // MedDocCtrl. It stops at a disposed control or the top, returning null when none is
            // found.
            MedDocCtrl medDocCtrl = null;

            // 查找MedDocCtrl控件
            for (Control element = documentForm.DockHandler.DockPanel;
                element != null && !element.IsDisposed;
                element = element.Parent)
            {
                medDocCtrl = element as MedDocCtrl;
                if (medDocCtrl != null)
                {
                    return medDocCtrl;
                }
            }

            return medDocCtrl;
        }

        /// <summary>
        /// 得到数据绑定配置信息
        /// </summary>
        /// <param name="szDocTypeID">体单类型编号</param>
        /// <returns>数据绑定配置信息</returns>
        private List<BindConfigInfo> GetBindConfigInfos(string szDocTypeID)
        {
            // 体单类型编号为空
            if (GlobalMethods.AppMisc.IsEmptyString(szDocTypeID))
            {
                return null;
            }

            List<BindConfigInfo> bindConfigInfos = null;

            // 检查哈希表
            if (m_htBindConfig == null)
            {
                // The per-document-type cache is created on first use.
                m_htBindConfig = new Hashtable();
            }

            // 以体单类型编号为键，尝试从哈希表中获取
            bindConfigInfos = m_htBindConfig[szDocTypeID] as List<BindConfigInfo>;
            if (bindConfigInfos != null && bindConfigInfos.Count <= 0)
            {
                return null;
            }

            if (bindConfigInfos == null)
            {
                // 如果没有获取到，则尝试访问数据库
                short iResult = DataAccess.GetElementBindConfig(
                    szDocTypeID, ref bindConfigInfos);

                // 获取数据失败
                if (iResult != 0)
                {
                    return null;
                }

                // 查询数据为空
                if (bindConfigInfos == null || bindConfigInfos.Count <= 0)
                {
                    // Only non-empty successful results are stored. A failed query or an empty
                    // result is not cached, so the database is asked again on the next call for
                    // that type. Add is reached only after the lookup missed, so the key is not
                    // yet present.
                    return null;
                }

                // 添加到哈希表中
                m_htBindConfig.Add(szDocTypeID, bindConfigInfos);
            }

            return bindConfigInfos;
        }

        /// <summary>
        /// 根据格式串生成字符串
        /// </summary>
        /// <param name="szFormatText">格式串</param>
        /// <param name="args">字符串数组</param>
        /// <returns>生成结果</returns>
        private string FormatString(string szFormatText, params string[] args)
        {
            try
            {
                // The string[] is passed as the params object[] itself, so its elements fill {0},
                // {1}, … and null elements format as empty. For example "{0}-{1}" with ["A","B"]
                // gives "A-B". A placeholder beyond the array length throws; that is logged, and
                // null is returned, which callers skip as empty.
                return string.Format(szFormatText, args);
            }
            catch (Exception ex)
            {
                LogManager.Instance.WriteLog("StructBinder.FormatString", ex);
                return null;
            }
        }

        /// <summary>
        /// 处理元素数据绑定
        /// </summary>
        /// <param name="documentForm">体单窗体</param>
        public void HandleStructDataBind(IDocumentForm documentForm)
        {
            // 检查体单窗体
            if (documentForm == null || documentForm.IsDisposed)
            {
                return;
            }

            // 检查体单
            DocumentInfo documentInfo = documentForm.Document;
            if (documentInfo == null
                || documentInfo.DocState == DocumentState.Void)
            {
                // Void documents are never bound.
                return;
            }

            List<BindConfigInfo> bindConfigInfos = null;

            // 获取数据绑定配置
            bindConfigInfos = GetBindConfigInfos(documentInfo.DocTypeID);
            if (bindConfigInfos == null)
            {
                // With no configs the base replacement still runs, and the loop simply does
                // nothing.
                bindConfigInfos = new List<BindConfigInfo>();
            }

            // Progress has Count+1 steps: step 1 covers the base-info replacement for New
            // documents, and step i+2 covers config i.
            WorkProcess.Instance.Initialize(
                documentForm as Control, bindConfigInfos.Count + 1,
                "正在执行自动填写，请稍候...");

            // 新建的体单进行基本消息替换
            if (documentInfo.DocState == DocumentState.New)
            {
                // 基本信息替换
                documentForm.MedEditor.SetElementValue(
                    GetBaseInfoBindData(),
                    false);
            }

            WorkProcess.Instance.Show(null, 1);

            StringBuilder stringBuilder = new StringBuilder();

            short iResult = 0;
            for (int i = 0; i < bindConfigInfos.Count; i++)
            {
                // Progress advances before the cancel check. Canceling skips the remaining
                // configs, but text already collected is still applied after the loop.
                WorkProcess.Instance.Show(null, i + 2);
                if (WorkProcess.Instance.Canceled)
                {
                    // 退出绑定
                    break;
                }

                // A config is used only when its element template, source and condition are all
                // non-empty.
                BindConfigInfo bindConfigInfo = bindConfigInfos[i];

                // 可执行数据绑定的配置
                if (bindConfigInfo != null
                    && !GlobalMethods.AppMisc.IsEmptyString(bindConfigInfo.BindElement)
                    && !GlobalMethods.AppMisc.IsEmptyString(bindConfigInfo.BindSource)
                    && !GlobalMethods.AppMisc.IsEmptyString(bindConfigInfo.SqlCondition))
                {
                    string szBindElement = bindConfigInfo.BindElement.Trim();

                    // 得到sql绑定条件
                    string szSqlCondition = bindConfigInfo.SqlCondition.Trim();

                    // 得到条件参数
                    string[] szConditionParams = szSqlCondition.Split(new char[] { ';' });
                    // One slot per ';'-separated part, kept by position so part j fills {j}. A
                    // slot whose part is empty or unresolved stays null and formats as empty text.
                    string[] szParams = new string[szConditionParams.Length];

                    // 通过反射将生成的条件赋值给数组变量中
                    for (int j = 0; j < szConditionParams.Length; j++)
                    {
                        // For example, the condition "PatientInfo.ID;VisitInfo.ID" resolves both
                        // paths on the binder and gives {0} and {1} for the source.
                        string szConditionParam = szConditionParams[j].Trim();
                        if (!GlobalMethods.AppMisc.IsEmptyString(szConditionParam))
                        {
                            object objValue = null;

                            // 得到条件参数值
                            if (GetPropertyValue(
                                szConditionParam, ref objValue))
                            {
                                // Only string results are kept; any other type becomes null
                                // through the as cast. Single quotes are doubled so the value can
                                // sit inside a quoted SQL literal, e.g. a'b becomes a''b.
                                string szValue = objValue as string;
                                szParams[j] = szValue == null ? null : szValue.Replace("'", "''");
                            }
                        }
                    }

                    string szBindSource = bindConfigInfo.BindSource.Trim();
                    // Null from a formatting failure counts as empty, and the config is skipped.
                    szBindSource = FormatString(szBindSource, szParams);

                    if (!GlobalMethods.AppMisc.IsEmptyString(szBindSource))
                    {
                        string[] szResultDatas = null;

                        // 数据绑定
                        iResult = DataAccess.ExecuteBindQuery(
                            szBindSource, bindConfigInfo.SourceType,
                            ref szResultDatas);

                        // The action test looks only at the first returned value. The whole result
                        // array fills the element template's placeholders.
                        if (iResult == 0
                            && szResultDatas != null
                            && szResultDatas.Length > 0)
                        {
                            // 执行自动操作
                            if (PerformAction(bindConfigInfo, szResultDatas[0],
                                documentForm))
                            {
                                // 退出绑定
                                break;
                            }

                            // 绑定元素名称
                            szBindElement = FormatString(szBindElement, szResultDatas);

                            // Formatted texts are appended with no separator added between them,
                            // and the whole batch goes to SetElementValue in one call.
                            if (!GlobalMethods.AppMisc.IsEmptyString(szBindElement))
                            {
                                stringBuilder.Append(szBindElement);
                            }
                        }
                    }
                }
            }

            // A close action in PerformAction may have disposed the form, so it is checked again
            // before writing.
            if (documentForm != null && !documentForm.IsDisposed)
            {
                // 刷新自动绑定元素
                if (documentForm.DocumentType == DocumentType.Baodian)
                {
                    // Baodian editors are cast directly and refresh their auto-bind elements
                    // before the batch replacement.
                    BaodianCtrl baodianCtrl = (BaodianCtrl)documentForm.MedEditor;
                    baodianCtrl.RefreshAutoBindElement();
                }

               // 绑定元素替换
                documentForm.MedEditor.SetElementValue(
                    stringBuilder.ToString(),
                    false);
            }

            // Reached after normal completion, a cancel or a break, so the progress display is
            // always closed on these paths.
            WorkProcess.Instance.Close();
        }
       
        /// <summary>
        /// 执行自动操作
        /// </summary>
        /// <param name="configInfo">数据绑定配置信息</param>
        /// <param name="szResultData">查询到的结果数据</param>
        /// <param name="documentForm">体单窗体</param>
        /// <returns>执行是否成功</returns>
        private bool PerformAction(BindConfigInfo configInfo,
            string szResultData, IDocumentForm documentForm)
        {
            // 执行内容
            if (configInfo.PerformAction == 0)
            {
                // PerformAction 0 means no action. False lets HandleStructDataBind continue with
                // the element text.
                return false;
            }

            // 执行条件
            if (configInfo.PerformCondition == "等于")
            {
                // Plain string equality, so a null result matches only a null condition value.
                if (szResultData != configInfo.ConditionData)
                {
                    return false;
                }
            }
            else if (configInfo.PerformCondition == "不等于")
            {
                if (szResultData == configInfo.ConditionData)
                {
                    return false;
                }
            }
            else if (configInfo.PerformCondition == "包含")
            {
                // An empty or null result never satisfies either "contains" test.
                if (string.IsNullOrEmpty(szResultData))
                {
                    return false;
                }

                if (!szResultData.Contains(configInfo.ConditionData))
                {
                    return false;
                }
            }
            else if (configInfo.PerformCondition == "不包含")
            {
                if (string.IsNullOrEmpty(szResultData))
                {
                    return false;
                }

                if (szResultData.Contains(configInfo.ConditionData))
                {
                    return false;
                }
            }
            else
            {
                // Any other condition text compares as integers, and a value that fails to parse
                // on either side means no action. For example, result "5" with "大于" and condition
                // "3" passes, since 5 <= 3 is false. Text matching none of the known comparisons
                // passes once both sides parse.
                int iResultData = 0;
                if (!int.TryParse(szResultData, out iResultData))
                {
                    return false;
                }

                int conditionData = 0;
                if (!int.TryParse(configInfo.ConditionData, out conditionData))
                {
                    return false;
                }

                if (configInfo.PerformCondition == "大于")
                {
                    if (iResultData <= conditionData)
                    {
                        return false;
                    }
                }
                else if (configInfo.PerformCondition == "大于等于")
                {
                    if (iResultData < conditionData)
                    {
                        return false;
                    }
                }
                else if (configInfo.PerformCondition == "小于")
                {
                    if (iResultData >= conditionData)
                    {
                        return false;
                    }
                }
                else if (configInfo.PerformCondition == "小于等于")
                {
                    if (iResultData > conditionData)
                    {
                        return false;
                    }
                }
            }

            // 提示类型
            MessageBoxIcon messageBoxIcon = MessageBoxIcon.None;
            // Info, Warning and Error map to icons. Any other message type leaves None, and no
            // message is shown.
            if (configInfo.MessageType == MessageType.Info)
            {
                messageBoxIcon = MessageBoxIcon.Information;
            }
            else if (configInfo.MessageType == MessageType.Warning)
            {
                messageBoxIcon = MessageBoxIcon.Warning;
            }
            else if (configInfo.MessageType == MessageType.Error)
            {
                messageBoxIcon = MessageBoxIcon.Error;
            }

            // 检查MedDocCtrl
            MedDocCtrl medDocCtrl = GetMedDocCtrl(documentForm);

            // 配置不为无提示
            if (messageBoxIcon != MessageBoxIcon.None)
            {
                // The message is owned by the enclosing MedDocCtrl when one is alive, otherwise by
                // the document form.
                if (medDocCtrl != null && medDocCtrl.IsDisposed == false)
                {
                    GlobalMethods.MessageBox.Show(
                        medDocCtrl, configInfo.MessageData, messageBoxIcon);
                }
                else
                {
                    GlobalMethods.MessageBox.Show(
                        documentForm as Control,
                        configInfo.MessageData, messageBoxIcon);
                }
            }

            // 配置为关闭体单
            if (configInfo.PerformAction == 1)
            {
                // Closing goes through MedDocCtrl.CloseDocument when the control was found.
                // Otherwise the dock handler closes the form directly.
                if (medDocCtrl == null || medDocCtrl.IsDisposed == true)
                {
                    documentForm.DockHandler.Close();
                }
                else
                {
                    medDocCtrl.CloseDocument(documentForm, false, true);
                }
            }

            // True is returned whenever the condition held, even if only a message was shown, and
            // it ends the caller's binding loop.
            return true;
        }

        #endregion
   }
}
