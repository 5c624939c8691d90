// Stand-in for the Microsoft Word control (JalleRix.PadWrapper.WinWord.WinWordCtrl), which can't be had here:
// the plain RichTextBox editor of RichEditorBase working on a local file (RTF, as Word saves it, or plain text).
using System;
using System.IO;
using System.Windows.Forms;

namespace JalleRix.PadWrapper.WinWord
{
    /// <summary>
    /// Word文档控件
    /// </summary>
    public class WinWordCtrl : RichEditorBase
    {
        private MenuStrip m_menuStrip;

        /// <summary>
        /// 是否显示控件自带的编辑菜单
        /// </summary>
        public bool ShowInternalMenuStrip
        {
            get { return this.m_menuStrip != null && this.m_menuStrip.Visible; }
            set
            {
                if (value && this.m_menuStrip == null)
                {
                    this.m_menuStrip = new MenuStrip();
                    ToolStripMenuItem mnuEdit = new ToolStripMenuItem("编辑");
                    mnuEdit.DropDownItems.Add("撤销", null, delegate { this.Undo(); });
                    mnuEdit.DropDownItems.Add("重做", null, delegate { this.Redo(); });
                    mnuEdit.DropDownItems.Add("剪切", null, delegate { this.Cut(); });
                    mnuEdit.DropDownItems.Add("复制", null, delegate { this.Copy(true); });
                    mnuEdit.DropDownItems.Add("粘贴", null, delegate { this.Paste(); });
                    mnuEdit.DropDownItems.Add("全选", null, delegate { this.SelectAll(); });
                    this.m_menuStrip.Items.Add(mnuEdit);
                    this.Controls.Add(this.m_menuStrip);
                }
                if (this.m_menuStrip != null)
                    this.m_menuStrip.Visible = value;
            }
        }

        /// <summary>
        /// 打开本地文件,可编辑
        /// </summary>
        public short OpenDocument(string szFileName)
        {
            byte[] byteData;
            try
            {
                byteData = File.ReadAllBytes(szFileName);
            }
            catch (Exception)
            {
                return 1;
            }
            short shRet = this.OpenData(byteData, false, null, Path.GetFileNameWithoutExtension(szFileName));
            if (shRet == 0)
                this.ReadonlyState = false;
            return shRet;
        }

        /// <summary>
        /// 关闭文档并退出Word:清空文档,收起分栏与菜单
        /// </summary>
        public void CloseWordApplication()
        {
            this.CloseDocument();
            this.SplitDocument(false);
            this.ShowInternalMenuStrip = false;
        }
    }
}
