// Stand-in for the EMRPadX document editor engine (JalleRix.PadWrapper.EMRPadX.EMRPadXCtrl), which can't be had
// here: the plain RichTextBox editor of RichEditorBase/RecordEditorBase; EMRPadXDocForm calls nothing beyond them.
namespace JalleRix.PadWrapper.EMRPadX
{
    /// <summary>
    /// EMRPadX编辑器控件
    /// </summary>
    public class EMRPadXCtrl : RecordEditorBase
    {
    }
}
