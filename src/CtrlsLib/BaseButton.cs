using System.Windows.Forms;

namespace JalleRix.CtrlsLib
{
    /// <summary>
    /// 对话框中使用的标准按钮
    /// </summary>
    public class BaseButton : Button
    {
    }
}
