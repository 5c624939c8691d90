/*
 * Runs quality checks on the active document and shows the results in a docked bug window. A
 * single shared instance is created on first access, and Initialize must receive the host control
 * before CheckDocument does anything. CheckDocument gathers the current user, patient and visit,
 * plus the document's plain text and type name. It feeds these to a reused QCEngine and combines
 * the engine's findings with the editor's element checks. It then either closes the bug window or
 * creates or refreshes it with both lists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using JalleRix.DataLayer;
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.DockForms;
using JalleRix.MedDoc.SysCache;
using JalleRix.MedQC;
using JalleRix.PadWrapper;
using JalleRix.CtrlsLib;

namespace JalleRix.MedDoc.Utility
{
    /// <summary>
    /// 病历质控辅助类
    /// </summary>
    internal class BugChecker
    {
        #region 静态属性
        /// <summary>
        /// 实例
        /// </summary>
        public static BugChecker Instance
        {
            // Created lazily on first read; with the private constructor, this is the only way to
            // obtain an instance.
            get
            {
                if (m_instance == null)
                {
                    m_instance = new BugChecker();
                }
                return m_instance;
            }
        }
        #endregion

        #region 静态变量
        private static BugChecker m_instance;
        #endregion

        #region 成员变量
        /// <summary>
        /// Host control set by Initialize; every check goes through its active document.
        /// </summary>
        private MedDocCtrl m_MedDocCtrl;
        /// <summary>
        /// Created on the first check and kept, so later checks refill its inputs and reinitialize
        /// it.
        /// </summary>
        private QCEngine m_qualityControlEngine;
        /// <summary>
        /// Reused across checks; recreated when null or disposed.
        /// </summary>
        private DocumentBugForm m_frmDocumentBug;
        #endregion

        #region 构造函数
        private BugChecker()
        {
        }
        #endregion

        #region 公有函数
        /// <summary>
        /// 初始化质控辅助类
        /// </summary>
        /// <param name="medDocCtrl"></param>
        public void Initialize(MedDocCtrl medDocCtrl)
        {
            // A null or disposed control is ignored and leaves any earlier host in place.
            if (medDocCtrl == null || medDocCtrl.IsDisposed)
            {
                return;
            }
            m_MedDocCtrl = medDocCtrl;
        }


        /// <summary>
        /// 检查病历
        /// </summary>
        public Int16 CheckDocument(Boolean bShowSaveButton)
        {
            // Returns VOID when a check cannot run or finds nothing. Returns ERROR only after the
            // bug window has been shown with at least one finding. bShowSaveButton is passed
            // through to that window.
            if (m_MedDocCtrl == null || m_MedDocCtrl.IsDisposed)
            {
                return TypeConstant.VOID;
            }
            IDocumentForm form = m_MedDocCtrl.ActiveDocument;
            if (form == null || form.Document == null)
            {
                return TypeConstant.VOID;
            }
            if (form.Document.DocState == DocumentState.UnAvailable)
            {
                return TypeConstant.VOID;
            }
            //用户信息
            UserInfo userInfo = SystemParam.Instance.UserInfo;
            //病人信息
            PatientInfo patientInfo = SystemParam.Instance.PatientInfo;
            //病人就诊信息
            VisitInfo visitInfo = SystemParam.Instance.VisitInfo;
            //如果系统未获取到必要的信息
            if (userInfo == null || patientInfo == null || visitInfo == null)
            {
                return TypeConstant.VOID;
            }

            String szDocText = null;
            // A failed read or empty text ends the check with VOID before the engine is touched.
            Int16 nResult = form.MedEditor.GetPureTextData(ref szDocText);
            if (nResult != TypeConstant.SUCCESS || GlobalMethods.AppMisc.IsEmptyString(szDocText))
            {
                return TypeConstant.VOID;
            }

            //取得病历类型名
            String docTypeName = String.Empty;
            DocTypeInfo docTypeInfo = null;
            // An unknown type leaves docTypeName empty rather than stopping the check.
            DocTypeCache.Instance.GetDocTypeInfo(form.Document.DocTypeID, ref docTypeInfo);
            if (docTypeInfo != null)
            {
                docTypeName = docTypeInfo.DocTypeName;
            }

            //创建QC引擎
            if (m_qualityControlEngine == null)
            {
                m_qualityControlEngine = new QCEngine();
            }
            m_qualityControlEngine.UserInfo = userInfo;
            m_qualityControlEngine.PatientInfo = patientInfo;
            m_qualityControlEngine.VisitInfo = visitInfo;
            m_qualityControlEngine.DocType = docTypeName;
            m_qualityControlEngine.DocText = szDocText;

            //初始化引擎
            nResult = m_qualityControlEngine.InitializeEngine();
            // SYSTEM_FUNC_ONLY_ONCE_CALL is accepted alongside SUCCESS, but the engine check below
            // runs only on SUCCESS. With the other code, lstDocuemntBugList stays null and only
            // element findings can be reported.
            if (nResult != TypeConstant.SYSTEM_FUNC_ONLY_ONCE_CALL &&
                nResult != TypeConstant.SUCCESS)
            {
                GlobalMethods.MessageBox.Show("病历质控引擎初始化失败,系统将不对病历进行质控!");
                return TypeConstant.VOID;
            }

            //其他内容的检查结果
            List<DocuemntBugInfo> lstDocuemntBugList = null;
            //只有初始化引擎成功后才可以进行病历质控
            if (nResult == TypeConstant.SUCCESS)
            {
                //质控
                lstDocuemntBugList = m_qualityControlEngine.PerformBugCheck();
                //释放病历数据
                m_qualityControlEngine.DocText = null;
            }

            //元素的检查结果
            List<ElementBugInfo> lstElementBugList = null;
            // Element checks run whether or not the engine check ran.
            form.MedEditor.CheckElementBugs(ref lstElementBugList);

            //关闭病历质检窗口
            if (lstElementBugList == null || lstElementBugList.Count <= 0)
            {
                // The window is closed and VOID returned only when both lists are null or empty;
                // one finding in either list keeps it open.
                if (lstDocuemntBugList == null || lstDocuemntBugList.Count <= 0)
                {
                    CloseDocumentBugForm();
                    return TypeConstant.VOID;
                }
            }

            ShowDocumentBugForm(lstDocuemntBugList, lstElementBugList, bShowSaveButton);
            return TypeConstant.ERROR;
        }

        /// <summary>
        /// 关闭病历质检窗口
        /// </summary>
        private void CloseDocumentBugForm()
        {
            // Close then Dispose leaves the field pointing at a disposed form, which
            // ShowDocumentBugForm detects and replaces.
            if (m_frmDocumentBug == null)
            {
                return;
            }
            if (m_frmDocumentBug.IsDisposed)
            {
                return;
            }
            m_frmDocumentBug.Close();
            m_frmDocumentBug.Dispose();
        }

        /// <summary>
        /// 显示病历质检结果窗口
        /// </summary>
        /// <param name="lstDocuemntBugList"></param>
        /// <param name="lstElementBugList"></param>
        private void ShowDocumentBugForm(List<DocuemntBugInfo> lstDocuemntBugList,
                                         List<ElementBugInfo> lstElementBugList,
                                         Boolean bShowSaveButton)
        {
            if (m_MedDocCtrl == null || m_MedDocCtrl.IsDisposed)
            {
                return;
            }
            IDocumentForm form = m_MedDocCtrl.ActiveDocument;
            if (form == null || form.Document == null)
            {
                return;
            }
            // A new window is docked at the bottom of the active document's DockPanel; an existing
            // one is only activated.
            if (m_frmDocumentBug == null || m_frmDocumentBug.IsDisposed)
            {
                m_frmDocumentBug = new DocumentBugForm(m_MedDocCtrl);
                m_frmDocumentBug.Show(form.DockHandler.DockPanel, DockState.DockBottom);
            }
            m_frmDocumentBug.DockHandler.Activate();
            m_frmDocumentBug.ShowSaveButton = bShowSaveButton;
            m_frmDocumentBug.ElementBugList = lstElementBugList;
            m_frmDocumentBug.DocuemntBugList = lstDocuemntBugList;
            // The lists and the save-button flag are assigned before OnRefreshView so that the
            // refresh uses this check's results.
            m_frmDocumentBug.OnRefreshView();
        }
        #endregion
    }
}
