/*
 * Holds process-wide runtime state in one lazily created instance: the current user, patient and
 * visit, plus options, rights, export configuration and skin. Options, rights and export
 * configuration are loaded on first read and then cached. Assigning UserInfo discards the cached
 * rights, so the next UserRight read reloads them for the new user. Patient and visit are plain
 * properties with no side effects.
 */
using System.Drawing;
using JalleRix.Common;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 系统运行参数:当前用户、病人、就诊及系统选项、用户权限和界面皮肤
    /// </summary>
    public partial class SystemParam
    {
        private static SystemParam m_instance = null;

        /// <summary>
        /// 系统参数唯一实例
        /// </summary>
        public static SystemParam Instance
        {
            // Created on first access and kept for the life of the process.
            get
            {
                if (m_instance == null)
                {
                    m_instance = new SystemParam();
                }
                return m_instance;
            }
        }

        private SystemParam()
        {
        }

        private UserInfo m_userInfo = null;
        private UserRight m_userRight = null;
        private SystemOption m_systemOption = null;
        private DocExConfig m_docExConfig = null;
        private SystemSkin m_skin = null;

        /// <summary>
        /// 当前用户,更换后权限重新从数据库读取
        /// </summary>
        public UserInfo UserInfo
        {
            get { return m_userInfo; }
            set
            {
                // Clearing the cached rights is what ties them to the user: the next UserRight
                // read calls UserRight.Load with the new value, including null.
                m_userInfo = value;
                m_userRight = null;
            }
        }

        /// <summary>
        /// 当前病人
        /// </summary>
        public PatientInfo PatientInfo { get; set; }

        /// <summary>
        /// 当前就诊
        /// </summary>
        public VisitInfo VisitInfo { get; set; }

        /// <summary>
        /// 当前用户的权限,无用户时全部为否
        /// </summary>
        public UserRight UserRight
        {
            get
            {
                // Rights are loaded once per UserInfo assignment. Rights changed in the database
                // are not seen until UserInfo is assigned again.
                if (m_userRight == null)
                {
                    m_userRight = UserRight.Load(m_userInfo);
                }
                return m_userRight;
            }
        }

        /// <summary>
        /// 系统选项,首次使用时从数据库读取
        /// </summary>
        public SystemOption SystemOption
        {
            get
            {
                // Cached for the life of the instance, so later changes to the option table are
                // not picked up here.
                if (m_systemOption == null)
                {
                    m_systemOption = SystemOption.Load();
                }
                return m_systemOption;
            }
        }

        /// <summary>
        /// 病历保存时的导出配置
        /// </summary>
        public DocExConfig DocExConfig
        {
            get
            {
                if (m_docExConfig == null)
                {
                    m_docExConfig = DocExConfig.Load();
                }
                return m_docExConfig;
            }
        }

        /// <summary>
        /// 界面皮肤,未设置时为缺省皮肤
        /// </summary>
        public SystemSkin Skin
        {
            get
            {
                // Assigning null to Skin makes the next read create a fresh default skin.
                if (m_skin == null)
                {
                    m_skin = new SystemSkin();
                }
                return m_skin;
            }
            set { m_skin = value; }
        }

        /// <summary>
        /// 结构化元素边框颜色(系统设置中配置)
        /// </summary>
        public Color ElementTagColor
        {
            // Read from SystemConfig on every access rather than cached, with Fuchsia as the
            // fallback value.
            get { return SystemConfig.GetConfigData("MedEditor.ElementTagColor", Color.Fuchsia); }
        }
    }
}
