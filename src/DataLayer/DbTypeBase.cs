/*
 * Base for database record classes, giving each of them one shared default for unset time fields.
 */
using System;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 数据库记录类的基类
    /// </summary>
    public abstract class DbTypeBase
    {
        /// <summary>
        /// A single static value shared by all instances; the DefaultTime property only exposes it
        /// per instance.
        /// </summary>
        private static readonly DateTime m_dtDefaultTime = new DateTime(1900, 1, 1);

        /// <summary>
        /// 数据库中未设置的时间字段的缺省值
        /// </summary>
        public DateTime DefaultTime
        {
            get { return m_dtDefaultTime; }
        }
    }
}
