/*
 * Reads and writes medical terms, ICD codes, QC rules and small templates in a PostgreSQL database
 * through Npgsql. Each query collects rows into a local list through the QueryRows callback,
 * assigns that list to the ref argument, and returns the short status from QueryRows or
 * ExecuteSql. The list is assigned regardless of that status. GetServerTime is the exception: it
 * writes its ref value only on success. Caller input always travels as a parameter, and null
 * strings become empty.
 */
using System;
using System.Collections.Generic;
using Npgsql;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 医学术语、ICD编码、质控规则与结构化小模板的数据访问
    /// </summary>
    public static partial class DataAccess
    {
        /// <summary>
        /// 获取全部医学术语,按类别排序
        /// </summary>
        public static short GetMedTerms(ref List<MedTermInfo> lstTerms)
        {
            List<MedTermInfo> lstResult = new List<MedTermInfo>();
            // Ordered by type, then ID, so the terms of each category come back grouped together.
            short shRet = QueryRows("SELECT term_id, term_type, term_text, creator_id FROM med_terms ORDER BY term_type, term_id",
                reader => lstResult.Add(new MedTermInfo
                {
                    TermID = reader.GetInt32(0),
                    TermType = reader.GetString(1),
                    TermText = reader.GetString(2),
                    CreatorID = reader.GetString(3)
                }));
            lstTerms = lstResult;
            return shRet;
        }

        /// <summary>
        /// 新增医学术语
        /// </summary>
        public static short SaveMedTerm(MedTermInfo termInfo)
        {
            // A null record returns the failure code without touching the database. term_id is
            // left out of the insert, so its value comes from the table definition.
            if (termInfo == null)
                return RETURN_VALUE_FAILURE;
            return ExecuteSql("INSERT INTO med_terms (term_type, term_text, creator_id) VALUES (@type, @text, @creator)",
                new NpgsqlParameter("type", termInfo.TermType ?? string.Empty),
                new NpgsqlParameter("text", termInfo.TermText ?? string.Empty),
                new NpgsqlParameter("creator", termInfo.CreatorID ?? string.Empty));
        }

        /// <summary>
        /// 按诊断名称、编码或输入码查询ICD诊断,关键词为空时返回全部
        /// </summary>
        public static short QueryIcdCodes(string szKeyword, ref List<IcdCodeInfo> lstIcdCodes)
        {
            List<IcdCodeInfo> lstResult = new List<IcdCodeInfo>();
            // Backslash is escaped first, then % and _, so user text matches literally inside the
            // %...% pattern; backslash is PostgreSQL's default LIKE escape. Escaping backslash
            // first keeps the escapes added afterwards from being doubled. For example, "A0_1"
            // becomes "%A0\_1%". A null or blank keyword becomes "%%", which matches every row.
            string szPattern = "%" + (szKeyword ?? string.Empty).Trim().Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_") + "%";
            // icd_name uses case-sensitive LIKE, while icd_code and input_code use ILIKE, so "a00"
            // still finds code A00. LIMIT 500 caps the result even when the keyword matches
            // everything.
            short shRet = QueryRows("SELECT icd_code, icd_name, input_code FROM icd_codes"
                + " WHERE icd_name LIKE @key OR icd_code ILIKE @key OR input_code ILIKE @key ORDER BY icd_code LIMIT 500",
                reader => lstResult.Add(new IcdCodeInfo
                {
                    IcdCode = reader.GetString(0),
                    IcdName = reader.GetString(1),
                    InputCode = reader.GetString(2)
                }),
                new NpgsqlParameter("key", szPattern));
            lstIcdCodes = lstResult;
            return shRet;
        }

        /// <summary>
        /// 获取指定病历类型(及所有类型通用)的质控规则
        /// </summary>
        public static short GetQCRules(string szDocType, ref List<QCRuleInfo> lstRules)
        {
            List<QCRuleInfo> lstResult = new List<QCRuleInfo>();
            // Rules with an empty doc_type apply to every document type and come back together
            // with the requested type's own rules, in rule_id order. A null or empty szDocType
            // returns only those general rules.
            short shRet = QueryRows("SELECT doc_type, element_name, value_required, bug_level FROM qc_rules"
                + " WHERE doc_type = '' OR doc_type = @doctype ORDER BY rule_id",
                reader => lstResult.Add(new QCRuleInfo
                {
                    DocType = reader.GetString(0),
                    ElementName = reader.GetString(1),
                    ValueRequired = reader.GetBoolean(2),
                    BugLevel = reader.GetInt32(3)
                }),
                new NpgsqlParameter("doctype", szDocType ?? string.Empty));
            lstRules = lstResult;
            return shRet;
        }

        /// <summary>
        /// 获取科室可用(及全院通用)的结构化小模板
        /// </summary>
        public static short GetSmallTemplets(string szDeptCode, ref List<SmallTempletInfo> lstTemplets)
        {
            List<SmallTempletInfo> lstResult = new List<SmallTempletInfo>();
            // An empty dept_code marks a template shared by all departments. Such templates are
            // returned alongside the requested department's own templates.
            short shRet = QueryRows("SELECT templet_id, templet_name, dept_code, templet_text FROM small_templets"
                + " WHERE dept_code = '' OR dept_code = @dept ORDER BY templet_id",
                reader => lstResult.Add(new SmallTempletInfo
                {
                    TempletID = reader.GetInt32(0),
                    TempletName = reader.GetString(1),
                    DeptCode = reader.GetString(2),
                    TempletText = reader.GetString(3)
                }),
                new NpgsqlParameter("dept", szDeptCode ?? string.Empty));
            lstTemplets = lstResult;
            return shRet;
        }

        /// <summary>
        /// 获取数据库服务器的当前时间
        /// </summary>
        public static short GetServerTime(ref DateTime dtNow)
        {
            DateTime dtResult = DateTime.MinValue;
            // LOCALTIMESTAMP gives the server's local time without a time zone, read from the
            // single row's only column.
            short shRet = QueryRows("SELECT LOCALTIMESTAMP", reader => dtResult = reader.GetDateTime(0));
            // On failure dtNow keeps the value the caller passed in. SysTimeHelper relies on this
            // to fall back to local time.
            if (shRet == RETURN_VALUE_SUCCESS)
                dtNow = dtResult;
            return shRet;
        }
    }
}
