namespace JalleRix.MedQC
{
    /// <summary>
    /// 质控返回值
    /// </summary>
    public static class TypeConstant
    {
        /// <summary>
        /// 成功
        /// </summary>
        public const short SUCCESS = 0;
        /// <summary>
        /// 无需处理(无可检查内容或未发现缺陷),调用方照常继续
        /// </summary>
        public const short VOID = 0;
        /// <summary>
        /// 失败(或发现了缺陷)
        /// </summary>
        public const short ERROR = 1;
        /// <summary>
        /// 只允许调用一次的功能被重复调用
        /// </summary>
        public const short SYSTEM_FUNC_ONLY_ONCE_CALL = 2;
    }
}
