// Stand-in for the signing device behind JalleRix.MedSign.MedSignture, which cannot be had here:
// a plain local signer that signs the given data with an HMAC-SHA256 under a key kept in a local
// file (created on first use) and verifies such a signature; changed data fails the check.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using JalleRix.Common;
using JalleRix.DataLayer;

namespace JalleRix.MedSign
{
    public class MedSignture
    {
        private const string KEY_FILE = "MedSign.key";

        /// <summary>
        /// 对签名信息中的数据签名
        /// </summary>
        /// <param name="signInfo">待签名信息</param>
        /// <param name="result">签名结果</param>
        /// <returns>0成功,1失败,2参数无效</returns>
        public short SignDocument(SignInfo signInfo, ref SignInfo result)
        {
            if (signInfo == null || signInfo.SignData == null)
                return 2;
            byte[] key = GetKey();
            if (key == null)
                return 1;
            UserInfo userInfo = SystemParam.Instance.UserInfo;
            result = new SignInfo();
            result.DocumentID = signInfo.DocumentID;
            result.DocumentName = signInfo.DocumentName;
            result.SignType = signInfo.SignType;
            result.SignData = signInfo.SignData;
            result.UserID = userInfo == null ? string.Empty : userInfo.ID;
            result.UserName = userInfo == null ? string.Empty : userInfo.Name;
            result.SignTime = DateTime.Now;
            result.SignValue = ComputeSign(key, result.SignData);
            return 0;
        }

        /// <summary>
        /// 验证签名并显示结果
        /// </summary>
        /// <returns>0签名有效,1签名无效,2无签名</returns>
        public short VeritySign(SignInfo signInfo)
        {
            if (signInfo == null || signInfo.SignData == null || string.IsNullOrEmpty(signInfo.SignValue))
            {
                GlobalMethods.MessageBox.Show("当前病历没有签名信息!", MessageBoxIcon.Information);
                return 2;
            }
            byte[] key = GetKey();
            if (key != null && ComputeSign(key, signInfo.SignData) == signInfo.SignValue)
            {
                GlobalMethods.MessageBox.Show(string.Format("病历“{0}”签名有效,签名人:{1}",
                    signInfo.DocumentName, signInfo.UserName), MessageBoxIcon.Information);
                return 0;
            }
            GlobalMethods.MessageBox.Show(string.Format("病历“{0}”签名无效,病历内容在签名后已被修改!",
                signInfo.DocumentName), MessageBoxIcon.Warning);
            return 1;
        }

        private static string ComputeSign(byte[] key, byte[] data)
        {
            using (HMACSHA256 hmac = new HMACSHA256(key))
            {
                return Convert.ToBase64String(hmac.ComputeHash(data));
            }
        }

        /// <summary>
        /// 读取本地密钥,不存在时生成
        /// </summary>
        private static byte[] GetKey()
        {
            string szFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, KEY_FILE);
            try
            {
                if (File.Exists(szFile))
                    return File.ReadAllBytes(szFile);
                byte[] key = new byte[32];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(key);
                }
                File.WriteAllBytes(szFile, key);
                return key;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
