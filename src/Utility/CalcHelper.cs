/*
 * Fills the BMI element of the record being edited from the height and weight written in its text.
 * Initialize attaches to the document container; whenever the active document changes, that
 * document's editor gets a DocumentChanged handler. On each change the handler reads the plain
 * text, computes weight / (height in metres)², and writes the value through SetElementValue unless
 * the text already shows it. m_bCalculating makes the change raised by that write return at once.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using JalleRix.DataLayer;
using JalleRix.MedDoc.Document;
using JalleRix.PadWrapper;

namespace JalleRix.MedDoc.Utility
{
    /// <summary>
    /// 病历计算项辅助类:编辑病历时按"身高"、"体重"自动计算"体重指数"元素的值
    /// </summary>
    internal class CalcHelper
    {
        /// <summary>
        /// Captures the number written before the cm unit. For example "身高：170cm" captures "170".
        /// </summary>
        private static readonly Regex HEIGHT_REGEX = new Regex(@"身高[：:\s]*(\d+(?:\.\d+)?)\s*(?:cm|CM|厘米)");
        private static readonly Regex WEIGHT_REGEX = new Regex(@"体重[：:\s]*(\d+(?:\.\d+)?)\s*(?:kg|KG|Kg|公斤)");
        private const string BMI_ELEMENT = "体重指数";

        private static CalcHelper m_instance;
        public static CalcHelper Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new CalcHelper();
                }
                return m_instance;
            }
        }

        private MedDocCtrl m_MedDocCtrl;
        /// <summary>
        /// 正在写入计算结果,避免由此引起的文档改变再次计算
        /// </summary>
        private bool m_bCalculating = false;

        private CalcHelper()
        {
        }

        /// <summary>
        /// 初始化:跟随当前活动病历的编辑
        /// </summary>
        public void Initialize(MedDocCtrl medDocCtrl)
        {
            if (medDocCtrl == null || medDocCtrl.IsDisposed)
            {
                return;
            }
            m_MedDocCtrl = medDocCtrl;
            // Removing first means repeated Initialize calls with the same control subscribe only
            // once.
            m_MedDocCtrl.ActiveDocumentChanged -= new EventHandler(MedDocCtrl_ActiveDocumentChanged);
            m_MedDocCtrl.ActiveDocumentChanged += new EventHandler(MedDocCtrl_ActiveDocumentChanged);
        }

        private void MedDocCtrl_ActiveDocumentChanged(object sender, EventArgs e)
        {
            IDocumentForm docForm = (m_MedDocCtrl == null || m_MedDocCtrl.IsDisposed) ? null : m_MedDocCtrl.ActiveDocument;
            if (docForm == null || docForm.IsDisposed)
            {
                return;
            }
            // Delegates compare equal by target and method, so removing this new instance drops
            // any earlier subscription, and the editor is hooked once however often it becomes
            // active.
            DocumentChangedHandler handler = new DocumentChangedHandler(MedEditor_DocumentChanged);
            docForm.MedEditor.DocumentChanged -= handler;
            docForm.MedEditor.DocumentChanged += handler;
        }

        private void MedEditor_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            if (m_bCalculating || m_MedDocCtrl == null || m_MedDocCtrl.IsDisposed)
            {
                return;
            }
            IDocumentForm docForm = m_MedDocCtrl.ActiveDocument;
            // Ignores events from editors that are no longer active, and documents still in the
            // Unknown or Opened state.
            if (docForm == null || docForm.Document == null || docForm.MedEditor != sender
                || docForm.Document.DocState == DocumentState.Unknown || docForm.Document.DocState == DocumentState.Opened)
            {
                return;
            }
            string szText = null;
            // Nothing is calculated unless the text contains the BMI element name.
            if (docForm.MedEditor.GetPureTextData(ref szText) != 0 || szText == null || szText.IndexOf(BMI_ELEMENT) < 0)
            {
                return;
            }
            Match heightMatch = HEIGHT_REGEX.Match(szText);
            Match weightMatch = WEIGHT_REGEX.Match(szText);
            if (!heightMatch.Success || !weightMatch.Success)
            {
                return;
            }
            // Converts centimetres to metres. For example 170 cm and 65 kg give 65 / 1.7² = 22.49,
            // formatted as "22.5".
            double dHeight = double.Parse(heightMatch.Groups[1].Value, CultureInfo.InvariantCulture) / 100;
            double dWeight = double.Parse(weightMatch.Groups[1].Value, CultureInfo.InvariantCulture);
            // A zero height would divide by zero.
            if (dHeight <= 0)
            {
                return;
            }
            string szBmi = (dWeight / (dHeight * dHeight)).ToString("0.0", CultureInfo.InvariantCulture);
            // Skips the write when the text already shows this value, e.g. "体重指数：22.5". (?!\d)
            // stops "22.5" from counting as a match inside "22.56".
            if (Regex.IsMatch(szText, BMI_ELEMENT + @"[：:\s]*" + Regex.Escape(szBmi) + @"(?!\d)"))
            {
                return;
            }
            m_bCalculating = true;
            try
            {
                docForm.MedEditor.SetElementValue(string.Format("{0}={1}|", BMI_ELEMENT, szBmi), true);
            }
            finally
            {
                // Reset in finally so a failed write does not leave calculation switched off.
                m_bCalculating = false;
            }
        }
    }
}
