// Stand-in for the SyviLor document editor engine (JalleRix.PadWrapper.SyviLor.SyviLorCtrl), which can't be had
// here: the plain RichTextBox editor of RichEditorBase with the calls SyviLorDocForm makes.
using JalleRix.DataLayer;

namespace JalleRix.PadWrapper.SyviLor
{
    /// <summary>
    /// 醒目编辑器的返回码
    /// </summary>
    public static class ResultCode
    {
        public const short SUCCESS = 0;
        public const short FAIL = 1;
    }

    /// <summary>
    /// 醒目编辑器控件
    /// </summary>
    public class SyviLorCtrl : RichEditorBase
    {
        /// <summary>
        /// 文档是否只读
        /// </summary>
        public bool Readonly
        {
            get { return this.ReadonlyState; }
            set { this.ReadonlyState = value; }
        }

        public short CreateDocument(byte[] byteData)
        {
            return this.CreateData(byteData, null, null, null);
        }

        public short OpenDocument(byte[] byteData, bool bEditTrace)
        {
            return this.OpenData(byteData, bEditTrace, null, null);
        }

        public short SaveDocument(bool bAsDocument, bool bResetModified, ref byte[] byteData)
        {
            return this.SaveData(bAsDocument, bResetModified, ref byteData);
        }

        public short ReviseDocument(bool bEditTrace)
        {
            return this.ReviseData(null, null, null, bEditTrace);
        }

        public short ReviseCombinDoc(bool bReadonly, bool bEditTrace)
        {
            return this.ReviseCombin(null, null, bReadonly, bEditTrace);
        }

        public short InitCombinDisplay(byte[] byteData, string szDocID)
        {
            return this.InitCombin(byteData, szDocID, true);
        }

        public short AppendToCombinDisplay(byte[] byteData, string szDocID)
        {
            return this.AppendCombin(byteData, szDocID, true);
        }

        /// <summary>
        /// 选择打印机,取消时返回null
        /// </summary>
        public PrintSettings ShowPrintSettingsDialog(string szPrinterName)
        {
            return this.ChoosePrinter(szPrinterName);
        }

        /// <summary>
        /// 文档XML(根节点CDR)写入文件
        /// </summary>
        public short ExportAsXmlFile(string szFileName)
        {
            try
            {
                this.BuildXml("CDR", null).Save(szFileName);
                return 0;
            }
            catch (System.Exception)
            {
                return 1;
            }
        }
    }
}
