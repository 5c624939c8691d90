/*
 * Record describing one medical document type, with its host-type link, applicability and layout
 * flags.
 */
using System;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 病历类型信息
    /// </summary>
    public class DocTypeInfo
    {
        public string DocTypeID { get; set; } = string.Empty;
        public string DocTypeName { get; set; } = string.Empty;
        /// <summary>
        /// 所属的母病历类型ID,母类型本身为空
        /// </summary>
        public string HostTypeID { get; set; } = string.Empty;
        public bool IsHostType { get; set; }
        /// <summary>
        /// 适用的就诊类型:IP或OP
        /// </summary>
        public string ApplyEvn { get; set; }
        /// <summary>
        /// 可书写的权限组:DOC或NUR
        /// </summary>
        public string DocRight { get; set; }
        /// <summary>
        /// 签名方式,NS或空为不签名
        /// </summary>
        public string SignFlag { get; set; } = string.Empty;
        public bool IsRepeated { get; set; }
        public bool AutoMakeTitle { get; set; }
        public bool IsTotalPage { get; set; }
        public bool IsEndEmpty { get; set; }
        public bool IsStruct { get; set; }
        public bool NeedCombin { get; set; }
        /// <summary>
        /// CanCreate and IsValid start as true, while every other bool flag starts as false.
        /// </summary>
        public bool CanCreate { get; set; } = true;
        public bool IsValid { get; set; } = true;
        public DateTime ModifyTime { get; set; }

        /// <summary>
        /// Lets list and combo controls show a DocTypeInfo by its name; this returns null if
        /// DocTypeName has been set to null.
        /// </summary>
        public override string ToString()
        {
            return this.DocTypeName;
        }
    }
}
