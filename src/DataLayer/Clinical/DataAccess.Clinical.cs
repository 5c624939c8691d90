/*
 * Reads a patient's lab tests, exams, orders, outpatient prescriptions and vital signs from
 * PostgreSQL. It also reads and writes per-user import formats and reads per-document-type element
 * binding settings. Every query goes through QueryClinical, which hands each row to a lambda that
 * fills a local list or value, and which turns a successful query with no rows into
 * RETURN_VALUE_NOT_FOUND. The list getters always replace the caller's list, with an empty one
 * when nothing matched or the query failed; GetImportConfigMaxNo and ExecuteBindQuery write their
 * output only on success. Writes go through ExecuteSql, and ExecuteImportConfig supplies the
 * shared parameter set for the import_config insert and update.
 */
using System;
using System.Collections.Generic;
using Npgsql;

namespace JalleRix.DataLayer
{
    /// <summary>
    /// 检验、检查、医嘱、处方、体征数据,导入格式与元素绑定配置的数据访问(列表没有记录时返回RETURN_VALUE_NOT_FOUND)
    /// </summary>
    public static partial class DataAccess
    {
        /// <summary>
        /// The column order here fixes the reader indexes in QueryLabTests, with test_id at 0 and
        /// report_doctor at 6, so a column added or moved here must be matched there.
        /// </summary>
        private const string LAB_TEST_FIELDS = "SELECT test_id, subject, specimen, request_time, request_doctor, report_time, report_doctor FROM lab_test_master";
        /// <summary>
        /// QueryExams reads these columns by position, exam_id at 0 through report_doctor at 5;
        /// unlike the lab columns there is no specimen, so the indexes differ by one after subject.
        /// </summary>
        private const string EXAM_FIELDS = "SELECT exam_id, subject, request_time, request_doctor, report_time, report_doctor FROM exam_master";
        private const string IMPORT_CONFIG_KEY = " WHERE user_id = @user AND import_type = @type";

        /// <summary>
        /// 获取住院就诊的检验列表
        /// </summary>
        public static short GetInpLabTestList(string szPatientID, string szVisitID, ref List<LabTestInfo> lstLabTests)
        {
            // Inpatient tests are matched by visit ID; test_id breaks ties between tests requested
            // at the same time so the order is stable.
            return QueryLabTests(LAB_TEST_FIELDS + " WHERE patient_id = @patient AND visit_id = @visit AND visit_type = 'IP' ORDER BY request_time, test_id",
                ref lstLabTests, Param("patient", szPatientID), Param("visit", szVisitID));
        }

        /// <summary>
        /// 获取门诊就诊时间至下次就诊时间之间申请的门诊检验列表
        /// </summary>
        public static short GetClinicLabTestList(string szPatientID, DateTime dtVisitTime, DateTime dtNextVisitTime, ref List<LabTestInfo> lstLabTests)
        {
            // Outpatient tests have no visit ID to match, so they are picked by request time in a
            // half-open range. With a visit at 09:00 and the next at 10:00, a test requested at
            // 10:00 belongs to the next visit, not this one.
            return QueryLabTests(LAB_TEST_FIELDS + " WHERE patient_id = @patient AND visit_type = 'OP'"
                + " AND request_time >= @begin AND request_time < @end ORDER BY request_time, test_id",
                ref lstLabTests, Param("patient", szPatientID),
                Param("begin", dtVisitTime), Param("end", dtNextVisitTime));
        }

        /// <summary>
        /// 获取检验单的结果项目
        /// </summary>
        public static short GetTestResultList(string szTestID, ref List<TestResultInfo> lstTestResults)
        {
            // The row lambda fills this list, and it is assigned to the output even when the query
            // fails or finds nothing, so the caller gets an empty list rather than null.
            List<TestResultInfo> lstResult = new List<TestResultInfo>();
            // Every column is read with GetString or GetInt32 without a null check, so these
            // columns must hold non-NULL values for each row read.
            short shRet = QueryClinical("SELECT item_no, item_name, item_result, item_units, abnormal_indicator, item_refer"
                + " FROM lab_result WHERE test_id = @test ORDER BY item_no",
                reader => lstResult.Add(new TestResultInfo
                {
                    ItemNo = reader.GetInt32(0),
                    ItemName = reader.GetString(1),
                    ItemResult = reader.GetString(2),
                    ItemUnits = reader.GetString(3),
                    AbnormalIndecator = reader.GetString(4),
                    ItemRefer = reader.GetString(5)
                }), Param("test", szTestID));
            lstTestResults = lstResult;
            return shRet;
        }

        /// <summary>
        /// 获取住院就诊的检查列表
        /// </summary>
        public static short GetInpExamList(string szPatientID, string szVisitID, out List<ExamInfo> lstExams)
        {
            // Same visit match and tie-break as the inpatient lab list, read through QueryExams
            // into an out list that is always assigned.
            return QueryExams(EXAM_FIELDS + " WHERE patient_id = @patient AND visit_id = @visit AND visit_type = 'IP' ORDER BY request_time, exam_id",
                out lstExams, Param("patient", szPatientID), Param("visit", szVisitID));
        }

        /// <summary>
        /// 获取门诊就诊时间至下次就诊时间之间申请的门诊检查列表
        /// </summary>
        public static short GetClinicExamList(string szPatientID, DateTime dtVisitTime, DateTime dtNextVisitTime, out List<ExamInfo> lstExams)
        {
            // Same half-open request-time window as GetClinicLabTestList, so an exam requested
            // exactly at the next visit time is left to that visit.
            return QueryExams(EXAM_FIELDS + " WHERE patient_id = @patient AND visit_type = 'OP'"
                + " AND request_time >= @begin AND request_time < @end ORDER BY request_time, exam_id",
                out lstExams, Param("patient", szPatientID),
                Param("begin", dtVisitTime), Param("end", dtNextVisitTime));
        }

        /// <summary>
        /// 获取检查报告正文
        /// </summary>
        public static short GetExamResultInfo(string szExamID, out ExamResultInfo examResultInfo)
        {
            // This stays null when no report row exists, and that null is what the caller receives
            // along with RETURN_VALUE_NOT_FOUND. If several rows matched, each would overwrite it
            // and the last one read would be returned.
            ExamResultInfo result = null;
            short shRet = QueryClinical("SELECT parameters, description, impression, recommendation FROM exam_report WHERE exam_id = @exam",
                reader => result = new ExamResultInfo
                {
                    Parameters = reader.GetString(0),
                    Discription = reader.GetString(1),
                    Impression = reader.GetString(2),
                    Recommendation = reader.GetString(3)
                }, Param("exam", szExamID));
            examResultInfo = result;
            return shRet;
        }

        /// <summary>
        /// 获取住院就诊的医嘱,按医嘱号和子序号排列
        /// </summary>
        public static short GetInpOrderList(string szPatientID, string szVisitID, ref List<MedOrderInfo> lstOrders)
        {
            // Rows are sorted by enter_time first; order_no and order_sub_no only break ties
            // between orders entered at the same time.
            List<MedOrderInfo> lstResult = new List<MedOrderInfo>();
            short shRet = QueryClinical("SELECT order_no, order_sub_no, order_class, order_text, repeat_indicator, drug_billing_attr,"
                + " dosage, dosage_units, administration, frequency, freq_detail, enter_time, stop_time, doctor, nurse, order_status"
                + " FROM orders WHERE patient_id = @patient AND visit_id = @visit ORDER BY enter_time, order_no, order_sub_no",
                reader =>
                {
                    MedOrderInfo order = new MedOrderInfo();
                    // Order and sub-order numbers are integers in the table but held as text on
                    // MedOrderInfo, so 12 becomes "12".
                    order.OrderNO = reader.GetInt32(0).ToString();
                    order.OrderSubNO = reader.GetInt32(1).ToString();
                    order.OrderClass = reader.GetString(2);
                    order.OrderText = reader.GetString(3);
                    order.IsRepeat = reader.GetBoolean(4);
                    order.DrugBillingAttr = reader.GetString(5);
                    order.Dosage = reader.GetString(6);
                    order.DosageUnits = reader.GetString(7);
                    order.Administration = reader.GetString(8);
                    order.Frequency = reader.GetString(9);
                    order.FreqDetail = reader.GetString(10);
                    order.EnterTime = reader.GetDateTime(11);
                    // A NULL stop time is stored as the object's DefaultTime, so callers compare
                    // StopTime against DefaultTime rather than test it for null.
                    order.StopTime = reader.IsDBNull(12) ? order.DefaultTime : reader.GetDateTime(12);
                    order.Doctor = reader.GetString(13);
                    order.Nurse = reader.GetString(14);
                    order.OrderStatus = reader.GetString(15);
                    // IsStartStop is derived, not read: it is true only when the status text is
                    // exactly "3".
                    order.IsStartStop = order.OrderStatus == "3";
                    lstResult.Add(order);
                }, Param("patient", szPatientID), Param("visit", szVisitID));
            lstOrders = lstResult;
            return shRet;
        }

        /// <summary>
        /// 获取病人的门诊处方药品,按处方日期先后排列
        /// </summary>
        public static short GetClinicRxList(string szPatientID, ref List<MedRxInfo> lstRx)
        {
            List<MedRxInfo> lstResult = new List<MedRxInfo>();
            // Within one prescription date, rows follow prescription number and then item number,
            // which keeps each prescription's drugs together.
            short shRet = QueryClinical("SELECT presc_date, drug_name, drug_spec, amount, amount_units, dosage, dosage_units,"
                + " administration, frequency, prescriber FROM clinic_rx WHERE patient_id = @patient ORDER BY presc_date, presc_no, item_no",
                reader => lstResult.Add(new MedRxInfo
                {
                    PrescDate = reader.GetDateTime(0).ToString("yyyy-MM-dd"),
                    DrugName = reader.GetString(1),
                    DrugSpec = reader.GetString(2),
                    Amount = reader.GetString(3),
                    AmountUnits = reader.GetString(4),
                    Dosage = reader.GetString(5),
                    DosageUnits = reader.GetString(6),
                    Administration = reader.GetString(7),
                    Frequency = reader.GetString(8),
                    Prescriber = reader.GetString(9)
                }), Param("patient", szPatientID));
            lstRx = lstResult;
            return shRet;
        }

        /// <summary>
        /// 获取住院就诊的生命体征,按测量时间先后排列
        /// </summary>
        public static short GetVitalSignsList(string szPatientID, string szVisitID, ref List<VitalSignsInfo> lstVitalSigns)
        {
            List<VitalSignsInfo> lstResult = new List<VitalSignsInfo>();
            // item_no orders the readings that share a record_time.
            short shRet = QueryClinical("SELECT record_time, item_name, item_value, item_units FROM vital_signs"
                + " WHERE patient_id = @patient AND visit_id = @visit ORDER BY record_time, item_no",
                reader => lstResult.Add(new VitalSignsInfo
                {
                    RecordDate = reader.GetDateTime(0).Date,
                    TimePoint = reader.GetDateTime(0),
                    ItemName = reader.GetString(1),
                    ItemValue = reader.GetString(2),
                    ItemUnits = reader.GetString(3)
                }), Param("patient", szPatientID), Param("visit", szVisitID));
            lstVitalSigns = lstResult;
            return shRet;
        }

        /// <summary>
        /// 获取用户某一类型的导入格式,按序号排列
        /// </summary>
        public static short GetImportConfigInfo(string szUserID, string szImportType, ref List<ImportConfigInfo> lstConfigInfos)
        {
            List<ImportConfigInfo> lstResult = new List<ImportConfigInfo>();
            // Rows come back in config_no order, the same number that update and delete use to
            // pick one format.
            short shRet = QueryClinical("SELECT user_id, import_type, config_no, config_name, primary_format, second_format FROM import_config"
                + IMPORT_CONFIG_KEY + " ORDER BY config_no",
                reader => lstResult.Add(new ImportConfigInfo
                {
                    UserID = reader.GetString(0),
                    ImportType = reader.GetString(1),
                    ConfigNo = reader.GetInt32(2),
                    ConfigName = reader.GetString(3),
                    PromaryFormat = reader.GetString(4),
                    SecendFormat = reader.GetString(5)
                }), Param("user", szUserID), Param("type", szImportType));
            lstConfigInfos = lstResult;
            return shRet;
        }

        /// <summary>
        /// Inserts a new format with the config number already set on configInfo. A null configInfo
        /// returns RETURN_VALUE_FAILURE without touching the database, and a null name or format is
        /// stored as an empty string.
        /// </summary>
        public static short SaveImportConfigInfo(ImportConfigInfo configInfo)
        {
            return ExecuteImportConfig("INSERT INTO import_config (user_id, import_type, config_no, config_name, primary_format, second_format)"
                + " VALUES (@user, @type, @no, @name, @primary, @second)", configInfo);
        }

        /// <summary>
        /// Changes only the name and the two formats of the row matched by user, import type and
        /// config number; those three key fields cannot be changed here.
        /// </summary>
        public static short UpdateImportConfigInfo(ImportConfigInfo configInfo)
        {
            return ExecuteImportConfig("UPDATE import_config SET config_name = @name, primary_format = @primary, second_format = @second"
                + IMPORT_CONFIG_KEY + " AND config_no = @no", configInfo);
        }

        /// <summary>
        /// Deletes the single format identified by user, import type and config number.
        /// </summary>
        public static short DeleteImportConfigInfo(string szUserID, string szImportType, int nConfigNo)
        {
            return ExecuteSql("DELETE FROM import_config" + IMPORT_CONFIG_KEY + " AND config_no = @no",
                Param("user", szUserID), Param("type", szImportType), Param("no", nConfigNo));
        }

        /// <summary>
        /// 获取用户某一类型导入格式的最大序号,没有时为0
        /// </summary>
        public static short GetImportConfigMaxNo(ref int nMaxConfigNo, string szUserID, string szImportType)
        {
            // This starts at 0, but the caller's value is replaced only on success.
            int nMaxNo = 0;
            // COALESCE turns the MAX of no rows into 0, and an aggregate always yields one row. A
            // user with no formats therefore gets 0 with success rather than
            // RETURN_VALUE_NOT_FOUND.
            short shRet = QueryClinical("SELECT COALESCE(MAX(config_no), 0) FROM import_config" + IMPORT_CONFIG_KEY,
                reader => nMaxNo = reader.GetInt32(0), Param("user", szUserID), Param("type", szImportType));
            if (shRet == RETURN_VALUE_SUCCESS)
            {
                nMaxConfigNo = nMaxNo;
            }
            return shRet;
        }

        /// <summary>
        /// 获取病历类型的元素绑定配置
        /// </summary>
        public static short GetElementBindConfig(string szDocTypeID, ref List<BindConfigInfo> lstBindConfigs)
        {
            List<BindConfigInfo> lstResult = new List<BindConfigInfo>();
            // Rows follow bind_no. PerformAction and the message type are stored as integers, and
            // the message type is cast straight to the MessageType enum.
            short shRet = QueryClinical("SELECT bind_element, bind_source, source_type, sql_condition, perform_action, perform_condition,"
                + " condition_data, message_type, message_data FROM element_bind_config WHERE doc_type_id = @doctype ORDER BY bind_no",
                reader => lstResult.Add(new BindConfigInfo
                {
                    BindElement = reader.GetString(0),
                    BindSource = reader.GetString(1),
                    SourceType = reader.GetString(2),
                    SqlCondition = reader.GetString(3),
                    PerformAction = reader.GetInt32(4),
                    PerformCondition = reader.GetString(5),
                    ConditionData = reader.GetString(6),
                    MessageType = (MessageType)reader.GetInt32(7),
                    MessageData = reader.GetString(8)
                }), Param("doctype", szDocTypeID));
            lstBindConfigs = lstResult;
            return shRet;
        }

        /// <summary>
        /// 执行绑定查询,@patient_id、@visit_id、@visit_type取当前病人和就诊,返回第一行各列的文本
        /// </summary>
        public static short ExecuteBindQuery(string szBindSource, string szSourceType, ref string[] szResultDatas)
        {
            // Only SQL sources are run; any other source type fails at once without a query and
            // leaves szResultDatas unchanged.
            if (szSourceType != "SQL")
            {
                return RETURN_VALUE_FAILURE;
            }
            // The current patient and visit come from the shared SystemParam instance; when either
            // is missing, null is passed for its ID parameter.
            PatientInfo patientInfo = SystemParam.Instance.PatientInfo;
            VisitInfo visitInfo = SystemParam.Instance.VisitInfo;
            string[] szRow = null;
            // szBindSource is the configured SQL text and is run as-is; it may refer to
            // @patient_id, @visit_id and @visit_type, which are bound below.
            short shRet = QueryClinical(szBindSource, reader =>
                {
                    // Only the first row is kept; later rows are still delivered by the query but
                    // ignored here.
                    if (szRow != null)
                    {
                        return;
                    }
                    // The array is sized from the first row's column count, so a SELECT of three
                    // columns gives three strings.
                    szRow = new string[reader.FieldCount];
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // NULL becomes an empty string and any other value becomes its
                        // Convert.ToString text, so every slot is non-null.
                        szRow[i] = reader.IsDBNull(i) ? string.Empty : Convert.ToString(reader.GetValue(i));
                    }
                },
                Param("patient_id", patientInfo == null ? null : patientInfo.ID),
                Param("visit_id", visitInfo == null ? null : visitInfo.ID),
                Param("visit_type", VisitInfo.GetVisitTypeStr(visitInfo)));
            // On RETURN_VALUE_NOT_FOUND or failure, the caller's array is left as it was.
            if (shRet == RETURN_VALUE_SUCCESS)
            {
                szResultDatas = szRow;
            }
            return shRet;
        }

        /// <summary>
        /// This row reader is shared by both lab list queries, and the SQL must select
        /// LAB_TEST_FIELDS so the positional reads line up. A NULL report time becomes the object's
        /// DefaultTime.
        /// </summary>
        private static short QueryLabTests(string szSql, ref List<LabTestInfo> lstLabTests, params NpgsqlParameter[] parameters)
        {
            List<LabTestInfo> lstResult = new List<LabTestInfo>();
            short shRet = QueryClinical(szSql, reader =>
                {
                    LabTestInfo labTest = new LabTestInfo();
                    labTest.TestID = reader.GetString(0);
                    labTest.Subject = reader.GetString(1);
                    labTest.Specimen = reader.GetString(2);
                    labTest.RequestTime = reader.GetDateTime(3);
                    labTest.RequestDoctor = reader.GetString(4);
                    labTest.ReportTime = reader.IsDBNull(5) ? labTest.DefaultTime : reader.GetDateTime(5);
                    labTest.ReportDoctor = reader.GetString(6);
                    lstResult.Add(labTest);
                }, parameters);
            lstLabTests = lstResult;
            return shRet;
        }

        /// <summary>
        /// This is the exam counterpart of QueryLabTests: the SQL must select EXAM_FIELDS, and the
        /// out list is always assigned, empty when nothing matched.
        /// </summary>
        private static short QueryExams(string szSql, out List<ExamInfo> lstExams, params NpgsqlParameter[] parameters)
        {
            List<ExamInfo> lstResult = new List<ExamInfo>();
            short shRet = QueryClinical(szSql, reader =>
                {
                    ExamInfo exam = new ExamInfo();
                    exam.ExamID = reader.GetString(0);
                    exam.Subject = reader.GetString(1);
                    exam.RequestTime = reader.GetDateTime(2);
                    exam.RequestDoctor = reader.GetString(3);
                    exam.ReportTime = reader.IsDBNull(4) ? exam.DefaultTime : reader.GetDateTime(4);
                    exam.ReportDoctor = reader.GetString(5);
                    lstResult.Add(exam);
                }, parameters);
            lstExams = lstResult;
            return shRet;
        }

        /// <summary>
        /// Binds all six import_config parameters from configInfo so the insert and the update
        /// share one mapping; both statements use all six.
        /// </summary>
        private static short ExecuteImportConfig(string szSql, ImportConfigInfo configInfo)
        {
            if (configInfo == null)
            {
                return RETURN_VALUE_FAILURE;
            }
            return ExecuteSql(szSql, Param("user", configInfo.UserID),
                Param("type", configInfo.ImportType),
                Param("no", configInfo.ConfigNo),
                Param("name", configInfo.ConfigName ?? string.Empty),
                Param("primary", configInfo.PromaryFormat ?? string.Empty),
                Param("second", configInfo.SecendFormat ?? string.Empty));
        }

        /// <summary>
        /// 执行查询并逐行读取,没有数据行时返回RETURN_VALUE_NOT_FOUND
        /// </summary>
        private static short QueryClinical(string szSql, Action<NpgsqlDataReader> readRow, params NpgsqlParameter[] parameters)
        {
            // This flag is set inside the per-row callback, so it becomes true once QueryRows has
            // delivered at least one row.
            bool bHasRows = false;
            short shRet = QueryRows(szSql, reader =>
                {
                    bHasRows = true;
                    readRow(reader);
                }, parameters);
            // An empty result is reported as RETURN_VALUE_NOT_FOUND only when the query itself
            // succeeded; failure codes from QueryRows pass through unchanged.
            if (shRet == RETURN_VALUE_SUCCESS && !bHasRows)
            {
                return RETURN_VALUE_NOT_FOUND;
            }
            return shRet;
        }
    }
}
