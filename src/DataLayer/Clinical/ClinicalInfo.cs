/*
 * Plain property holders for clinical records: lab and exam requests with their results, inpatient
 * orders, outpatient prescription lines, vital-sign readings, and per-user import and
 * element-binding settings. Only the request and order classes derive from DbTypeBase. Their
 * DateTime fields use DefaultTime to mark a report or stop time that does not exist yet. None of
 * the classes contains logic, so the value rules in the summaries are kept by the code that fills
 * and reads them.
 */
using System;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 检验申请(ReportTime为DefaultTime表示尚无报告)
    /// </summary>
    public class LabTestInfo : DbTypeBase
    {
        /// <summary>
        /// A string, so leading zeros are kept and comparisons are textual.
        /// </summary>
        public string TestID { get; set; }
        public string Subject { get; set; }
        public string Specimen { get; set; }
        public DateTime RequestTime { get; set; }
        public string RequestDoctor { get; set; }
        /// <summary>
        /// A DateTime cannot be null, so a missing report is expressed by the DefaultTime value
        /// instead.
        /// </summary>
        public DateTime ReportTime { get; set; }
        public string ReportDoctor { get; set; }
    }

    /// <summary>
    /// 检验结果项目
    /// </summary>
    public class TestResultInfo
    {
        public int ItemNo { get; set; }
        public string ItemName { get; set; }
        public string ItemResult { get; set; }
        public string ItemUnits { get; set; }
        /// <summary>
        /// 异常标志(高、低,正常为空)
        /// </summary>
        public string AbnormalIndecator { get; set; }
        /// <summary>
        /// 正常参考值
        /// </summary>
        public string ItemRefer { get; set; }
    }

    /// <summary>
    /// 检查申请(ReportTime为DefaultTime表示尚无报告)
    /// </summary>
    public class ExamInfo : DbTypeBase
    {
        public string ExamID { get; set; }
        public string Subject { get; set; }
        public DateTime RequestTime { get; set; }
        public string RequestDoctor { get; set; }
        public DateTime ReportTime { get; set; }
        public string ReportDoctor { get; set; }
    }

    /// <summary>
    /// 检查报告正文
    /// </summary>
    public class ExamResultInfo
    {
        public string Parameters { get; set; }
        public string Discription { get; set; }
        public string Impression { get; set; }
        public string Recommendation { get; set; }
    }

    /// <summary>
    /// 住院医嘱(子医嘱OrderSubNO大于1,与主医嘱同OrderNO;StopTime为DefaultTime表示未停止)
    /// </summary>
    public class MedOrderInfo : DbTypeBase
    {
        /// <summary>
        /// Shared by a main order and its sub-orders, so it does not identify a single row on its
        /// own; OrderNO together with OrderSubNO does.
        /// </summary>
        public string OrderNO { get; set; }
        /// <summary>
        /// Stored as a string, so the "greater than 1" test from the summary needs a numeric parse;
        /// a textual comparison would put "10" before "2".
        /// </summary>
        public string OrderSubNO { get; set; }
        public string OrderClass { get; set; }
        public string OrderText { get; set; }
        /// <summary>
        /// 长期医嘱为true,临时医嘱为false
        /// </summary>
        public bool IsRepeat { get; set; }
        /// <summary>
        /// 药品计价属性(如自带)
        /// </summary>
        public string DrugBillingAttr { get; set; }
        public string Dosage { get; set; }
        public string DosageUnits { get; set; }
        public string Administration { get; set; }
        public string Frequency { get; set; }
        public string FreqDetail { get; set; }
        public DateTime EnterTime { get; set; }
        public DateTime StopTime { get; set; }
        public string Doctor { get; set; }
        public string Nurse { get; set; }
        /// <summary>
        /// 医嘱状态(1新开,2执行,3停止,4作废)
        /// </summary>
        public string OrderStatus { get; set; }
        /// <summary>
        /// 已停止的医嘱
        /// </summary>
        public bool IsStartStop { get; set; }
    }

    /// <summary>
    /// 门诊处方药品
    /// </summary>
    public class MedRxInfo
    {
        /// <summary>
        /// Stored as text, unlike the DateTime fields elsewhere, so sorting on it compares
        /// characters, not dates.
        /// </summary>
        public string PrescDate { get; set; }
        public string DrugName { get; set; }
        public string DrugSpec { get; set; }
        public string Amount { get; set; }
        public string AmountUnits { get; set; }
        public string Dosage { get; set; }
        public string DosageUnits { get; set; }
        public string Administration { get; set; }
        public string Frequency { get; set; }
        public string Prescriber { get; set; }
    }

    /// <summary>
    /// 生命体征测量值
    /// </summary>
    public class VitalSignsInfo
    {
        public DateTime RecordDate { get; set; }
        public DateTime TimePoint { get; set; }
        public string ItemName { get; set; }
        public string ItemValue { get; set; }
        public string ItemUnits { get; set; }
    }

    /// <summary>
    /// 用户的数据导入格式(类型LAB、EXAM、ORDER、RX、VITAL)
    /// </summary>
    public class ImportConfigInfo
    {
        public string UserID { get; set; }
        public string ImportType { get; set; }
        public int ConfigNo { get; set; }
        public string ConfigName { get; set; }
        /// <summary>
        /// 主数据格式
        /// </summary>
        public string PromaryFormat { get; set; }
        /// <summary>
        /// 明细数据格式(仅检验)
        /// </summary>
        public string SecendFormat { get; set; }
    }

    /// <summary>
    /// 绑定提示类型
    /// </summary>
    public enum MessageType
    {
        None,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// 病历类型的元素数据绑定配置
    /// </summary>
    public class BindConfigInfo
    {
        /// <summary>
        /// 绑定元素格式串,如"病人姓名={0}|",{n}为查询结果的第n列
        /// </summary>
        public string BindElement { get; set; }
        /// <summary>
        /// 绑定查询语句,以@patient_id、@visit_id、@visit_type取当前病人和就诊
        /// </summary>
        public string BindSource { get; set; }
        /// <summary>
        /// 数据源类型(SQL:病历数据库查询)
        /// </summary>
        public string SourceType { get; set; }
        /// <summary>
        /// 条件参数,以;分隔的属性路径(如PatientInfo.ID)
        /// </summary>
        public string SqlCondition { get; set; }
        /// <summary>
        /// 自动操作(0无,1提示后关闭病历,其它仅提示)
        /// </summary>
        public int PerformAction { get; set; }
        /// <summary>
        /// 执行条件(等于、不等于、包含、不包含、大于、大于等于、小于、小于等于)
        /// </summary>
        public string PerformCondition { get; set; }
        public string ConditionData { get; set; }
        /// <summary>
        /// The property shares its name with the MessageType enum; C# still resolves
        /// MessageType.Info here to the enum member.
        /// </summary>
        public MessageType MessageType { get; set; }
        public string MessageData { get; set; }
    }
}
