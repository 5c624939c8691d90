/*
 * Defines four revision-history steps, with FirstVersion, PrevVersion and NextVersion as aliases
 * holding the same values as First, Pre and Next.
 */
namespace JalleRix.MedDoc.Utility
{
    /// <summary>
    /// 病历修订版本(菜单用First/Pre/Next/Last,控件内用*Version的同值名称)
    /// </summary>
    internal enum HistoryVersion
    {
        First,
        Pre,
        Next,
        Last,
        FirstVersion = First,
        PrevVersion = Pre,
        NextVersion = Next
    }
}
