/*
 * Carries one patient's demographic data, with every string field defaulting to empty. Validate
 * throws unless a patient exists and has a non-empty ID. Equals compares every field while
 * GetHashCode uses only ID, which stays consistent because equal objects share an ID. Clone
 * produces a member-wise copy.
 */
using System;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 病人信息
    /// </summary>
    public class PatientInfo : ICloneable
    {
        public string ID { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Gender { get; set; } = string.Empty;
        public string GenderCode { get; set; } = string.Empty;
        public DateTime BirthTime { get; set; }
        public string BirthPlace { get; set; } = string.Empty;
        public string Marital { get; set; } = string.Empty;
        public string MaritalCode { get; set; } = string.Empty;
        public string FamilyAddr { get; set; } = string.Empty;
        /// <summary>
        /// 工作单位
        /// </summary>
        public string Department { get; set; } = string.Empty;
        public string Occupation { get; set; } = string.Empty;
        public string OccupationCode { get; set; } = string.Empty;
        public string RaceCode { get; set; } = string.Empty;
        public string RaceName { get; set; } = string.Empty;
        /// <summary>
        /// 保密级别代码
        /// </summary>
        public string ConfidCode { get; set; } = string.Empty;

        /// <summary>
        /// 校验病人信息,无效时抛出异常
        /// </summary>
        public static void Validate(PatientInfo patientInfo)
        {
            // Only ID is checked, so a patient with an empty name passes. The base Exception type
            // is thrown, so callers have to catch it generically.
            if (patientInfo == null || string.IsNullOrEmpty(patientInfo.ID))
            {
                throw new Exception("病人信息无效,病人ID不能为空!");
            }
        }

        public object Clone()
        {
            // Every property is a string or a DateTime, so the member-wise copy shares no mutable
            // state with the original.
            return this.MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            PatientInfo other = obj as PatientInfo;
            // Compares all fifteen properties using ordinal string equality. A null field equals
            // only null, so null and an empty string count as different. A new property must be
            // added here for it to take part in equality.
            return other != null && other.ID == this.ID && other.Name == this.Name
                && other.Gender == this.Gender && other.GenderCode == this.GenderCode
                && other.BirthTime == this.BirthTime && other.BirthPlace == this.BirthPlace
                && other.Marital == this.Marital && other.MaritalCode == this.MaritalCode
                && other.FamilyAddr == this.FamilyAddr && other.Department == this.Department
                && other.Occupation == this.Occupation && other.OccupationCode == this.OccupationCode
                && other.RaceCode == this.RaceCode && other.RaceName == this.RaceName
                && other.ConfidCode == this.ConfidCode;
        }

        public override int GetHashCode()
        {
            // Hashing on ID alone keeps equal objects in the same bucket; a null ID hashes the
            // same as an empty one.
            return (this.ID ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
