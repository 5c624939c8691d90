/*
 * Wraps every PostgreSQL read and write in one static class. Each lookup builds its SQL and passes
 * it to QueryRows or ExecuteSql. Those open a fresh connection from the Database.* config items,
 * run the command, dispose everything, and turn any exception into a logged failure code. The
 * Read* helpers map database NULL to fixed defaults, so row mappers never see DBNull. Lookup
 * methods collect rows into a local result and hand it to the caller's ref or out argument only
 * after the query succeeded. Single-record lookups and GetPatVisitList add the not-found code when
 * nothing came back.
 */
using System;
using System.Collections.Generic;
using Npgsql;
using JalleRix.Common;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 数据库访问(PostgreSQL).方法返回0成功,1失败,2没有查到记录
    /// </summary>
    public static partial class DataAccess
    {
        /// <summary>
        /// Shared return codes for every method here; code 2 is produced only by GetUserInfo,
        /// GetPatientInfo and GetPatVisitList.
        /// </summary>
        public const short RETURN_VALUE_SUCCESS = 0;
        public const short RETURN_VALUE_FAILURE = 1;
        public const short RETURN_VALUE_NOT_FOUND = 2;

        #region 数据库连接与执行
        /// <summary>
        /// 按系统配置文件的Database.*项打开一个数据库连接
        /// </summary>
        internal static NpgsqlConnection OpenConnection()
        {
            // A new connection string is built from configuration on every call; the second
            // argument of each GetConfigData call is the default passed for a missing item.
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
            builder.Host = SystemConfig.GetConfigData("Database.Host", "127.0.0.1");
            builder.Port = SystemConfig.GetConfigData("Database.Port", 5432);
            builder.Database = SystemConfig.GetConfigData("Database.Name", "meddoc");
            builder.Username = SystemConfig.GetConfigData("Database.User", "meddoc");
            builder.Password = SystemConfig.GetConfigData("Database.Password", "meddoc");
            NpgsqlConnection conn = new NpgsqlConnection(builder.ConnectionString);
            // Open throws when the server cannot be reached; QueryRows and ExecuteSql call this
            // inside their try blocks, so that becomes return code 1 rather than an exception.
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 创建参数,null值写为数据库NULL
        /// </summary>
        internal static NpgsqlParameter Param(string szName, object value)
        {
            // ADO.NET only sends SQL NULL for DBNull.Value, so a null C# value is swapped for it
            // here instead of leaving the parameter without a value.
            return new NpgsqlParameter(szName, value ?? DBNull.Value);
        }

        /// <summary>
        /// 执行查询,每读到一行调用一次readRow
        /// </summary>
        internal static short QueryRows(string szSql, Action<NpgsqlDataReader> readRow, params NpgsqlParameter[] parameters)
        {
            // Connecting, executing and every readRow call share this one try, so an exception
            // thrown inside a caller's row mapper is also logged and returned as 1; rows already
            // handed to readRow stay in the caller's buffer, which is why callers publish results
            // only on success.
            try
            {
                using (NpgsqlConnection conn = OpenConnection())
                using (NpgsqlCommand cmd = new NpgsqlCommand(szSql, conn))
                {
                    // Parameter names given through Param carry no @, while the SQL uses @name
                    // placeholders; Npgsql matches the two.
                    cmd.Parameters.AddRange(parameters);
                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                    {
                        // readRow runs once per row, in result order; a query with zero rows never
                        // calls it and still returns success.
                        while (reader.Read())
                        {
                            readRow(reader);
                        }
                    }
                }
                return RETURN_VALUE_SUCCESS;
            }
            catch (Exception ex)
            {
                LogManager.Instance.WriteLog("DataAccess.QueryRows", ex);
                return RETURN_VALUE_FAILURE;
            }
        }

        /// <summary>
        /// 执行更新语句,nAffected返回影响的行数
        /// </summary>
        internal static short ExecuteSql(string szSql, ref int nAffected, params NpgsqlParameter[] parameters)
        {
            try
            {
                using (NpgsqlConnection conn = OpenConnection())
                using (NpgsqlCommand cmd = new NpgsqlCommand(szSql, conn))
                {
                    cmd.Parameters.AddRange(parameters);
                    // nAffected is written only when the statement succeeds; on failure the
                    // caller's value is left as it was.
                    nAffected = cmd.ExecuteNonQuery();
                }
                return RETURN_VALUE_SUCCESS;
            }
            catch (Exception ex)
            {
                LogManager.Instance.WriteLog("DataAccess.ExecuteSql", ex);
                return RETURN_VALUE_FAILURE;
            }
        }

        /// <summary>
        /// 执行更新语句,不关心影响的行数
        /// </summary>
        internal static short ExecuteSql(string szSql, params NpgsqlParameter[] parameters)
        {
            // Placeholder for the overload that reports affected rows; the count is discarded.
            int nAffected = 0;
            return ExecuteSql(szSql, ref nAffected, parameters);
        }

        private static string ReadString(NpgsqlDataReader reader, string szColumn)
        {
            object value = reader[szColumn];
            // Any non-NULL value is turned into text with ToString, so numeric or date columns can
            // be read as strings too.
            return (value == DBNull.Value) ? string.Empty : value.ToString();
        }

        private static DateTime ReadTime(NpgsqlDataReader reader, string szColumn, DateTime dtDefault)
        {
            object value = reader[szColumn];
            // A non-NULL value must already be a DateTime; any other type throws, and QueryRows
            // turns that into code 1.
            return (value == DBNull.Value) ? dtDefault : (DateTime)value;
        }

        private static bool ReadBool(NpgsqlDataReader reader, string szColumn)
        {
            object value = reader[szColumn];
            // NULL reads as false; a non-boolean value throws on the cast.
            return (value != DBNull.Value) && (bool)value;
        }

        private static int ReadInt(NpgsqlDataReader reader, string szColumn)
        {
            object value = reader[szColumn];
            // NULL reads as 0; Convert.ToInt32 accepts other numeric types but throws on values
            // beyond the int range.
            return (value == DBNull.Value) ? 0 : Convert.ToInt32(value);
        }

        private static byte[] ReadBytes(NpgsqlDataReader reader, string szColumn)
        {
            object value = reader[szColumn];
            // NULL yields an empty array, so callers always get a non-null byte array.
            return (value == DBNull.Value) ? new byte[0] : (byte[])value;
        }
        #endregion

        #region 系统选项与用户
        /// <summary>
        /// 读取全部系统选项
        /// </summary>
        internal static short GetSystemOptions(ref Dictionary<string, string> options)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // The indexer assignment means a duplicate option_name keeps the value of the last row
            // read, and a NULL name is stored under the empty-string key.
            short shRet = QueryRows("SELECT option_name, option_value FROM system_options",
                reader => result[ReadString(reader, "option_name")] = ReadString(reader, "option_value"));
            if (shRet == RETURN_VALUE_SUCCESS)
            {
                // On failure options keeps whatever the caller passed, which may be null;
                // DocExConfig.Load checks for exactly that.
                options = result;
            }
            return shRet;
        }

        /// <summary>
        /// 读取用户拥有的权限代码
        /// </summary>
        internal static short GetUserRights(string szUserID, ref List<string> lstRightCodes)
        {
            List<string> result = new List<string>();
            short shRet = QueryRows("SELECT right_code FROM user_rights WHERE user_id = @user_id",
                reader => result.Add(ReadString(reader, "right_code")), Param("user_id", szUserID));
            if (shRet == RETURN_VALUE_SUCCESS)
            {
                // A user with no rights still gets an empty list and code 0, not code 2.
                lstRightCodes = result;
            }
            return shRet;
        }

        /// <summary>
        /// 查询用户信息
        /// </summary>
        public static short GetUserInfo(string szUserID, ref UserInfo userInfo)
        {
            // Stays null when no row matches; if several rows match, each overwrites the previous
            // one and the last row wins.
            UserInfo result = null;
            short shRet = QueryRows("SELECT u.user_id, u.user_name, u.dept_code, d.dept_name, u.user_role, u.user_power"
                + " FROM users u LEFT JOIN dept_dict d ON d.dept_code = u.dept_code WHERE u.user_id = @user_id",
                reader =>
                {
                    result = new UserInfo();
                    result.ID = ReadString(reader, "user_id");
                    result.Name = ReadString(reader, "user_name");
                    result.DeptCode = ReadString(reader, "dept_code");
                    result.DeptName = ReadString(reader, "dept_name");
                    UserRole role = UserRole.Doctor;
                    // When the text does not parse, TryParse sets role to 0, which is Doctor.
                    // Matching ignores case, so "nurse" gives Nurse, and a NULL column read as ""
                    // gives Doctor.
                    Enum.TryParse(ReadString(reader, "user_role"), true, out role);
                    result.Role = role;
                    UserPower power = UserPower.Null;
                    // A failed parse leaves power at 0, UserPower.Null; "doctor", "nurse" and
                    // "expert" all parse to the same value 2.
                    Enum.TryParse(ReadString(reader, "user_power"), true, out power);
                    result.Power = power;
                }, Param("user_id", szUserID));
            if (shRet != RETURN_VALUE_SUCCESS)
            {
                return shRet;
            }
            // userInfo is overwritten with null when no row matched, replacing whatever the caller
            // passed in.
            userInfo = result;
            return (result == null) ? RETURN_VALUE_NOT_FOUND : RETURN_VALUE_SUCCESS;
        }
        #endregion

        #region 病人与就诊
        /// <summary>
        /// Shared SELECT for the visit lookups. The inner join to patients drops visits whose
        /// patient row is missing, while the left join to dept_dict only blanks dept_name. Callers
        /// append their own JOIN, WHERE and ORDER BY after the last join.
        /// </summary>
        private const string VISIT_SELECT = "SELECT v.patient_id, p.patient_name, p.gender, p.birth_time, v.visit_id,"
            + " v.visit_type, v.visit_time, v.dept_code, d.dept_name, v.inp_id, v.bed_code, v.ward_code, v.ward_name,"
            + " v.care_code, v.care_name, v.diagnosis, v.charge_type, v.discharge_time"
            + " FROM visits v JOIN patients p ON p.patient_id = v.patient_id"
            + " LEFT JOIN dept_dict d ON d.dept_code = v.dept_code";

        /// <summary>
        /// Maps only the visit columns; gender, birth_time, charge_type and discharge_time from
        /// VISIT_SELECT are read by GetReferPatList instead.
        /// </summary>
        private static VisitInfo ReadVisitInfo(NpgsqlDataReader reader)
        {
            VisitInfo visitInfo = new VisitInfo();
            visitInfo.PatientID = ReadString(reader, "patient_id");
            visitInfo.PatientName = ReadString(reader, "patient_name");
            visitInfo.ID = ReadString(reader, "visit_id");
            // The comparison is exact and case-sensitive: only "IP" gives VisitType.IP, and every
            // other value, NULL included, becomes OP, so Undefined is never produced here.
            visitInfo.Type = (ReadString(reader, "visit_type") == "IP") ? VisitType.IP : VisitType.OP;
            visitInfo.Time = ReadTime(reader, "visit_time", DateTime.MinValue);
            visitInfo.DeptCode = ReadString(reader, "dept_code");
            visitInfo.DeptName = ReadString(reader, "dept_name");
            visitInfo.InpID = ReadString(reader, "inp_id");
            visitInfo.BedCode = ReadString(reader, "bed_code");
            visitInfo.WardCode = ReadString(reader, "ward_code");
            visitInfo.WardName = ReadString(reader, "ward_name");
            visitInfo.CareCode = ReadString(reader, "care_code");
            visitInfo.CareName = ReadString(reader, "care_name");
            visitInfo.Diagnosis = ReadString(reader, "diagnosis");
            return visitInfo;
        }

        /// <summary>
        /// 查询病人信息
        /// </summary>
        public static short GetPatientInfo(string szPatientID, ref PatientInfo patientInfo)
        {
            PatientInfo result = null;
            // Because of SELECT *, every column named below must exist in patients, or the reader
            // indexer throws and the call returns 1; Department is filled from the work_unit
            // column.
            short shRet = QueryRows("SELECT * FROM patients WHERE patient_id = @patient_id",
                reader =>
                {
                    result = new PatientInfo();
                    result.ID = ReadString(reader, "patient_id");
                    result.Name = ReadString(reader, "patient_name");
                    result.Gender = ReadString(reader, "gender");
                    result.GenderCode = ReadString(reader, "gender_code");
                    result.BirthTime = ReadTime(reader, "birth_time", DateTime.MinValue);
                    result.BirthPlace = ReadString(reader, "birth_place");
                    result.Marital = ReadString(reader, "marital");
                    result.MaritalCode = ReadString(reader, "marital_code");
                    result.FamilyAddr = ReadString(reader, "family_addr");
                    result.Department = ReadString(reader, "work_unit");
                    result.Occupation = ReadString(reader, "occupation");
                    result.OccupationCode = ReadString(reader, "occupation_code");
                    result.RaceCode = ReadString(reader, "race_code");
                    result.RaceName = ReadString(reader, "race_name");
                    result.ConfidCode = ReadString(reader, "confid_code");
                }, Param("patient_id", szPatientID));
            if (shRet != RETURN_VALUE_SUCCESS)
            {
                return shRet;
            }
            patientInfo = result;
            return (result == null) ? RETURN_VALUE_NOT_FOUND : RETURN_VALUE_SUCCESS;
        }

        /// <summary>
        /// 查询病人的历次就诊,按就诊时间先后排列
        /// </summary>
        public static short GetPatVisitList(string szPatientID, out List<VisitInfo> lstVisitInfos)
        {
            List<VisitInfo> result = new List<VisitInfo>();
            short shRet = QueryRows(VISIT_SELECT + " WHERE v.patient_id = @patient_id ORDER BY v.visit_time",
                reader => result.Add(ReadVisitInfo(reader)), Param("patient_id", szPatientID));
            // An out argument must be assigned on every path: it is null after a query failure and
            // the collected list, possibly empty, otherwise.
            lstVisitInfos = (shRet == RETURN_VALUE_SUCCESS) ? result : null;
            if (shRet != RETURN_VALUE_SUCCESS)
            {
                return shRet;
            }
            // An empty history returns code 2 even though lstVisitInfos already holds the empty
            // list.
            return (result.Count == 0) ? RETURN_VALUE_NOT_FOUND : RETURN_VALUE_SUCCESS;
        }

        /// <summary>
        /// 查询科室的在院病人(未出院的住院就诊),按床号排列
        /// </summary>
        public static short GetInPVisitList(string szDeptCode, ref List<VisitInfo> lstVisitInfos)
        {
            List<VisitInfo> result = new List<VisitInfo>();
            // Only inpatient visits with no discharge time are listed, ordered by bed_code as
            // stored and then by patient_id; an empty ward returns 0 with an empty list, unlike
            // GetPatVisitList.
            short shRet = QueryRows(VISIT_SELECT + " WHERE v.dept_code = @dept_code AND v.visit_type = 'IP'"
                + " AND v.discharge_time IS NULL ORDER BY v.bed_code, v.patient_id",
                reader => result.Add(ReadVisitInfo(reader)), Param("dept_code", szDeptCode));
            if (shRet == RETURN_VALUE_SUCCESS)
            {
                lstVisitInfos = result;
            }
            return shRet;
        }

        /// <summary>
        /// 查询用户的参考病人列表
        /// </summary>
        public static short GetReferPatList(string szUserID, ref List<ReferPatInfo> lstReferPats)
        {
            List<ReferPatInfo> result = new List<ReferPatInfo>();
            // The extra join comes before WHERE and matches refer_patients on patient, visit ID
            // and visit type together, newest visit first.
            short shRet = QueryRows(VISIT_SELECT + " JOIN refer_patients r ON r.patient_id = v.patient_id"
                + " AND r.visit_id = v.visit_id AND r.visit_type = v.visit_type"
                + " WHERE r.user_id = @user_id ORDER BY v.visit_time DESC",
                reader =>
                {
                    ReferPatInfo referPat = new ReferPatInfo();
                    referPat.PatientID = ReadString(reader, "patient_id");
                    referPat.PatientName = ReadString(reader, "patient_name");
                    referPat.PatientSex = ReadString(reader, "gender");
                    referPat.BirthTime = ReadTime(reader, "birth_time", DateTime.MinValue);
                    referPat.VisitID = ReadString(reader, "visit_id");
                    referPat.AdmissionTime = ReadTime(reader, "visit_time", DateTime.MinValue);
                    // A visit that has not been discharged reads NULL here and gets
                    // DateTime.MinValue.
                    referPat.DischargeTime = ReadTime(reader, "discharge_time", DateTime.MinValue);
                    referPat.ChargeType = ReadString(reader, "charge_type");
                    referPat.Diagnosis = ReadString(reader, "diagnosis");
                    result.Add(referPat);
                }, Param("user_id", szUserID));
            if (shRet == RETURN_VALUE_SUCCESS)
            {
                lstReferPats = result;
            }
            return shRet;
        }
        #endregion
    }
}
