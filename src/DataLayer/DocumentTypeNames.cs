namespace JalleRix.DataLayer
{
    /// <summary>
    /// 病历编辑器类型(按病历文档格式区分)
    /// </summary>
    public static class EditorType
    {
        /// <summary>病历编辑器</summary>
        public const DocumentType MedDoc = DocumentType.BaodianDocument;
    }

    /// <summary>
    /// 文档类别(按病历文档格式区分)
    /// </summary>
    public static class DocType
    {
        /// <summary>病历文档</summary>
        public const DocumentType MedDoc = DocumentType.BaodianDocument;
    }

    /// <summary>
    /// 病人类别对应的病历文档格式
    /// </summary>
    public static class PatientType
    {
        /// <summary>住院病人病历</summary>
        public const DocumentType Inpatient = DocumentType.BaodianDocument;
    }
}
