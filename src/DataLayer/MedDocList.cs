using System.Collections.Generic;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 病历文档索引信息列表
    /// </summary>
    public class MedDocList : List<MedDocInfo>
    {
    }
}
