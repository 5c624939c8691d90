/*
 * Plain data record for one reference patient of a user, holding identity, sex, birth time, one
 * visit with its admission and discharge times, charge type and diagnosis. String fields start
 * empty, and the DateTime fields start at DateTime's default.
 */
using System;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 用户的参考病人(已出院或转科的病人)
    /// </summary>
    public class ReferPatInfo
    {
        public string PatientID { get; set; } = string.Empty;
        public string PatientName { get; set; } = string.Empty;
        public string PatientSex { get; set; } = string.Empty;
        public DateTime BirthTime { get; set; }
        public string VisitID { get; set; } = string.Empty;
        public DateTime AdmissionTime { get; set; }
        public DateTime DischargeTime { get; set; }
        public string ChargeType { get; set; } = string.Empty;
        public string Diagnosis { get; set; } = string.Empty;
    }
}
