/*
 * Stores and reads document templates in the templets table, plus each document type's built-in
 * template in doc_types and per-department default template choices in dept_default_templets.
 * Reads go through TEMPLET_SELECT, QueryTemplets and ReadTempletInfo, or through QueryData for raw
 * content, which the document methods also use. Writes are single statements passed to ExecuteSql;
 * the single-field edits share UpdateTemplet, which also refreshes modify_time and reports 2 when
 * no template matched. Templates form a tree in which parent_id names the folder and an empty
 * parent_id marks the top level.
 */
using System;
using System.Collections.Generic;
using Npgsql;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 用户病历模板、系统缺省模板与科室默认模板
    /// </summary>
    public static partial class DataAccess
    {
        /// <summary>
        /// The LEFT JOIN keeps templates whose document type has no doc_types row; doc_type_name is
        /// then read from a NULL column.
        /// </summary>
        private const string TEMPLET_SELECT = "SELECT t.templet_id, t.templet_name, t.doc_type_id, d.doc_type_name,"
            + " t.parent_id, t.is_folder, t.is_valid, t.share_level, t.creator_id, t.creator_name, t.dept_code,"
            + " t.dept_name, t.create_time, t.modify_time, t.check_status, t.check_message"
            + " FROM templets t LEFT JOIN doc_types d ON d.doc_type_id = t.doc_type_id";

        /// <summary>
        /// Maps one row onto a new TempletInfo; check_status is stored as an integer and cast to
        /// TempletCheckStatus, so the stored numbers must match that enum's values.
        /// </summary>
        private static TempletInfo ReadTempletInfo(NpgsqlDataReader reader)
        {
            TempletInfo templetInfo = new TempletInfo();
            templetInfo.TempletID = ReadString(reader, "templet_id");
            templetInfo.TempletName = ReadString(reader, "templet_name");
            templetInfo.DocTypeID = ReadString(reader, "doc_type_id");
            templetInfo.DocTypeName = ReadString(reader, "doc_type_name");
            templetInfo.ParentID = ReadString(reader, "parent_id");
            templetInfo.IsFolder = ReadBool(reader, "is_folder");
            templetInfo.IsValid = ReadBool(reader, "is_valid");
            templetInfo.ShareLevel = ReadString(reader, "share_level");
            templetInfo.CreatorID = ReadString(reader, "creator_id");
            templetInfo.CreatorName = ReadString(reader, "creator_name");
            templetInfo.DeptCode = ReadString(reader, "dept_code");
            templetInfo.DeptName = ReadString(reader, "dept_name");
            templetInfo.CreateTime = ReadTime(reader, "create_time", DateTime.MinValue);
            templetInfo.ModifyTime = ReadTime(reader, "modify_time", DateTime.MinValue);
            templetInfo.CheckStatus = (TempletCheckStatus)ReadInt(reader, "check_status");
            templetInfo.CheckMessage = ReadString(reader, "check_message");
            return templetInfo;
        }

        /// <summary>
        /// Same pattern as QueryDocInfos: the caller's list is replaced only when the query
        /// succeeds.
        /// </summary>
        private static short QueryTemplets(string szSql, ref List<TempletInfo> lstTempletInfos, params NpgsqlParameter[] parameters)
        {
            List<TempletInfo> result = new List<TempletInfo>();
            short shRet = QueryRows(szSql, reader => result.Add(ReadTempletInfo(reader)), parameters);
            if (shRet == RETURN_VALUE_SUCCESS)
            {
                lstTempletInfos = result;
            }
            return shRet;
        }

        /// <summary>
        /// 查询模板(含目录),条件为空时不限制:创建者、病历类型、所在目录
        /// </summary>
        public static short GetUserTempletInfos(string szCreatorID, string szDocTypeID, string szParentID,
            ref List<TempletInfo> lstTempletInfos)
        {
            // Null or empty arguments become '' and switch that filter off, so an empty parent
            // here means any folder. is_folder DESC puts folders before templates, then names sort
            // within each group.
            return QueryTemplets(TEMPLET_SELECT + " WHERE (@creator_id = '' OR t.creator_id = @creator_id)"
                + " AND (@doc_type_id = '' OR t.doc_type_id = @doc_type_id)"
                + " AND (@parent_id = '' OR t.parent_id = @parent_id) ORDER BY t.is_folder DESC, t.templet_name",
                ref lstTempletInfos, Param("creator_id", szCreatorID ?? string.Empty),
                Param("doc_type_id", szDocTypeID ?? string.Empty), Param("parent_id", szParentID ?? string.Empty));
        }

        /// <summary>
        /// 逐级查询模板:病历类型为null时不限制,目录为null时查顶层的模板和目录
        /// </summary>
        public static short GetUserTempletInfos(string szDocTypeID, string szParentID, out List<TempletInfo> lstTempletInfos)
        {
            lstTempletInfos = null;
            // Unlike the overload above, parent_id is always compared, so null or '' selects
            // top-level entries, matching the '' that SaveUserTemplet stores for them; only rows
            // with is_valid set are returned.
            return QueryTemplets(TEMPLET_SELECT + " WHERE (@doc_type_id = '' OR t.doc_type_id = @doc_type_id)"
                + " AND t.parent_id = @parent_id AND t.is_valid ORDER BY t.is_folder DESC, t.templet_name",
                ref lstTempletInfos, Param("doc_type_id", szDocTypeID ?? string.Empty),
                Param("parent_id", szParentID ?? string.Empty));
        }

        /// <summary>
        /// 查询一个模板的信息
        /// </summary>
        public static short GetUserTempletInfo(string szTempletID, ref TempletInfo templetInfo)
        {
            List<TempletInfo> result = null;
            // Looks up by the unique templet_id; an empty result becomes 2 and templetInfo is left
            // unchanged.
            short shRet = QueryTemplets(TEMPLET_SELECT + " WHERE t.templet_id = @templet_id", ref result,
                Param("templet_id", szTempletID));
            if (shRet != RETURN_VALUE_SUCCESS)
            {
                return shRet;
            }
            if (result.Count == 0)
            {
                return RETURN_VALUE_NOT_FOUND;
            }
            templetInfo = result[0];
            return RETURN_VALUE_SUCCESS;
        }

        /// <summary>
        /// 下载用户模板的内容,模板没有内容时为空数组
        /// </summary>
        public static short GetUserTemplet(string szTempletID, ref byte[] byteTempletData)
        {
            // Returns 2 when no template has this ID.
            return QueryData("SELECT templet_data FROM templets WHERE templet_id = @id", szTempletID, ref byteTempletData);
        }

        /// <summary>
        /// 下载病历类型的系统缺省模板,没有内容时为空数组
        /// </summary>
        public static short GetSystemTemplet(string szDocTypeID, ref byte[] byteTempletData)
        {
            // The built-in template is stored on the document type row itself.
            return QueryData("SELECT templet_data FROM doc_types WHERE doc_type_id = @id", szDocTypeID, ref byteTempletData);
        }

        /// <summary>
        /// 按ID读取一个bytea字段,没有该记录时返回2
        /// </summary>
        private static short QueryData(string szSql, string szID, ref byte[] byteData)
        {
            // Reads whatever column the query selects first, by name via GetName(0), so one helper
            // serves doc_data and templet_data; each SELECT passed in must select just the content
            // column.
            byte[] result = null;
            short shRet = QueryRows(szSql, reader => result = ReadBytes(reader, reader.GetName(0)), Param("id", szID));
            if (shRet != RETURN_VALUE_SUCCESS)
            {
                return shRet;
            }
            // result stays null when no row was read, which is reported as 2.
            if (result == null)
            {
                return RETURN_VALUE_NOT_FOUND;
            }
            byteData = result;
            return RETURN_VALUE_SUCCESS;
        }

        /// <summary>
        /// 保存模板(或目录):不存在时新增,存在时更新信息;byteTempletData为null时不改内容
        /// </summary>
        public static short SaveUserTemplet(TempletInfo templetInfo, byte[] byteTempletData)
        {
            // A template without an ID is rejected before any SQL runs.
            if (templetInfo == null || string.IsNullOrEmpty(templetInfo.TempletID))
            {
                return RETURN_VALUE_FAILURE;
            }
            // Upsert keyed on templet_id. On conflict, creator and department fields and
            // create_time keep their stored values; modify_time is refreshed to the current server
            // time cut to whole seconds; a NULL templet_data (from a null byteTempletData) keeps
            // the existing content through COALESCE. A new template inserted with null content
            // stores NULL.
            return ExecuteSql("INSERT INTO templets (templet_id, templet_name, doc_type_id, parent_id, is_folder,"
                + " is_valid, share_level, creator_id, creator_name, dept_code, dept_name, create_time, modify_time,"
                + " check_status, check_message, templet_data) VALUES (@templet_id, @templet_name, @doc_type_id,"
                + " @parent_id, @is_folder, @is_valid, @share_level, @creator_id, @creator_name, @dept_code, @dept_name,"
                + " @create_time, date_trunc('second', LOCALTIMESTAMP), @check_status, @check_message, @templet_data)"
                + " ON CONFLICT (templet_id) DO UPDATE SET templet_name = EXCLUDED.templet_name,"
                + " doc_type_id = EXCLUDED.doc_type_id, parent_id = EXCLUDED.parent_id, is_folder = EXCLUDED.is_folder,"
                + " is_valid = EXCLUDED.is_valid, share_level = EXCLUDED.share_level, modify_time = EXCLUDED.modify_time,"
                + " check_status = EXCLUDED.check_status, check_message = EXCLUDED.check_message,"
                + " templet_data = COALESCE(EXCLUDED.templet_data, templets.templet_data)",
                Param("templet_id", templetInfo.TempletID), Param("templet_name", templetInfo.TempletName),
                Param("doc_type_id", templetInfo.DocTypeID), Param("parent_id", templetInfo.ParentID ?? string.Empty),
                Param("is_folder", templetInfo.IsFolder), Param("is_valid", templetInfo.IsValid),
                Param("share_level", templetInfo.ShareLevel), Param("creator_id", templetInfo.CreatorID),
                Param("creator_name", templetInfo.CreatorName), Param("dept_code", templetInfo.DeptCode),
                Param("dept_name", templetInfo.DeptName),
                Param("create_time", (templetInfo.CreateTime == DateTime.MinValue) ? DateTime.Now : templetInfo.CreateTime),
                Param("check_status", (int)templetInfo.CheckStatus), Param("check_message", templetInfo.CheckMessage),
                new NpgsqlParameter("templet_data", NpgsqlTypes.NpgsqlDbType.Bytea) { Value = (object)byteTempletData ?? DBNull.Value });
        }

        /// <summary>
        /// 删除模板及目录,同时取消以其为默认模板的科室设置
        /// </summary>
        public static short DeleteUserTemplet(string[] arrTempletIDs)
        {
            // Nothing to delete counts as success without touching the database.
            if (arrTempletIDs == null || arrTempletIDs.Length == 0)
            {
                return RETURN_VALUE_SUCCESS;
            }
            // Default-template settings that point at these IDs are removed first; if that
            // statement fails the templates themselves are not deleted. Only the listed IDs go, so
            // a folder's children must be included by the caller.
            short shRet = ExecuteSql("DELETE FROM dept_default_templets WHERE templet_id = ANY(@ids)", Param("ids", arrTempletIDs));
            if (shRet != RETURN_VALUE_SUCCESS)
            {
                return shRet;
            }
            return ExecuteSql("DELETE FROM templets WHERE templet_id = ANY(@ids)", Param("ids", arrTempletIDs));
        }

        /// <summary>
        /// 修改模板名称
        /// </summary>
        public static short ModifyUserTempletName(string szTempletID, string szNewName)
        {
            // All three single-field edits route through UpdateTemplet with the value bound as
            // @value.
            return UpdateTemplet("templet_name = @value", szTempletID, szNewName);
        }

        /// <summary>
        /// 将模板移到另一个目录下(空为顶层)
        /// </summary>
        public static short ModifyUserTempletParentID(string szTempletID, string szParentID)
        {
            // Null becomes '', the top-level marker that the folder queries look for.
            return UpdateTemplet("parent_id = @value", szTempletID, szParentID ?? string.Empty);
        }

        /// <summary>
        /// 修改模板的共享级别
        /// </summary>
        public static short ModifyUserTempletShareLevel(string szTempletID, string szShareLevel)
        {
            return UpdateTemplet("share_level = @value", szTempletID, szShareLevel);
        }

        /// <summary>
        /// 修改一组模板(目录及其下的模板)的共享级别
        /// </summary>
        public static short ModifyUserTempletShareLevel(List<string> lstTempletIDs, string szShareLevel)
        {
            // An empty or null list counts as success without touching the database.
            if (lstTempletIDs == null || lstTempletIDs.Count == 0)
            {
                return RETURN_VALUE_SUCCESS;
            }
            // Changes every listed ID in one statement; no "not found" check is made for IDs that
            // match nothing.
            return ExecuteSql("UPDATE templets SET share_level = @value, modify_time = date_trunc('second', LOCALTIMESTAMP)"
                + " WHERE templet_id = ANY(@ids)", Param("value", szShareLevel), Param("ids", lstTempletIDs.ToArray()));
        }

        /// <summary>
        /// 更新模板的一个字段,模板不存在时返回2
        /// </summary>
        private static short UpdateTemplet(string szSetClause, string szTempletID, string szValue)
        {
            int nAffected = 0;
            // szSetClause is spliced into the SQL text and must refer to the new value as @value;
            // modify_time is refreshed on every edit.
            short shRet = ExecuteSql("UPDATE templets SET " + szSetClause + ", modify_time = date_trunc('second', LOCALTIMESTAMP)"
                + " WHERE templet_id = @templet_id", ref nAffected, Param("value", szValue), Param("templet_id", szTempletID));
            if (shRet != RETURN_VALUE_SUCCESS)
            {
                return shRet;
            }
            // Zero affected rows means no template had this ID, reported as 2.
            return (nAffected == 0) ? RETURN_VALUE_NOT_FOUND : RETURN_VALUE_SUCCESS;
        }

        /// <summary>
        /// 查询科室某病历类型的默认模板ID,没有设置时返回2
        /// </summary>
        public static short GetDeptDefaultTemplet(string szDeptCode, string szDocTypeID, ref string szTempletID)
        {
            string result = null;
            // The ON CONFLICT (dept_code, doc_type_id) target in SetAsDeptDefaultTemplet requires
            // a unique constraint on these two columns, so at most one row matches.
            short shRet = QueryRows("SELECT templet_id FROM dept_default_templets WHERE dept_code = @dept_code"
                + " AND doc_type_id = @doc_type_id", reader => result = ReadString(reader, "templet_id"),
                Param("dept_code", szDeptCode), Param("doc_type_id", szDocTypeID));
            if (shRet != RETURN_VALUE_SUCCESS)
            {
                return shRet;
            }
            // result stays null when no row was read, which is reported as 2.
            if (result == null)
            {
                return RETURN_VALUE_NOT_FOUND;
            }
            szTempletID = result;
            return RETURN_VALUE_SUCCESS;
        }

        /// <summary>
        /// 查询科室某病历类型的默认模板信息,没有设置时返回2
        /// </summary>
        public static short GetDeptDefaultTemplet(string szDeptCode, string szDocTypeID, ref TempletInfo templetInfo)
        {
            string szTempletID = null;
            // Two-step lookup: a missing setting and a set ID whose template row is gone both end
            // as 2, from the first or the second step.
            short shRet = GetDeptDefaultTemplet(szDeptCode, szDocTypeID, ref szTempletID);
            if (shRet != RETURN_VALUE_SUCCESS)
            {
                return shRet;
            }
            return GetUserTempletInfo(szTempletID, ref templetInfo);
        }

        /// <summary>
        /// 设为科室某病历类型的默认模板(替换原来的)
        /// </summary>
        public static short SetAsDeptDefaultTemplet(string szDeptCode, string szDocTypeID, string szTempletID)
        {
            // Upsert on (dept_code, doc_type_id): a department keeps at most one default per
            // document type, and a new choice overwrites the old one.
            return ExecuteSql("INSERT INTO dept_default_templets (dept_code, doc_type_id, templet_id)"
                + " VALUES (@dept_code, @doc_type_id, @templet_id)"
                + " ON CONFLICT (dept_code, doc_type_id) DO UPDATE SET templet_id = EXCLUDED.templet_id",
                Param("dept_code", szDeptCode), Param("doc_type_id", szDocTypeID), Param("templet_id", szTempletID));
        }

        /// <summary>
        /// 取消科室某病历类型的默认模板
        /// </summary>
        public static short CancelDeptDefaultTemplet(string szDeptCode, string szDocTypeID)
        {
            // Deleting a setting that does not exist is not distinguished from deleting one that
            // does.
            return ExecuteSql("DELETE FROM dept_default_templets WHERE dept_code = @dept_code AND doc_type_id = @doc_type_id",
                Param("dept_code", szDeptCode), Param("doc_type_id", szDocTypeID));
        }
    }
}
