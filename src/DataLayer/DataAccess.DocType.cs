/*
 * Reads document types, department-recommended types and users' favourite types from PostgreSQL,
 * and adds or removes favourites. The document type queries share DOCTYPE_SELECT, the name-based
 * row reader ReadDocTypeInfo and QueryDocTypes, and differ only in their WHERE and ORDER BY text.
 * Each getter fills a fresh list and hands it to the caller only when QueryRows reports success,
 * so on failure the caller's variable keeps its old value. Of these methods, only GetDocTypeInfo
 * turns an empty result into RETURN_VALUE_NOT_FOUND.
 */
using System.Collections.Generic;
using Npgsql;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 病历类型、用户常用病历类型、科室推荐病历类型
    /// </summary>
    public static partial class DataAccess
    {
        /// <summary>
        /// ReadDocTypeInfo reads these columns by name, so their order here does not matter;
        /// order_value is used for sorting but not selected.
        /// </summary>
        private const string DOCTYPE_SELECT = "SELECT doc_type_id, doc_type_name, host_type_id, is_host_type,"
            + " apply_evn, doc_right, sign_flag, is_repeated, auto_make_title, is_total_page, is_end_empty,"
            + " is_struct, need_combin, can_create, is_valid, modify_time FROM doc_types";

        private static DocTypeInfo ReadDocTypeInfo(NpgsqlDataReader reader)
        {
            DocTypeInfo docTypeInfo = new DocTypeInfo();
            docTypeInfo.DocTypeID = ReadString(reader, "doc_type_id");
            docTypeInfo.DocTypeName = ReadString(reader, "doc_type_name");
            docTypeInfo.HostTypeID = ReadString(reader, "host_type_id");
            docTypeInfo.IsHostType = ReadBool(reader, "is_host_type");
            docTypeInfo.ApplyEvn = ReadString(reader, "apply_evn");
            docTypeInfo.DocRight = ReadString(reader, "doc_right");
            docTypeInfo.SignFlag = ReadString(reader, "sign_flag");
            docTypeInfo.IsRepeated = ReadBool(reader, "is_repeated");
            docTypeInfo.AutoMakeTitle = ReadBool(reader, "auto_make_title");
            docTypeInfo.IsTotalPage = ReadBool(reader, "is_total_page");
            docTypeInfo.IsEndEmpty = ReadBool(reader, "is_end_empty");
            docTypeInfo.IsStruct = ReadBool(reader, "is_struct");
            docTypeInfo.NeedCombin = ReadBool(reader, "need_combin");
            docTypeInfo.CanCreate = ReadBool(reader, "can_create");
            docTypeInfo.IsValid = ReadBool(reader, "is_valid");
            // DateTime.MinValue is passed to ReadTime as the fallback modification time.
            docTypeInfo.ModifyTime = ReadTime(reader, "modify_time", System.DateTime.MinValue);
            return docTypeInfo;
        }

        private static short QueryDocTypes(string szSql, ref List<DocTypeInfo> lstDocTypeInfos, params NpgsqlParameter[] parameters)
        {
            List<DocTypeInfo> result = new List<DocTypeInfo>();
            // QueryRows calls the lambda once per row, adding one DocTypeInfo each time.
            short shRet = QueryRows(szSql, reader => result.Add(ReadDocTypeInfo(reader)), parameters);
            if (shRet == RETURN_VALUE_SUCCESS)
            {
                lstDocTypeInfos = result;
            }
            return shRet;
        }

        /// <summary>
        /// 查询全部病历类型
        /// </summary>
        public static short GetDocTypeInfos(out List<DocTypeInfo> lstDocTypeInfos)
        {
            // An out parameter must be assigned before it can be passed by ref, so the caller gets
            // null when the query fails.
            lstDocTypeInfos = null;
            return QueryDocTypes(DOCTYPE_SELECT + " ORDER BY order_value, doc_type_id", ref lstDocTypeInfos);
        }

        /// <summary>
        /// 查询一个病历类型
        /// </summary>
        public static short GetDocTypeInfo(string szDocTypeID, ref DocTypeInfo docTypeInfo)
        {
            List<DocTypeInfo> result = null;
            short shRet = QueryDocTypes(DOCTYPE_SELECT + " WHERE doc_type_id = @doc_type_id", ref result,
                Param("doc_type_id", szDocTypeID));
            if (shRet != RETURN_VALUE_SUCCESS)
            {
                return shRet;
            }
            // A successful query can return no rows, and that case alone becomes
            // RETURN_VALUE_NOT_FOUND; docTypeInfo keeps its old value on every non-success path.
            if (result.Count == 0)
            {
                return RETURN_VALUE_NOT_FOUND;
            }
            // If several rows matched, only the first is returned.
            docTypeInfo = result[0];
            return RETURN_VALUE_SUCCESS;
        }

        /// <summary>
        /// 查询母病历类型下的子病历类型
        /// </summary>
        public static short GetSubDocTypeInfos(string szHostTypeID, ref List<DocTypeInfo> lstDocTypeInfos)
        {
            // Finds each type whose host_type_id equals the given ID, in display order.
            return QueryDocTypes(DOCTYPE_SELECT + " WHERE host_type_id = @host_type_id ORDER BY order_value, doc_type_id",
                ref lstDocTypeInfos, Param("host_type_id", szHostTypeID));
        }

        /// <summary>
        /// 查询用户可书写(权限组相同)且适用于该就诊类型的母病历类型
        /// </summary>
        public static short GetHostDocTypeInfos(string szDocRight, string szApplyEvn, ref List<DocTypeInfo> lstDocTypeInfos)
        {
            // is_host_type is a boolean column used directly as the condition, and both doc_right
            // and apply_evn must match exactly.
            return QueryDocTypes(DOCTYPE_SELECT + " WHERE is_host_type AND doc_right = @doc_right"
                + " AND apply_evn = @apply_evn ORDER BY order_value, doc_type_id", ref lstDocTypeInfos,
                Param("doc_right", szDocRight), Param("apply_evn", szApplyEvn));
        }

        /// <summary>
        /// 查询各科室的推荐病历类型
        /// </summary>
        public static short GetDeptDocTypeList(ref List<DeptDocType> lstDeptDocTypes)
        {
            List<DeptDocType> result = new List<DeptDocType>();
            // Sorting by department and then type keeps each department's recommendations
            // adjacent.
            short shRet = QueryRows("SELECT dept_code, doc_type_id FROM dept_doc_types ORDER BY dept_code, doc_type_id",
                reader =>
                {
                    DeptDocType deptDocType = new DeptDocType();
                    deptDocType.DeptCode = ReadString(reader, "dept_code");
                    deptDocType.DocTypeID = ReadString(reader, "doc_type_id");
                    result.Add(deptDocType);
                });
            if (shRet == RETURN_VALUE_SUCCESS)
            {
                lstDeptDocTypes = result;
            }
            return shRet;
        }

        /// <summary>
        /// 查询用户的常用病历类型
        /// </summary>
        public static short GetUserDocTypeList(string szUserID, ref List<UserDocType> lstUserDocTypes)
        {
            List<UserDocType> result = new List<UserDocType>();
            // The inner joins drop any favourite whose user or document type has no matching row.
            // Sorting by the type's order_value gives the same display order as the type lists.
            short shRet = QueryRows("SELECT t.user_id, u.user_name, t.doc_type_id, d.doc_type_name FROM user_doc_types t"
                + " JOIN users u ON u.user_id = t.user_id JOIN doc_types d ON d.doc_type_id = t.doc_type_id"
                + " WHERE t.user_id = @user_id ORDER BY d.order_value, t.doc_type_id",
                reader =>
                {
                    UserDocType userDocType = new UserDocType();
                    userDocType.UserID = ReadString(reader, "user_id");
                    userDocType.UserName = ReadString(reader, "user_name");
                    userDocType.DocTypeID = ReadString(reader, "doc_type_id");
                    userDocType.DocTypeName = ReadString(reader, "doc_type_name");
                    result.Add(userDocType);
                }, Param("user_id", szUserID));
            if (shRet == RETURN_VALUE_SUCCESS)
            {
                lstUserDocTypes = result;
            }
            return shRet;
        }

        /// <summary>
        /// 添加用户常用病历类型,已存在时不变
        /// </summary>
        public static short SaveUserDocType(UserDocType userDocType)
        {
            // A null argument fails without a query.
            if (userDocType == null)
            {
                return RETURN_VALUE_FAILURE;
            }
            // ON CONFLICT names no constraint, so a duplicate on any unique constraint is skipped
            // without a database error.
            return ExecuteSql("INSERT INTO user_doc_types (user_id, doc_type_id) VALUES (@user_id, @doc_type_id)"
                + " ON CONFLICT DO NOTHING",
                Param("user_id", userDocType.UserID), Param("doc_type_id", userDocType.DocTypeID));
        }

        /// <summary>
        /// 删除用户常用病历类型
        /// </summary>
        public static short DeleteUserDocType(string szDocTypeID, string szUserID)
        {
            // Takes the document type ID first and the user ID second, the reverse of the column
            // order in the WHERE clause; deleting a pair that is not present affects no row.
            return ExecuteSql("DELETE FROM user_doc_types WHERE user_id = @user_id AND doc_type_id = @doc_type_id",
                Param("user_id", szUserID), Param("doc_type_id", szDocTypeID));
        }
    }
}
