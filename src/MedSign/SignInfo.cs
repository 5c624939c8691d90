/*
 * Carries one record signature: who signed and when, the signature type and Base64 value, and the
 * exact bytes that were signed; SmdfParser fills it from document data and writes it back.
 */
using System;

namespace JalleRix.MedSign
{
    /// <summary>
    /// 病历签名信息
    /// </summary>
    public class SignInfo
    {
        public string DocumentID { get; set; }
        public string DocumentName { get; set; }
        /// <summary>
        /// 签名类型(取自病历类型的签名标志,NS表示不需签名,TS表示手写签名)
        /// </summary>
        public string SignType { get; set; }
        /// <summary>
        /// 被签名的病历数据
        /// </summary>
        public byte[] SignData { get; set; }
        /// <summary>
        /// 签名值(Base64)
        /// </summary>
        public string SignValue { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public DateTime SignTime { get; set; }
    }
}
