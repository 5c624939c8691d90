namespace JalleRix.Common
{
    /// <summary>
    /// 全局公用方法集合,各类方法按用途分别放在嵌套的静态类中
    /// </summary>
    public static partial class GlobalMethods
    {
    }
}
