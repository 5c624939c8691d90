/*
 * Reads and writes medical document records in med_docs, with the older past_docs table read-only,
 * storing every saved version as its own row grouped by doc_set_id. Read methods build SQL from
 * DOC_SELECT and DOC_LATEST, pass each row through QueryRows into ReadMedDocInfo, and collect the
 * rows with QueryDocInfos; single-record lookups then go through TakeFirst. Write methods open a
 * connection with OpenDocConnection, refuse to write when IsVisitArchived reports the visit
 * archived, and run their statements through ExecuteDocSql. SetDocStatusInfo locks, unlocks and
 * deletes a record inside a row-locking transaction. ArchiveDocument and RollbackDocument add and
 * remove the archived_visits row that those write paths check.
 */
using System;
using System.Collections.Generic;
using Npgsql;
using NpgsqlTypes;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 病历文档:每个版本一条记录(doc_id = 文档集ID_版本号),同一文档集的各版本为修订历史,
    /// 版本号最大的为当前病历.文档状态记在记录上:0正常,1锁定修订中,2已删除
    /// </summary>
    public static partial class DataAccess
    {
        /// <summary>
        /// Single list of the metadata columns, shared by DOC_SELECT, the UPDATE built in UpdateDoc
        /// and InsertDocSql; GetDocParams must supply a parameter with each of these names, and
        /// ReadMedDocInfo must read each one, so a new column has to be added in all three places.
        /// </summary>
        private static readonly string[] DOC_COLUMNS = new string[] { "doc_id", "doc_set_id", "doc_version",
            "doc_type_id", "doc_title", "creator_id", "creator_name", "doc_time", "modifier_id", "modifier_name",
            "modify_time", "patient_id", "patient_name", "visit_id", "visit_time", "visit_type", "dept_code",
            "dept_name", "sign_code", "confid_code", "order_value", "need_combin", "file_type", "file_name",
            "file_path", "record_time" };

        /// <summary>
        /// Prefixes every column with the alias d, e.g. "SELECT d.doc_id, d.doc_set_id, ...", so
        /// callers must name the source table "d" in their FROM clause.
        /// </summary>
        private static readonly string DOC_SELECT = "SELECT d." + string.Join(", d.", DOC_COLUMNS);

        /// <summary>
        /// 文档集的最新版本,且未删除
        /// </summary>
        private const string DOC_LATEST = " d.doc_version = (SELECT MAX(m.doc_version) FROM med_docs m"
            + " WHERE m.doc_set_id = d.doc_set_id) AND d.doc_status <> '2'";

        /// <summary>
        /// Maps one reader row onto a new MedDocInfo; the four time columns get the new object's
        /// own DefaultTime as their fallback argument, not DateTime.MinValue as in the template
        /// reader.
        /// </summary>
        private static MedDocInfo ReadMedDocInfo(NpgsqlDataReader reader)
        {
            MedDocInfo docInfo = new MedDocInfo();
            docInfo.DocID = ReadString(reader, "doc_id");
            docInfo.DocSetID = ReadString(reader, "doc_set_id");
            docInfo.DocVersion = ReadInt(reader, "doc_version");
            docInfo.DocTypeID = ReadString(reader, "doc_type_id");
            docInfo.DocTitle = ReadString(reader, "doc_title");
            docInfo.CreatorID = ReadString(reader, "creator_id");
            docInfo.CreatorName = ReadString(reader, "creator_name");
            docInfo.DocTime = ReadTime(reader, "doc_time", docInfo.DefaultTime);
            docInfo.ModifierID = ReadString(reader, "modifier_id");
            docInfo.ModifierName = ReadString(reader, "modifier_name");
            docInfo.ModifyTime = ReadTime(reader, "modify_time", docInfo.DefaultTime);
            docInfo.PatientID = ReadString(reader, "patient_id");
            docInfo.PatientName = ReadString(reader, "patient_name");
            docInfo.VisitID = ReadString(reader, "visit_id");
            docInfo.VisitTime = ReadTime(reader, "visit_time", docInfo.DefaultTime);
            docInfo.VisitType = ReadString(reader, "visit_type");
            docInfo.DeptCode = ReadString(reader, "dept_code");
            docInfo.DeptName = ReadString(reader, "dept_name");
            docInfo.SignCode = ReadString(reader, "sign_code");
            docInfo.ConfidCode = ReadString(reader, "confid_code");
            docInfo.OrderValue = ReadInt(reader, "order_value");
            docInfo.NeedCombin = ReadBool(reader, "need_combin");
            docInfo.FileType = ReadString(reader, "file_type");
            docInfo.FileName = ReadString(reader, "file_name");
            docInfo.FilePath = ReadString(reader, "file_path");
            docInfo.RecordTime = ReadTime(reader, "record_time", docInfo.DefaultTime);
            return docInfo;
        }

        /// <summary>
        /// 文档信息的各字段参数,参数名同列名
        /// </summary>
        private static NpgsqlParameter[] GetDocParams(MedDocInfo docInfo, byte[] byteDocData)
        {
            // Parameter names match the column names in DOC_COLUMNS, so the SQL built from that
            // array binds by name and the order here does not matter. A null byteDocData is sent
            // as an empty bytea, so these write paths never store NULL content.
            return new NpgsqlParameter[] {
                Param("doc_id", docInfo.DocID), Param("doc_set_id", docInfo.DocSetID),
                Param("doc_version", docInfo.DocVersion), Param("doc_type_id", docInfo.DocTypeID),
                Param("doc_title", docInfo.DocTitle), Param("creator_id", docInfo.CreatorID),
                Param("creator_name", docInfo.CreatorName), Param("doc_time", docInfo.DocTime),
                Param("modifier_id", docInfo.ModifierID), Param("modifier_name", docInfo.ModifierName),
                Param("modify_time", docInfo.ModifyTime), Param("patient_id", docInfo.PatientID),
                Param("patient_name", docInfo.PatientName), Param("visit_id", docInfo.VisitID),
                Param("visit_time", docInfo.VisitTime), Param("visit_type", docInfo.VisitType),
                Param("dept_code", docInfo.DeptCode), Param("dept_name", docInfo.DeptName),
                Param("sign_code", docInfo.SignCode), Param("confid_code", docInfo.ConfidCode),
                Param("order_value", docInfo.OrderValue), Param("need_combin", docInfo.NeedCombin),
                Param("file_type", docInfo.FileType), Param("file_name", docInfo.FileName),
                Param("file_path", docInfo.FilePath), Param("record_time", docInfo.RecordTime),
                new NpgsqlParameter("doc_data", NpgsqlDbType.Bytea) { Value = byteDocData ?? new byte[0] } };
        }

        /// <summary>
        /// The caller's list is replaced only when the query succeeds; on any other return code it
        /// keeps whatever it held before. A successful query with no rows yields an empty list, not
        /// null.
        /// </summary>
        private static short QueryDocInfos(string szSql, ref MedDocList lstDocInfos, params NpgsqlParameter[] parameters)
        {
            MedDocList result = new MedDocList();
            short shRet = QueryRows(szSql, reader => result.Add(ReadMedDocInfo(reader)), parameters);
            if (shRet == RETURN_VALUE_SUCCESS)
            {
                lstDocInfos = result;
            }
            return shRet;
        }

        /// <summary>
        /// 查询一份文档记录,bIsPast为true时查以往旧病历表,没有该记录时返回2
        /// </summary>
        public static short GetDocInfo(string szDocID, bool bIsPast, ref MedDocInfo docInfo)
        {
            MedDocList result = null;
            // bIsPast only switches the table; both tables are read with the same column list and
            // the same mapping.
            short shRet = QueryDocInfos(DOC_SELECT + (bIsPast ? " FROM past_docs d" : " FROM med_docs d")
                + " WHERE d.doc_id = @doc_id", ref result, Param("doc_id", szDocID));
            return TakeFirst(shRet, result, ref docInfo);
        }

        /// <summary>
        /// Shared tail of the single-record lookups: a failure code passes through unchanged, an
        /// empty result becomes RETURN_VALUE_NOT_FOUND (2), and otherwise the first row is returned
        /// and docInfo is assigned only in that case.
        /// </summary>
        private static short TakeFirst(short shRet, MedDocList result, ref MedDocInfo docInfo)
        {
            if (shRet != RETURN_VALUE_SUCCESS)
            {
                return shRet;
            }
            if (result.Count == 0)
            {
                return RETURN_VALUE_NOT_FOUND;
            }
            docInfo = result[0];
            return RETURN_VALUE_SUCCESS;
        }

        /// <summary>
        /// 查询一次就诊的病历(各文档集的最新版本,不含已删除的),按排列顺序和创建时间排序;
        /// szHostDocTypeID不为空时只查该母类型及其子类型的病历.就诊由病人、就诊号与就诊类型确定
        /// </summary>
        public static short GetDocInfos(string szPatientID, string szVisitID, string szVisitType,
            DateTime dtVisitTime, string szHostDocTypeID, ref MedDocList lstDocInfos)
        {
            // An empty @host_type_id turns off the type filter; otherwise both the host type
            // itself and every type whose host_type_id names it match. ORDER BY (order_value < 0)
            // sorts false before true, so non-negative order values come first: values 2, -1, 0
            // come out as 0, 2, -1, with doc_time breaking ties.
            return QueryDocInfos(DOC_SELECT + " FROM med_docs d WHERE d.patient_id = @patient_id"
                + " AND d.visit_id = @visit_id AND d.visit_type = @visit_type AND" + DOC_LATEST
                + " AND (@host_type_id = '' OR d.doc_type_id = @host_type_id OR d.doc_type_id IN"
                + " (SELECT t.doc_type_id FROM doc_types t WHERE t.host_type_id = @host_type_id))"
                + " ORDER BY (d.order_value < 0), d.order_value, d.doc_time", ref lstDocInfos,
                Param("patient_id", szPatientID), Param("visit_id", szVisitID), Param("visit_type", szVisitType),
                Param("host_type_id", szHostDocTypeID ?? string.Empty));
        }

        /// <summary>
        /// 查询一次就诊中某病历类型的当前病历(最近创建的一份),没有时返回2
        /// </summary>
        public static short GetActiveDocInfo(string szPatientID, string szVisitID, string szVisitType,
            DateTime dtVisitTime, string szDocTypeID, ref MedDocInfo docInfo)
        {
            MedDocList result = null;
            // Among the latest, non-deleted versions of each set with this type, LIMIT 1 after
            // doc_time DESC keeps the set created most recently.
            short shRet = QueryDocInfos(DOC_SELECT + " FROM med_docs d WHERE d.patient_id = @patient_id"
                + " AND d.visit_id = @visit_id AND d.visit_type = @visit_type AND d.doc_type_id = @doc_type_id AND"
                + DOC_LATEST + " ORDER BY d.doc_time DESC LIMIT 1", ref result,
                Param("patient_id", szPatientID), Param("visit_id", szVisitID), Param("visit_type", szVisitType),
                Param("doc_type_id", szDocTypeID));
            return TakeFirst(shRet, result, ref docInfo);
        }

        /// <summary>
        /// 查询文档集的最新版本,没有时返回2
        /// </summary>
        public static short GetLatestDocID(string szDocSetID, ref MedDocInfo docInfo)
        {
            MedDocList result = null;
            // Unlike DOC_LATEST, this takes the highest version regardless of doc_status, so it
            // can return a deleted version.
            short shRet = QueryDocInfos(DOC_SELECT + " FROM med_docs d WHERE d.doc_set_id = @doc_set_id"
                + " ORDER BY d.doc_version DESC LIMIT 1", ref result, Param("doc_set_id", szDocSetID));
            return TakeFirst(shRet, result, ref docInfo);
        }

        /// <summary>
        /// 查询一次住院的以往旧病历(系统上线前的病历)
        /// </summary>
        public static short GetPastDocList(string szPatientID, string szVisitID, out MedDocList lstDocInfos)
        {
            // The out parameter has to be assigned before the call; it stays null if the query
            // fails.
            lstDocInfos = null;
            return QueryDocInfos(DOC_SELECT + " FROM past_docs d WHERE d.patient_id = @patient_id"
                + " AND d.visit_id = @visit_id ORDER BY d.doc_time", ref lstDocInfos,
                Param("patient_id", szPatientID), Param("visit_id", szVisitID));
        }

        /// <summary>
        /// 下载文档内容
        /// </summary>
        public static short GetDocByID(string szDocID, ref byte[] byteDocData)
        {
            // Fetches only the bytea content; QueryData returns 2 when no row has this doc_id.
            return QueryData("SELECT doc_data FROM med_docs WHERE doc_id = @id", szDocID, ref byteDocData);
        }

        /// <summary>
        /// 下载以往旧病历的内容
        /// </summary>
        public static short GetPastDocData(string szDocID, ref byte[] byteDocData)
        {
            return QueryData("SELECT doc_data FROM past_docs WHERE doc_id = @id", szDocID, ref byteDocData);
        }

        /// <summary>
        /// 保存新建的病历,该次就诊已归档时失败
        /// </summary>
        public static short SaveDoc(MedDocInfo docInfo, byte[] byteDocData)
        {
            // A record without an ID is rejected before any connection is opened.
            if (docInfo == null || string.IsNullOrEmpty(docInfo.DocID))
            {
                return RETURN_VALUE_FAILURE;
            }
            using (NpgsqlConnection conn = OpenDocConnection())
            {
                // IsVisitArchived answers true when its own query fails, so a save is also refused
                // when the archive state cannot be read.
                if (conn == null || IsVisitArchived(conn, docInfo.PatientID, docInfo.VisitID, docInfo.VisitType))
                {
                    return RETURN_VALUE_FAILURE;
                }
                // InsertDocSql always writes doc_status '0', so a new record starts unlocked.
                return ExecuteDocSql(conn, null, "DataAccess.SaveDoc", InsertDocSql(), GetDocParams(docInfo, byteDocData));
            }
        }

        /// <summary>
        /// 保存修改的病历.szOldDocID与文档ID相同时覆盖该版本;不同时(修订他人的病历)
        /// 新增一个版本,原版本保留为修订历史.保存后病历解除锁定
        /// </summary>
        public static short UpdateDoc(string szOldDocID, MedDocInfo docInfo, byte[] byteDocData)
        {
            // Both IDs are required because their equality picks between overwriting a version and
            // adding a new one.
            if (docInfo == null || string.IsNullOrEmpty(docInfo.DocID) || string.IsNullOrEmpty(szOldDocID))
            {
                return RETURN_VALUE_FAILURE;
            }
            using (NpgsqlConnection conn = OpenDocConnection())
            {
                if (conn == null || IsVisitArchived(conn, docInfo.PatientID, docInfo.VisitID, docInfo.VisitType))
                {
                    return RETURN_VALUE_FAILURE;
                }
                // Same ID: every metadata column and the content are overwritten in place, and
                // doc_status is reset to '0', which also releases a lock. The doc_status <> '2'
                // condition leaves a deleted record untouched, and ExecuteDocSql then reports 2
                // because no row changed.
                if (szOldDocID == docInfo.DocID)
                {
                    List<string> lstSets = new List<string>();
                    foreach (string szColumn in DOC_COLUMNS)
                    {
                        lstSets.Add(szColumn + " = @" + szColumn);
                    }
                    string szSql = "UPDATE med_docs SET " + string.Join(", ", lstSets.ToArray())
                        + ", doc_data = @doc_data, doc_status = '0' WHERE doc_id = @doc_id AND doc_status <> '2'";
                    return ExecuteDocSql(conn, null, "DataAccess.UpdateDoc", szSql, GetDocParams(docInfo, byteDocData));
                }
                // Different ID: inserting the new version and unlocking the old one share one
                // transaction, so if either fails neither takes effect.
                using (NpgsqlTransaction trans = conn.BeginTransaction())
                {
                    short shRet = ExecuteDocSql(conn, trans, "DataAccess.UpdateDoc", InsertDocSql(),
                        GetDocParams(docInfo, byteDocData));
                    if (shRet == RETURN_VALUE_SUCCESS)
                    {
                        // Only a version still in state '1' is reset; the original row keeps its
                        // metadata and content as revision history.
                        shRet = ExecuteDocSql(conn, trans, "DataAccess.UpdateDoc",
                            "UPDATE med_docs SET doc_status = '0' WHERE doc_id = @doc_id AND doc_status = '1'",
                            Param("doc_id", szOldDocID));
                    }
                    // 原版本未被锁定(没有要解锁的记录)不算失败
                    if (shRet == RETURN_VALUE_NOT_FOUND)
                    {
                        shRet = RETURN_VALUE_SUCCESS;
                    }
                    // Without this Commit, disposing the transaction at the end of the using block
                    // rolls both statements back.
                    if (shRet == RETURN_VALUE_SUCCESS)
                    {
                        trans.Commit();
                    }
                    return shRet;
                }
            }
        }

        private static string InsertDocSql()
        {
            return "INSERT INTO med_docs (" + string.Join(", ", DOC_COLUMNS) + ", doc_data, doc_status) VALUES (@"
                + string.Join(", @", DOC_COLUMNS) + ", @doc_data, '0')";
        }

        /// <summary>
        /// 打开连接,失败时记录日志并返回null
        /// </summary>
        private static NpgsqlConnection OpenDocConnection()
        {
            // Turns a connection failure into a logged null so the write methods can treat it like
            // any other refusal and return RETURN_VALUE_FAILURE.
            try
            {
                return OpenConnection();
            }
            catch (Exception ex)
            {
                Common.LogManager.Instance.WriteLog("DataAccess.OpenDocConnection", ex);
                return null;
            }
        }

        /// <summary>
        /// 在给定连接(及事务)上执行更新语句,没有更新任何记录时返回2
        /// </summary>
        private static short ExecuteDocSql(NpgsqlConnection conn, NpgsqlTransaction trans, string szSource,
            string szSql, params NpgsqlParameter[] parameters)
        {
            try
            {
                // With trans null the statement runs on its own outside any transaction; with a
                // transaction it commits or rolls back together with the other statements in it.
                using (NpgsqlCommand cmd = new NpgsqlCommand(szSql, conn, trans))
                {
                    cmd.Parameters.AddRange(parameters);
                    // Zero affected rows becomes RETURN_VALUE_NOT_FOUND (2) rather than success;
                    // callers such as UpdateDoc rely on this to detect a missing or ineligible
                    // row. Exceptions are logged under szSource and become RETURN_VALUE_FAILURE.
                    return (cmd.ExecuteNonQuery() > 0) ? RETURN_VALUE_SUCCESS : RETURN_VALUE_NOT_FOUND;
                }
            }
            catch (Exception ex)
            {
                Common.LogManager.Instance.WriteLog(szSource, ex);
                return RETURN_VALUE_FAILURE;
            }
        }

        /// <summary>
        /// 该次就诊的病历是否已归档,查询失败时按已归档处理
        /// </summary>
        private static bool IsVisitArchived(NpgsqlConnection conn, string szPatientID, string szVisitID, string szVisitType)
        {
            try
            {
                // Runs on the caller's connection without a transaction argument.
                using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT COUNT(*) FROM archived_visits WHERE patient_id = @patient_id"
                    + " AND visit_id = @visit_id AND visit_type = @visit_type", conn))
                {
                    cmd.Parameters.Add(Param("patient_id", szPatientID));
                    cmd.Parameters.Add(Param("visit_id", szVisitID));
                    cmd.Parameters.Add(Param("visit_type", szVisitType));
                    // COUNT(*) comes back as a 64-bit value, hence Convert.ToInt64; any matching
                    // row means archived.
                    return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
                }
            }
            catch (Exception ex)
            {
                Common.LogManager.Instance.WriteLog("DataAccess.IsVisitArchived", ex);
                // A failed check answers true, so callers refuse to write.
                return true;
            }
        }

        /// <summary>
        /// 设置病历状态(0解锁,1锁定修订,2删除).被他人锁定、已删除或已归档时失败,
        /// 原因写入StatusDesc;本人重复锁定视为成功
        /// </summary>
        public static short SetDocStatusInfo(ref DocStatusInfo docStatusInfo)
        {
            if (docStatusInfo == null || string.IsNullOrEmpty(docStatusInfo.DocID))
            {
                return RETURN_VALUE_FAILURE;
            }
            // Cleared first so a stale message from an earlier call is not returned with a later
            // result.
            docStatusInfo.StatusDesc = string.Empty;
            try
            {
                using (NpgsqlConnection conn = OpenConnection())
                using (NpgsqlTransaction trans = conn.BeginTransaction())
                {
                    string szStatus = null, szOperatorID = null, szOperatorName = null;
                    string szPatientID = null, szVisitID = null, szVisitType = null;
                    DateTime dtOperateTime = DateTime.MinValue;
                    // FOR UPDATE holds the row lock until the transaction ends, so two users
                    // locking the same record at once are serialized: the second waits and then
                    // sees status '1' set by the first.
                    using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT doc_status, operator_id, operator_name, operate_time,"
                        + " patient_id, visit_id, visit_type FROM med_docs WHERE doc_id = @doc_id FOR UPDATE", conn, trans))
                    {
                        cmd.Parameters.Add(Param("doc_id", docStatusInfo.DocID));
                        using (NpgsqlDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                szStatus = ReadString(reader, "doc_status");
                                szOperatorID = ReadString(reader, "operator_id");
                                szOperatorName = ReadString(reader, "operator_name");
                                dtOperateTime = ReadTime(reader, "operate_time", DateTime.MinValue);
                                szPatientID = ReadString(reader, "patient_id");
                                szVisitID = ReadString(reader, "visit_id");
                                szVisitType = ReadString(reader, "visit_type");
                            }
                        }
                    }
                    // szStatus stays null when no row was read.
                    if (szStatus == null)
                    {
                        docStatusInfo.StatusDesc = "病历不存在或尚未保存";
                        return RETURN_VALUE_NOT_FOUND;
                    }
                    // A deleted record rejects every requested status, including '0'.
                    if (szStatus == "2")
                    {
                        docStatusInfo.StatusDesc = "病历已被删除";
                        return RETURN_VALUE_FAILURE;
                    }
                    // Requests for '1' or '2' are blocked by another operator's lock, but a
                    // request for '0' skips this check, so any operator can release a lock; the
                    // same operator locking again passes through and rewrites the lock details.
                    if (docStatusInfo.DocStatus != "0" && szStatus == "1" && szOperatorID != docStatusInfo.OperatorID)
                    {
                        // Example message: the locking operator's name and the lock time in
                        // yyyy-MM-dd HH:mm form.
                        docStatusInfo.StatusDesc = string.Format("病历正被{0}于{1:yyyy-MM-dd HH:mm}锁定修订,请稍后重试",
                            szOperatorName, dtOperateTime);
                        return RETURN_VALUE_FAILURE;
                    }
                    // Unlocking is allowed on an archived visit; locking and deleting are not.
                    if (docStatusInfo.DocStatus != "0" && IsVisitArchived(conn, szPatientID, szVisitID, szVisitType))
                    {
                        docStatusInfo.StatusDesc = "该次就诊的病历已归档,不允许修改";
                        return RETURN_VALUE_FAILURE;
                    }
                    // Records who made the change and when, which the lock-conflict message above
                    // reads back on a later call.
                    short shRet = ExecuteDocSql(conn, trans, "DataAccess.SetDocStatusInfo",
                        "UPDATE med_docs SET doc_status = @doc_status, operator_id = @operator_id,"
                        + " operator_name = @operator_name, operate_time = @operate_time WHERE doc_id = @doc_id",
                        Param("doc_status", docStatusInfo.DocStatus), Param("operator_id", docStatusInfo.OperatorID),
                        Param("operator_name", docStatusInfo.OperatorName), Param("operate_time", docStatusInfo.OperateTime),
                        Param("doc_id", docStatusInfo.DocID));
                    // Every earlier return leaves the transaction uncommitted, so disposing it
                    // rolls back and releases the row lock.
                    if (shRet == RETURN_VALUE_SUCCESS)
                    {
                        trans.Commit();
                    }
                    return shRet;
                }
            }
            catch (Exception ex)
            {
                Common.LogManager.Instance.WriteLog("DataAccess.SetDocStatusInfo", ex);
                return RETURN_VALUE_FAILURE;
            }
        }

        /// <summary>
        /// 按给定顺序保存病历的排列顺序(作用于各病历的整个文档集)
        /// </summary>
        public static short UpdateDocOrder(List<string> lstDocIDs)
        {
            // An empty or null list counts as success without touching the database.
            if (lstDocIDs == null || lstDocIDs.Count == 0)
            {
                return RETURN_VALUE_SUCCESS;
            }
            // WITH ORDINALITY numbers the IDs from 1, so order_value becomes 0-based: for ["a",
            // "b"] every version in a's set gets 0 and every version in b's set gets 1. The join
            // through s spreads the value across the whole set, and IDs with no row are ignored.
            return ExecuteSql("UPDATE med_docs d SET order_value = o.idx - 1 FROM unnest(@ids) WITH ORDINALITY AS o(doc_id, idx),"
                + " med_docs s WHERE s.doc_id = o.doc_id AND d.doc_set_id = s.doc_set_id", Param("ids", lstDocIDs.ToArray()));
        }

        /// <summary>
        /// 将一次就诊的病历归档,有病历正在修订或已归档时失败
        /// </summary>
        public static short ArchiveDocument(string szPatientID, string szVisitID, DateTime dtVisitTime, string szVisitType,
            string szUserID, string szUserName, ref string szErrorInfo)
        {
            int nLocked = 0;
            // COUNT(*) always returns exactly one row, so nLocked is set whenever the query
            // succeeds.
            short shRet = QueryRows("SELECT COUNT(*) AS locked FROM med_docs d WHERE d.patient_id = @patient_id"
                + " AND d.visit_id = @visit_id AND d.visit_type = @visit_type AND d.doc_status = '1'",
                reader => nLocked = ReadInt(reader, "locked"),
                Param("patient_id", szPatientID), Param("visit_id", szVisitID), Param("visit_type", szVisitType));
            if (shRet != RETURN_VALUE_SUCCESS)
            {
                return shRet;
            }
            // Any record of the visit still in revision state '1' blocks archiving.
            if (nLocked > 0)
            {
                szErrorInfo = "有病历正在修订中,请保存后再归档!";
                return RETURN_VALUE_FAILURE;
            }
            int nAffected = 0;
            // ON CONFLICT DO NOTHING turns an existing archive row for the visit into zero
            // affected rows instead of an error; LOCALTIMESTAMP stamps the archive time on the
            // database server.
            shRet = ExecuteSql("INSERT INTO archived_visits (patient_id, visit_id, visit_type, visit_time, operator_id,"
                + " operator_name, archive_time) VALUES (@patient_id, @visit_id, @visit_type, @visit_time, @operator_id,"
                + " @operator_name, LOCALTIMESTAMP) ON CONFLICT DO NOTHING", ref nAffected,
                Param("patient_id", szPatientID), Param("visit_id", szVisitID), Param("visit_type", szVisitType),
                Param("visit_time", dtVisitTime), Param("operator_id", szUserID), Param("operator_name", szUserName));
            // Zero affected rows means the visit was already archived; szErrorInfo is set only in
            // this case and the locked case above.
            if (shRet == RETURN_VALUE_SUCCESS && nAffected == 0)
            {
                szErrorInfo = "该次就诊的病历已经归档!";
                return RETURN_VALUE_FAILURE;
            }
            return shRet;
        }

        /// <summary>
        /// 撤消一次就诊的病历归档,尚未归档时失败
        /// </summary>
        public static short RollbackDocument(string szPatientID, string szVisitID, DateTime dtVisitTime, string szVisitType,
            string szUserID, string szUserName, ref string szErrorInfo)
        {
            int nAffected = 0;
            // Deleting the archive row is all that is needed, because every archive check in this
            // class looks only at archived_visits.
            short shRet = ExecuteSql("DELETE FROM archived_visits WHERE patient_id = @patient_id AND visit_id = @visit_id"
                + " AND visit_type = @visit_type", ref nAffected,
                Param("patient_id", szPatientID), Param("visit_id", szVisitID), Param("visit_type", szVisitType));
            // No row deleted means the visit was not archived.
            if (shRet == RETURN_VALUE_SUCCESS && nAffected == 0)
            {
                szErrorInfo = "该次就诊的病历尚未归档!";
                return RETURN_VALUE_FAILURE;
            }
            return shRet;
        }
    }
}
