using System.Drawing;
using System.Windows.Forms;

namespace JalleRix.CtrlsLib.SmartInput
{
    /// <summary>
    /// 可接受智能录入提示的文本编辑器
    /// </summary>
    public interface ITextEditor
    {
        /// <summary>
        /// 接收键盘输入的编辑控件,提示窗口挂接它的键盘事件
        /// </summary>
        Control EditorControl { get; }

        /// <summary>
        /// 获取光标前最多nLength个字符
        /// </summary>
        string GetTextBeforeCaret(int nLength);

        /// <summary>
        /// 获取光标所在行底部的屏幕坐标,提示窗口显示在此处
        /// </summary>
        Point GetCaretScreenPos();

        /// <summary>
        /// 用szText替换光标前的nLength个字符
        /// </summary>
        void ReplaceTextBeforeCaret(int nLength, string szText);
    }
}
