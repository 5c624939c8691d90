/*
 * Checks that SetSysBaseInfo refuses a login: a helper loads user, patient and visit records from
 * the data layer, clears the current user and passes them to the control, returning its status
 * code. Messages are cleared first so each call's texts are checked on their own, and the
 * control's Enabled flag and SystemParam's user are read afterwards to confirm nothing was
 * accepted.
 */
using System.Collections.Generic;
using System.Linq;
using JalleRix.DataLayer;
using Xunit;

namespace MedDoc.Tests
{
    public class StartTests
    {
        private static short SetSysBaseInfo(string szUserID, string szPatientID, string szVisitID)
        {
            TestHost.Messages.Clear();
            return TestHost.Run(() =>
            {
                UserInfo userInfo = null;
                PatientInfo patientInfo = null;
                List<VisitInfo> visits = null;
                DataAccess.GetUserInfo(szUserID, ref userInfo);
                DataAccess.GetPatientInfo(szPatientID, ref patientInfo);
                DataAccess.GetPatVisitList(szPatientID, out visits);
                // Cleared before the call so a null afterwards shows SetSysBaseInfo stored no
                // user.
                SystemParam.Instance.UserInfo = null;
                // Passes the visit whose ID matches; a null list or no match passes null as the
                // visit.
                return TestHost.Ctrl.SetSysBaseInfo(userInfo, patientInfo,
                    visits == null ? null : visits.FirstOrDefault(v => v.ID == szVisitID));
            });
        }

        [Fact]
        public void Job01_StartAndLogin_RefusedByLicence()
        {
            // A licence refusal returns 1 and leaves the control disabled.
            Assert.Equal(1, SetSysBaseInfo("D001", "P001", "2"));
            Assert.False(TestHost.Run(() => TestHost.Ctrl.Enabled));
            Assert.Null(SystemParam.Instance.UserInfo);
            Assert.Contains(TestHost.Messages, m => m.Contains("未经授权许可"));
        }

        [Fact]
        public void SetSysBaseInfo_RefusesInvalidPatientAndUserWithoutRight()
        {
            Assert.Equal(1, SetSysBaseInfo("D001", "NOBODY", "1"));
            Assert.Contains(TestHost.Messages, m => m.Contains("病人信息无效"));
            // An invalid patient is caught before the licence check produces its message.
            Assert.DoesNotContain(TestHost.Messages, m => m.Contains("未经授权许可"));

            // S001 is a user without the right to use the system, and is refused the same way.
            Assert.Equal(1, SetSysBaseInfo("S001", "P001", "2"));
            Assert.Contains(TestHost.Messages, m => m.Contains("没有权限使用本系统"));
            Assert.Null(SystemParam.Instance.UserInfo);
            Assert.False(TestHost.Run(() => TestHost.Ctrl.Enabled));
        }
    }
}
