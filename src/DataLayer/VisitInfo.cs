/*
 * Carries one patient visit's identity, department, ward, bed, care level and diagnosis as
 * settable strings, plus a visit time and type. Read-only aliases VisitID, VisitTime and VisitType
 * expose the same data under other names, with VisitType going through GetVisitTypeStr. Validate
 * lets callers reject a visit that lacks an ID or a type, and Clone, Equals and GetHashCode
 * support copying and comparing visits.
 */
using System;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 病人就诊信息
    /// </summary>
    public class VisitInfo : ICloneable
    {
        public string ID { get; set; } = string.Empty;
        public DateTime Time { get; set; }
        /// <summary>
        /// The enum is reached through global:: because inside this class the bare name VisitType
        /// means the string property below.
        /// </summary>
        public VisitType Type { get; set; } = global::JalleRix.DataLayer.VisitType.IP;
        public string DeptCode { get; set; } = string.Empty;
        public string DeptName { get; set; } = string.Empty;
        public string PatientID { get; set; } = string.Empty;
        public string PatientName { get; set; } = string.Empty;
        /// <summary>
        /// 住院号
        /// </summary>
        public string InpID { get; set; } = string.Empty;
        public string BedCode { get; set; } = string.Empty;
        public string WardCode { get; set; } = string.Empty;
        public string WardName { get; set; } = string.Empty;
        /// <summary>
        /// 护理等级
        /// </summary>
        public string CareCode { get; set; } = string.Empty;
        public string CareName { get; set; } = string.Empty;
        public string Diagnosis { get; set; } = string.Empty;

        /// <summary>
        /// 就诊号(同ID)
        /// </summary>
        public string VisitID
        {
            get { return this.ID; }
        }

        /// <summary>
        /// 就诊时间(同Time)
        /// </summary>
        public DateTime VisitTime
        {
            get { return this.Time; }
        }

        /// <summary>
        /// 就诊类型字符串:IP或OP
        /// </summary>
        public string VisitType
        {
            get { return GetVisitTypeStr(this); }
        }

        /// <summary>
        /// 就诊类型字符串:住院IP,门诊OP
        /// </summary>
        public static string GetVisitTypeStr(VisitInfo visitInfo)
        {
            if (visitInfo == null)
            {
                return string.Empty;
            }
            if (visitInfo.Type == global::JalleRix.DataLayer.VisitType.IP)
            {
                return "IP";
            }
            if (visitInfo.Type == global::JalleRix.DataLayer.VisitType.OP)
            {
                return "OP";
            }
            // Reached for Undefined or any value other than IP and OP, so callers get an empty
            // string just as for a null visit.
            return string.Empty;
        }

        /// <summary>
        /// 校验就诊信息,无效时抛出异常
        /// </summary>
        public static void Validate(VisitInfo visitInfo)
        {
            // The ID check runs first, so a visit with no ID and an undefined type reports the ID
            // message.
            if (visitInfo == null || string.IsNullOrEmpty(visitInfo.ID))
            {
                throw new Exception("就诊信息无效,就诊ID不能为空!");
            }
            if (visitInfo.Type == global::JalleRix.DataLayer.VisitType.Undefined)
            {
                throw new Exception("就诊信息无效,就诊类型未定义!");
            }
        }

        /// <summary>
        /// MemberwiseClone copies each backing field; every field is a string, DateTime or enum
        /// value.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            VisitInfo other = obj as VisitInfo;
            // All fourteen properties must match, with strings compared by value; two visits with
            // the same ID but different beds are unequal.
            return other != null && other.ID == this.ID && other.Time == this.Time
                && other.Type == this.Type && other.DeptCode == this.DeptCode
                && other.DeptName == this.DeptName && other.PatientID == this.PatientID
                && other.PatientName == this.PatientName && other.InpID == this.InpID
                && other.BedCode == this.BedCode && other.WardCode == this.WardCode
                && other.WardName == this.WardName && other.CareCode == this.CareCode
                && other.CareName == this.CareName && other.Diagnosis == this.Diagnosis;
        }

        public override int GetHashCode()
        {
            // Hashing only ID stays consistent with Equals, since equal visits share an ID; a null
            // ID hashes like an empty one.
            return (this.ID ?? string.Empty).GetHashCode();
        }
    }
}
