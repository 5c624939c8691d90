namespace JalleRix.DataLayer
{
    /// <summary>
    /// 病历打印参数
    /// </summary>
    public class PrintSettings
    {
        /// <summary>
        /// 打印机名称,为空时使用系统默认打印机
        /// </summary>
        public string PrinterName { get; set; } = string.Empty;
    }
}
