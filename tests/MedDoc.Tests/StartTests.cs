using System.Collections.Generic;
using System.Linq;
using JalleRix.DataLayer;
using Xunit;

namespace MedDoc.Tests
{
    public class StartTests
    {
        [Fact]
        public void Job01_StartAndLogin_RefusedByLicence()
        {
            TestHost.Messages.Clear();
            short nRet = TestHost.Run(() =>
            {
                UserInfo userInfo = null;
                PatientInfo patientInfo = null;
                List<VisitInfo> visits = null;
                DataAccess.GetUserInfo("D001", ref userInfo);
                DataAccess.GetPatientInfo("P001", ref patientInfo);
                DataAccess.GetPatVisitList("P001", out visits);
                SystemParam.Instance.UserInfo = null;
                return TestHost.Ctrl.SetSysBaseInfo(userInfo, patientInfo, visits.First(v => v.ID == "2"));
            });
            Assert.Equal(1, nRet);
            Assert.False(TestHost.Run(() => TestHost.Ctrl.Enabled));
            Assert.Null(SystemParam.Instance.UserInfo);
            Assert.Contains(TestHost.Messages, m => m.Contains("未经授权许可"));
        }
    }
}
