/*
 * Enumerations shared by the data layer, where many members are aliases that share a numeric value
 * with a primary name. Because equal values are indistinguishable at run time, comparing,
 * switching on or storing any alias behaves exactly like its primary. Calling ToString on such a
 * value may print any of the names sharing it. Enum.TryParse, as used in GetUserInfo, accepts
 * every alias by name.
 */
namespace JalleRix.DataLayer
{
    /// <summary>
    /// 病历文档的格式(由哪种编辑器打开)
    /// </summary>
    public enum DocumentType
    {
        /// <summary>
        /// Stored values are 0 to 3; the last three members are aliases of 0.
        /// </summary>
        BaodianDocument = 0,
        SyviLorDocument = 1,
        WinWordDocument = 2,
        EMRPadXDocument = 3,
        Baodian = BaodianDocument,
        PadDocument = BaodianDocument,
        MedicalDocument = BaodianDocument
    }

    /// <summary>
    /// 病历文档状态.控件实际使用的只有未知、新建、已保存(只读)、本人修改、他人修订五种,
    /// 其余名称为这五种状态的别名,或是本控件不会产生的状态
    /// </summary>
    public enum DocumentState
    {
        /// <summary>未知(无文档)</summary>
        Unknown = 0,
        /// <summary>
        /// Every name in this group equals 0, so testing for any of them tests for Unknown.
        /// </summary>
        UnKnow = Unknown,
        Nothing = Unknown,
        None = Unknown,
        Null = Unknown,
        Empty = Unknown,
        Closed = Unknown,

        /// <summary>新建未保存</summary>
        DocState_New = 1,
        /// <summary>
        /// Aliases are fixed by value regardless of their names: OwnerEdit and DOC_BROWSE both
        /// equal 1 here.
        /// </summary>
        New = DocState_New,
        NewDoc = DocState_New,
        InNew = DocState_New,
        DOCSTATE_CREATED = DocState_New,
        OwnerEdit = DocState_New,
        DOC_BROWSE = DocState_New,

        /// <summary>已保存,只读打开</summary>
        DocState_Saved = 2,
        /// <summary>
        /// Every name in this group equals 2; the Chinese name and Filtered are also 2.
        /// </summary>
        ReadOnly = DocState_Saved,
        Opened = DocState_Saved,
        Read = DocState_Saved,
        Save = DocState_Saved,
        AlreadySign = DocState_Saved,
        /// <summary>浏览状态(宝典编辑器窗体以此名判断已保存的只读病历)</summary>
        保存 = DocState_Saved,
        /// <summary>宝典文档窗体称浏览(只读)状态为Filtered</summary>
        Filtered = DocState_Saved,

        /// <summary>本人修改,保存时覆盖当前版本</summary>
        DocState_NeedSave = 3,
        Edited = DocState_NeedSave,
        Edit = DocState_NeedSave,
        Editing = DocState_NeedSave,
        NotSignEdit = DocState_NeedSave,
        DOC_EDIT = DocState_NeedSave,

        /// <summary>他人修订,保存时生成新版本</summary>
        DocState_NeedSaveAnother = 4,
        /// <summary>
        /// Every name in this group, Normal included, equals 4.
        /// </summary>
        Repaired = DocState_NeedSaveAnother,
        Revision = DocState_NeedSaveAnother,
        Mender = DocState_NeedSaveAnother,
        Updated = DocState_NeedSaveAnother,
        Review = DocState_NeedSaveAnother,
        Normal = DocState_NeedSaveAnother,
        LocalEdited = DocState_NeedSaveAnother,
        AlreadySignEdit = DocState_NeedSaveAnother,
        RECHECK_AND_MODIFY = DocState_NeedSaveAnother,

        /// <summary>本控件不会产生的状态</summary>
        CancelSave = 11,
        Locked = 12,
        DOCSTATE_LOCKED = Locked,
        FileInvalid = 13,
        FTPDownloading = 14,
        UnAvailable = 15,
        Void = 16,
        Urgent = 17,
        Sealed = 18,
        Reject = 19,
        ReportApproved = 20,
        WAIT = 21,
        TEMPLET_VIEWER = 22,
        ds_Initial = 23,
        ds_DelToRecyleBin = 24,
        归档 = 25
    }

    /// <summary>
    /// 就诊类型
    /// </summary>
    public enum VisitType
    {
        /// <summary>
        /// ReadVisitInfo maps every row to IP or OP, so a mapped visit never carries Undefined.
        /// </summary>
        Undefined = 0,
        IP = 1,
        OP = 2,
        Clinics = OP
    }

    /// <summary>
    /// 用户权限级别
    /// </summary>
    public enum UserPower
    {
        Null = 0,
        Observer = 1,
        Modify = 2,
        /// <summary>
        /// Doctor, Nurse and Expert all equal Modify (2), so a stored power cannot tell them apart.
        /// </summary>
        Doctor = Modify,
        Nurse = Modify,
        Expert = Modify,
        SystemUser = 3
    }

    /// <summary>
    /// 用户角色
    /// </summary>
    public enum UserRole
    {
        /// <summary>
        /// Doctor is the zero value, so a failed role parse in GetUserInfo yields Doctor.
        /// </summary>
        Doctor = 0,
        Nurse = 1
    }

    /// <summary>
    /// 默认编辑器
    /// </summary>
    public enum EditorName
    {
        Baodian = 0,
        SyviLor = 1,
        HtmlEditor = 2
    }

    /// <summary>
    /// 模板审核状态
    /// </summary>
    public enum TempletCheckStatus
    {
        /// <summary>未审核</summary>
        NoCheck = 0,
        /// <summary>
        /// Pass, Modified and NoPass each carry several alias names with the same value.
        /// </summary>
        None = NoCheck,
        NotCheck = NoCheck,
        /// <summary>已修改,待审核</summary>
        Modified = 1,
        Expect = Modified,
        /// <summary>审核通过</summary>
        Pass = 2,
        Passed = Pass,
        SuccessPass = Pass,
        /// <summary>审核未通过</summary>
        NoPass = 3,
        FailPass = NoPass,
        Unpassed = NoPass,
        RejectPass = NoPass
    }

    /// <summary>
    /// 操作返回码
    /// </summary>
    public enum ReturnCode
    {
        /// <summary>
        /// SUCCESS is the only code defined.
        /// </summary>
        SUCCESS = 0
    }
}
