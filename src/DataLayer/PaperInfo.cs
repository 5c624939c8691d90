/*
 * Plain data holder for a named paper size in millimetres and its assigned printer; ToString
 * returns Name so lists show the paper name.
 */
namespace JalleRix.DataLayer
{
    /// <summary>
    /// 纸张与其对应的打印机,尺寸单位为毫米
    /// </summary>
    public class PaperInfo
    {
        public string Name { get; set; } = string.Empty;
        public float Width { get; set; }
        public float Height { get; set; }
        public string Printer { get; set; } = string.Empty;

        public PaperInfo()
        {
        }

        /// <summary>
        /// Leaves Printer empty; it has to be set separately.
        /// </summary>
        public PaperInfo(string szName, float fWidth, float fHeight)
        {
            this.Name = szName;
            this.Width = fWidth;
            this.Height = fHeight;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
