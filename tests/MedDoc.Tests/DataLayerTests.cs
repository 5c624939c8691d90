/*
 * Tests the database and FTP rules behind saving: version chains, archiving and rollback, record
 * locks and deletion, user rights, and uploading and deleting files. Most steps call DataAccess
 * directly and check its return codes: 0 for success, 1 for a refusal and 2 for an unknown record.
 * The status and rights tests go through TestHost and the helpers of SaveTests to see the
 * control's messages as well. Set IDs and FTP folders are made unique per run. Archive state,
 * logins and files a test changes are put back in finally blocks or at its end.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using JalleRix.DataLayer;
using Xunit;

namespace MedDoc.Tests
{
    /// <summary>
    /// The data rules that saving, revising and deleting rest on, against the seeded database and the FTP server.
    /// </summary>
    public class DataLayerTests
    {
        /// <summary>
        /// DocID is the set ID joined to the version, for example
        /// "P002_OP_MZBL_02_20240603102000123_2" for version 2. All versions of one record
        /// therefore share DocSetID. The modifier is passed in so a version can be credited to
        /// another doctor.
        /// </summary>
        private static MedDocInfo OutPatientRecord(string szSetID, int nVersion, string szModifierID)
        {
            DateTime dtNow = DateTime.Now;
            return new MedDocInfo
            {
                DocID = szSetID + "_" + nVersion, DocSetID = szSetID, DocVersion = nVersion, DocTypeID = "OP_MZBL_02",
                DocTitle = "门诊复诊病历", CreatorID = "D001", CreatorName = "张医生", DocTime = dtNow,
                ModifierID = szModifierID, ModifierName = szModifierID, ModifyTime = dtNow, PatientID = "P002",
                PatientName = "李红", VisitID = "1", VisitTime = new DateTime(2024, 6, 3, 10, 20, 0), VisitType = "OP",
                DeptCode = "0301", DeptName = "内科", RecordTime = dtNow
            };
        }

        /// <summary>
        /// The status codes as these tests use them: "0" free, "1" locked for revision, "2"
        /// deleted. The operator's name is just the ID.
        /// </summary>
        private static DocStatusInfo StatusChange(string szDocID, string szStatus, string szUserID)
        {
            return new DocStatusInfo { DocID = szDocID, DocStatus = szStatus, OperatorID = szUserID, OperatorName = szUserID, OperateTime = DateTime.Now };
        }

        private static string LatestID(string szSetID)
        {
            MedDocInfo docInfo = null;
            // Fails the test unless the lookup returns 0. Otherwise docInfo would stay null.
            Assert.Equal(0, DataAccess.GetLatestDocID(szSetID, ref docInfo));
            return docInfo.DocID;
        }

        private static string[] VisitDocIDs(string szPatientID, string szVisitID, string szVisitType)
        {
            MedDocList docs = null;
            // Lists the DocIDs of one visit, used to see which version of a set the visit list
            // shows.
            Assert.Equal(0, DataAccess.GetDocInfos(szPatientID, szVisitID, szVisitType, DateTime.MinValue, string.Empty, ref docs));
            return docs.Select(d => d.DocID).ToArray();
        }

        [Fact]
        public void VersionChain_RevisionAddsVersionAndArchiveRollback()
        {
            // A millisecond timestamp makes the set unique per run. That way SaveDoc's refusal of
            // a duplicate hits only the deliberate second save.
            string szSetID = "P002_OP_MZBL_02_" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
            MedDocInfo v1 = OutPatientRecord(szSetID, 1, "D001");
            string szError = null;
            try
            {
                Assert.Equal(0, DataAccess.SaveDoc(v1, Encoding.UTF8.GetBytes("v1")));
                Assert.Equal(1, DataAccess.SaveDoc(v1, Encoding.UTF8.GetBytes("again")));
                // the writer's own edit overwrites the version
                v1.DocTitle = "复诊";
                Assert.Equal(0, DataAccess.UpdateDoc(v1.DocID, v1, Encoding.UTF8.GetBytes("v1 edited")));
                Assert.Equal(v1.DocID, LatestID(szSetID));
                // another doctor's revision (locked while revised) adds version 2 and releases the lock
                DocStatusInfo lockInfo = StatusChange(v1.DocID, "1", "D002");
                Assert.Equal(0, DataAccess.SetDocStatusInfo(ref lockInfo));
                MedDocInfo v2 = OutPatientRecord(szSetID, 2, "D002");
                Assert.Equal(0, DataAccess.UpdateDoc(v1.DocID, v2, Encoding.UTF8.GetBytes("v2")));
                Assert.Equal(v2.DocID, LatestID(szSetID));
                Assert.Contains(v2.DocID, VisitDocIDs("P002", "1", "OP"));
                Assert.DoesNotContain(v1.DocID, VisitDocIDs("P002", "1", "OP"));
                byte[] data = null;
                Assert.Equal(0, DataAccess.GetDocByID(v1.DocID, ref data));
                Assert.Equal("v1 edited", Encoding.UTF8.GetString(data));
                string szStatus = null;
                DataAccess.QueryRows("SELECT doc_status FROM med_docs WHERE doc_id = @doc_id", r => szStatus = r.GetString(0),
                    DataAccess.Param("doc_id", v1.DocID));
                Assert.Equal("0", szStatus);

                // archiving needs no record under revision
                lockInfo = StatusChange(v2.DocID, "1", "D001");
                Assert.Equal(0, DataAccess.SetDocStatusInfo(ref lockInfo));
                Assert.Equal(1, DataAccess.ArchiveDocument("P002", "1", v2.VisitTime, "OP", "D001", "张医生", ref szError));
                Assert.Contains("正在修订", szError);
                DocStatusInfo unlockInfo = StatusChange(v2.DocID, "0", "D001");
                Assert.Equal(0, DataAccess.SetDocStatusInfo(ref unlockInfo));
                // an archived visit takes no saves nor revisions, once only; rolled back it takes them again
                Assert.Equal(0, DataAccess.ArchiveDocument("P002", "1", v2.VisitTime, "OP", "D001", "张医生", ref szError));
                // A second archive of the same visit returns 1. While archived, updates, new saves
                // to the visit and new locks are all refused.
                Assert.Equal(1, DataAccess.ArchiveDocument("P002", "1", v2.VisitTime, "OP", "D001", "张医生", ref szError));
                Assert.Equal(1, DataAccess.UpdateDoc(v2.DocID, v2, Encoding.UTF8.GetBytes("blocked")));
                // The "9" suffix gives a new set on the same visit, so this tests a fresh save
                // rather than a duplicate.
                Assert.Equal(1, DataAccess.SaveDoc(OutPatientRecord(szSetID + "9", 1, "D001"), new byte[0]));
                lockInfo = StatusChange(v2.DocID, "1", "D001");
                Assert.Equal(1, DataAccess.SetDocStatusInfo(ref lockInfo));
                Assert.Contains("已归档", lockInfo.StatusDesc);
                Assert.Equal(0, DataAccess.RollbackDocument("P002", "1", v2.VisitTime, "OP", "D001", "张医生", ref szError));
                // Rolling back a visit that is not archived returns 1 with 尚未归档. After the first
                // rollback, v2 takes edits again.
                Assert.Equal(1, DataAccess.RollbackDocument("P002", "1", v2.VisitTime, "OP", "D001", "张医生", ref szError));
                Assert.Contains("尚未归档", szError);
                Assert.Equal(0, DataAccess.UpdateDoc(v2.DocID, v2, Encoding.UTF8.GetBytes("v2 edited")));
            }
            finally
            {
                // The result is ignored because the visit may already be rolled back. This only
                // undoes an archive that a failed assertion left behind.
                DataAccess.RollbackDocument("P002", "1", DateTime.MinValue, "OP", "D001", "张医生", ref szError);
            }
        }

        [Fact]
        public void DocStatus_LockedByAnotherUserAndDeletedRecordsRefused()
        {
            TestHost.Login();
            string szDocID = SaveTests.NewRecord("IP_BCJL_02", "锁定测试。");
            // The new record is saved before it can be locked or revised.
            Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.SaveDocument(false)));
            try
            {
                // another doctor holds the record for revision: this doctor's revision is refused
                DocStatusInfo lockInfo = StatusChange(szDocID, "1", "D003");
                // The holder's name is set so the refusal message can be checked for 正被赵医生.
                lockInfo.OperatorName = "赵医生";
                Assert.Equal(0, DataAccess.SetDocStatusInfo(ref lockInfo));
                TestHost.Messages.Clear();
                SaveTests.ClickFileMenu("mnuEditDoc");
                Assert.Contains(TestHost.Messages, m => m.Contains("正被赵医生"));
                // The first two columns of DocRow are taken as status and holder. They still show
                // "1" and D003, and the form stays Opened rather than editable.
                Assert.Equal(new[] { "1", "D003" }, SaveTests.DocRow(szDocID).Take(2).ToArray());
                Assert.Equal(JalleRix.DataLayer.DocumentState.Opened, TestHost.Run(() => TestHost.Ctrl.ActiveDocument.Document.DocState));
                // the holder may lock again; once unlocked the record is free
                Assert.Equal(0, DataAccess.SetDocStatusInfo(ref lockInfo));
                DocStatusInfo unlockInfo = StatusChange(szDocID, "0", "D003");
                Assert.Equal(0, DataAccess.SetDocStatusInfo(ref unlockInfo));
                SaveTests.ClickFileMenu("mnuEditDoc");
                // Once D003 unlocks it, revising takes the lock for the logged-in D001.
                Assert.Equal(new[] { "1", "D001" }, SaveTests.DocRow(szDocID).Take(2).ToArray());

                // a record deleted meanwhile cannot be saved, locked or listed
                DocStatusInfo deleteInfo = StatusChange(szDocID, "2", "D001");
                Assert.Equal(0, DataAccess.SetDocStatusInfo(ref deleteInfo));
                TestHost.Run(() => TestHost.Ctrl.ActiveDocument.MedEditor.InsertString("补充。"));
                TestHost.Messages.Clear();
                // With status "2", the save returns non-zero and 文档保存失败 is shown.
                Assert.NotEqual(0, TestHost.Run(() => TestHost.Ctrl.SaveDocument(false)));
                Assert.Contains(TestHost.Messages, m => m.Contains("文档保存失败"));
                Assert.DoesNotContain(szDocID, VisitDocIDs("P001", "2", "IP"));
                lockInfo = StatusChange(szDocID, "1", "D003");
                Assert.Equal(1, DataAccess.SetDocStatusInfo(ref lockInfo));
                Assert.Contains("已被删除", lockInfo.StatusDesc);
                DocStatusInfo missingInfo = StatusChange(szDocID + "0", "1", "D001");
                // A DocID with "0" appended matches no row, which SetDocStatusInfo reports as 2.
                Assert.Equal(2, DataAccess.SetDocStatusInfo(ref missingInfo));
            }
            finally
            {
                // No is queued for a save question still pending on the changed record, and the
                // default login is run again.
                TestHost.Answer(DialogResult.No);
                TestHost.Login();
                TestHost.Messages.Clear();
            }
        }

        [Fact]
        public void UserRights_UserWithoutRightRefused()
        {
            // D002 holds neither the archive nor the rollback right
            TestHost.Login("D002", "P002", "1");
            TestHost.Messages.Clear();
            Assert.Equal(1, TestHost.Run(() => TestHost.Ctrl.ArchiveDocument()));
            Assert.Equal(1, TestHost.Run(() => TestHost.Ctrl.RollbackDocument()));
            Assert.Contains(TestHost.Messages, m => m.Contains("您没有权限将病历归档!"));
            Assert.Contains(TestHost.Messages, m => m.Contains("您没有权限将病历取消归档!"));
            // Starts at -1 so that a query returning no row fails the check instead of passing as
            // 0.
            long nArchived = -1;
            DataAccess.QueryRows("SELECT COUNT(*) FROM archived_visits WHERE patient_id = 'P002'", r => nArchived = r.GetInt64(0));
            Assert.Equal(0, nArchived);

            // only the writer deletes; another department's doctor without the edit-all right and a nurse
            // (nursing right) may not revise a doctor's record
            const string DOC_ID = "P001_IP_RYJL_01_20240601090000_1";
            // Each row gives the user, the menu item and the expected refusal. After each refusal,
            // the record's status is still "0" and the form stays Opened.
            foreach (string[] refusal in new[] {
                new[] { "D002", "mnuDeleteDoc", "您不能删除张医生创建的文档!" },
                new[] { "D003", "mnuEditDoc", "您没有权限编辑当前文档!" },
                new[] { "N001", "mnuEditDoc", "您没有权限修订此文档!" } })
            {
                TestHost.Login(refusal[0]);
                TestHost.Messages.Clear();
                Assert.Equal(0, TestHost.Run(() => TestHost.Ctrl.OpenDocument(DOC_ID)));
                SaveTests.ClickFileMenu(refusal[1]);
                Assert.Contains(TestHost.Messages, m => m.Contains(refusal[2]));
                Assert.Equal("0", SaveTests.DocRow(DOC_ID)[0]);
                Assert.Equal(JalleRix.DataLayer.DocumentState.Opened, TestHost.Run(() => TestHost.Ctrl.ActiveDocument.Document.DocState));
            }
            TestHost.Login();
        }

        [Fact]
        public void FtpAccess_UploadThenDeleteOnServer()
        {
            // A unique folder per run. It is removed in finally through the server's root on disk,
            // since the test reads the server's files straight from there.
            string szDir = "rules-" + Guid.NewGuid().ToString("N");
            string szLocal = Path.GetTempFileName();
            File.WriteAllText(szLocal, "病历导出");
            FtpAccess ftp = SystemParam.Instance.GetExFtpAccess();
            try
            {
                // Before OpenConnection, Upload returns false.
                Assert.False(ftp.Upload(szLocal, szDir + "/a.html")); // not connected yet
                Assert.True(ftp.OpenConnection());
                // One call creates the nested folders.
                Assert.True(ftp.CreateDirectory(szDir + "/P001/2"));
                Assert.True(ftp.Upload(szLocal, szDir + "/P001/2/a.html"));
                Assert.True(ftp.ResExists(szDir + "/P001/2/a.html", false));
                // Reading the file from the server's root shows the content arrived unchanged.
                Assert.Equal("病历导出", File.ReadAllText(Path.Combine(SaveTests.FTP_ROOT, szDir, "P001", "2", "a.html")));
                Assert.True(ftp.DeleteFile(szDir + "/P001/2/a.html"));
                Assert.False(ftp.ResExists(szDir + "/P001/2/a.html", false));
                Assert.False(File.Exists(Path.Combine(SaveTests.FTP_ROOT, szDir, "P001", "2", "a.html")));
                // Deleting a file that is already gone returns false, and so does uploading a
                // local file that does not exist.
                Assert.False(ftp.DeleteFile(szDir + "/P001/2/a.html"));
                Assert.False(ftp.Upload(szLocal + ".missing", szDir + "/P001/2/b.html"));
                ftp.CloseConnection();
            }
            finally
            {
                File.Delete(szLocal);
                if (Directory.Exists(Path.Combine(SaveTests.FTP_ROOT, szDir)))
                {
                    Directory.Delete(Path.Combine(SaveTests.FTP_ROOT, szDir), true);
                }
            }
        }
    }
}
