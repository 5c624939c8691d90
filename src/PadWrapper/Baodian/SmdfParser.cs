/*
 * Reads and writes the signature group embedded in SMDF document bytes. ParseSignData finds the
 * first group, URI-unescapes its Key=Value fields into a SignInfo, and rebuilds the signed data by
 * cutting the group out. WriteSignData inserts a new group before the last closing brace. So
 * removing the written group gives back the input bytes, as long as the input held no earlier
 * group. Both methods decode with code page 28591 (Latin-1), so each byte maps to one char and
 * string positions are byte positions.
 */
using System;
using System.Globalization;
using System.Text;

using JalleRix.MedSign;

namespace JalleRix.PadWrapper.Baodian
{
    /// <summary>
    /// 病历文档(SMDF)数据解析.签名信息保存在文档数据的"{\*\jrxsign Key=Value;...}"组中,
    /// 值经过URI转义;被签名的数据为去掉该组后的文档数据
    /// </summary>
    public class SmdfParser
    {
        private const string SIGN_GROUP = "{\\*\\jrxsign ";

        /// <summary>
        /// 解析文档数据中的签名信息
        /// </summary>
        /// <param name="byteSmdfData">文档数据</param>
        /// <param name="signInfo">签名信息,文档未签名时为null</param>
        /// <returns>0成功,1数据非法</returns>
        public short ParseSignData(byte[] byteSmdfData, ref SignInfo signInfo)
        {
            // Cleared first so every error return, and the unsigned case, leave the caller with
            // null.
            signInfo = null;
            if (byteSmdfData == null)
                return 1;

            //文档数据为ASCII文本,按Latin1逐字节对应,便于按位置截取原始字节
            Encoding encoding = Encoding.GetEncoding(28591);
            string szSmdfData = encoding.GetString(byteSmdfData);
            int nStart = szSmdfData.IndexOf(SIGN_GROUP, StringComparison.Ordinal);
            // A document with no signature group is not an error: it returns 0 and signInfo stays
            // null.
            if (nStart < 0)
                return 0;
            // The first '}' after the group start closes it. Written values pass through Escape,
            // which turns '}', ';' and '=' into %7D, %3B and %3D, so they cannot end the group or
            // split a field early.
            int nEnd = szSmdfData.IndexOf('}', nStart);
            if (nEnd < 0)
                return 1;

            SignInfo result = new SignInfo();
            // Takes only the field list between the group tag and its brace. For example
            // "{\*\jrxsign UserID=u1;SignType=TS}" gives "UserID=u1;SignType=TS".
            string szFields = szSmdfData.Substring(nStart + SIGN_GROUP.Length, nEnd - nStart - SIGN_GROUP.Length);
            foreach (string szField in szFields.Split(';'))
            {
                int nIndex = szField.IndexOf('=');
                // Skips pieces with no '=' or an empty key, such as the empty piece after the
                // trailing ';'. Unknown keys fall through the switch and are ignored.
                if (nIndex <= 0)
                    continue;
                string szValue = Uri.UnescapeDataString(szField.Substring(nIndex + 1));
                switch (szField.Substring(0, nIndex).Trim())
                {
                    case "UserID":
                        result.UserID = szValue;
                        break;
                    case "UserName":
                        result.UserName = szValue;
                        break;
                    case "SignType":
                        result.SignType = szValue;
                        break;
                    case "SignValue":
                        result.SignValue = szValue;
                        break;
                    case "SignTime":
                        DateTime dtSignTime;
                        // An unreadable time leaves SignTime at default(DateTime) instead of
                        // failing the parse.
                        if (DateTime.TryParse(szValue, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtSignTime))
                            result.SignTime = dtSignTime;
                        break;
                }
            }
            // Removes the whole group, from its opening '{' to its '}' inclusive. Re-encoding with
            // Latin-1 restores the exact remaining bytes.
            result.SignData = encoding.GetBytes(szSmdfData.Remove(nStart, nEnd - nStart + 1));
            signInfo = result;
            return 0;
        }

        /// <summary>
        /// 把签名信息写入文档数据:在数据末尾的"}"前插入签名组,去掉该组即得到被签名的数据
        /// </summary>
        /// <param name="signInfo">签名信息</param>
        /// <param name="byteSmdfData">被签名的文档数据,返回带签名组的数据</param>
        /// <returns>0成功,1数据非法</returns>
        public short WriteSignData(SignInfo signInfo, ref byte[] byteSmdfData)
        {
            if (signInfo == null || byteSmdfData == null)
                return 1;
            Encoding encoding = Encoding.GetEncoding(28591);
            string szSmdfData = encoding.GetString(byteSmdfData);
            // The last '}' closes the outermost document group, so the signature group is placed
            // inside it.
            int nEnd = szSmdfData.LastIndexOf('}');
            if (nEnd < 0)
                return 1;
            // The trailing "}}}" is an escaped brace followed by the closing '}' of the format
            // item. The invariant time text is what ParseSignData's TryParse reads back, to whole
            // seconds.
            string szGroup = string.Format("{0}UserID={1};UserName={2};SignType={3};SignValue={4};SignTime={5}}}",
                SIGN_GROUP, Escape(signInfo.UserID), Escape(signInfo.UserName), Escape(signInfo.SignType),
                Escape(signInfo.SignValue), Escape(signInfo.SignTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
            byteSmdfData = encoding.GetBytes(szSmdfData.Insert(nEnd, szGroup));
            return 0;
        }

        private static string Escape(string szValue)
        {
            // A null property is written as an empty value rather than being left out.
            return Uri.EscapeDataString(szValue ?? string.Empty);
        }
    }
}
