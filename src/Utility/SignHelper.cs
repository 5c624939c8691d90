/*
 * Signs and checks documents according to the signature flag of their document type. SignDocument
 * looks the type up through DocTypeCache, has a lazily created MedSignture sign the document
 * bytes, and writes the result back into the caller's array through SmdfParser. VerifySign looks
 * the type up through DataAccess instead, reads signature data from the stored document, and hands
 * it to MedSignture.VeritySign. Both methods share the one MedSignture held by the instance, which
 * is normally reached through Instance.
 */
using JalleRix.Common;
using JalleRix.DataLayer;
using JalleRix.MedDoc;
using JalleRix.MedDoc.Document;
using JalleRix.MedDoc.SysCache;
using JalleRix.MedSign;
using JalleRix.PadWrapper.Baodian;
using JalleRix.DataLayer;

namespace JalleRix.MedDoc.Utility
{
    /// <summary>
    /// 签名类
    /// </summary>
    internal class SignHelper
    {
        #region member variable

        /// <summary>
        /// Created by whichever method needs it first and reused by both afterwards.
        /// </summary>
        private MedSignture m_MedSignture;

        private static SignHelper m_instance;

        /// <summary>
        /// Created on first read; the constructor is public, so further instances with their own
        /// MedSignture can also exist.
        /// </summary>
        public static SignHelper Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new SignHelper();
                }
                return m_instance;
            }
        }

        #endregion

        #region construct
        /// <summary>
        /// 构造函数
        /// </summary>
        public SignHelper()
        {

        }
        #endregion

        #region method
        /// <summary>
        /// Returns 2 for null inputs, the cache's code on a failed lookup, 0 when the type needs no
        /// signature, 1 when no signature value comes back, else the result of WriteSignData; the
        /// array is ref so it can be replaced.
        /// </summary>
        public short SignDocument(DocumentInfo szDocument, ref byte[] byteSmdfData)
        {
            if (byteSmdfData == null || szDocument == null)
            {
                return 2;
            }

            short nReturn = 0;
            DocTypeInfo docTypeInfo = null;

            //根据文档类型查询签名类型
            nReturn = DocTypeCache.Instance.GetDocTypeInfo(szDocument.DocTypeID, ref docTypeInfo);
            
            if (nReturn != 0)
            {
                return nReturn;
            }

            // nReturn is 0 here, so an unknown document type counts as success and leaves the data
            // untouched.
            if (docTypeInfo == null)
            {
                return nReturn;
            }

            //如果不需要签名，则退出
            if (docTypeInfo.SignFlag.Trim() == "NS" || docTypeInfo.SignFlag.Trim() == string.Empty)
            {
                return 0;
            }

            SignInfo szSignInfo = null;

            SignInfo szInfo = new SignInfo();
            szInfo.DocumentID = szDocument.DocID;
            szInfo.DocumentName = szDocument.DocTitle;
            szInfo.SignType = docTypeInfo.SignFlag.Trim();

            // The entire document byte array is the data to be signed.
            szInfo.SignData = byteSmdfData;
            szInfo.SignValue = null;

            //获取文档签名
            if(m_MedSignture == null)
            {
                m_MedSignture = new MedSignture();
            }
            nReturn = m_MedSignture.SignDocument(szInfo, ref szSignInfo);
            if (nReturn != 0)
            {
                return nReturn;
            }

            //笔迹签名
            if (szInfo.SignType.Trim() == "TS")
            {
                if (szSignInfo == null)
                {
                    return 0;
                }
            }

            if (szSignInfo == null || szSignInfo.SignValue == null)
            {
                return 1;
            }

            SmdfParser m_SmdfParser = new SmdfParser();

            return m_SmdfParser.WriteSignData(szSignInfo, ref byteSmdfData);
        }

        public short SignDocument(DocumentInfo szDocument, ref string strDocumentData)
        {
            return 0;
        }

        /// <summary>
        /// 签名数据验证
        /// </summary>
        /// <param name="szDocument"></param>
        public void VerifySign(DocumentInfo szDocument)
        {
            // Returns nothing; failures either end silently or show a message box.
            if (szDocument == null)
            {
                return;
            }

            // 根据文档类型判断是否有签名信息
            DocTypeInfo docTypeInfo = null;
            short nReturn = DataAccess.GetDocTypeInfo(szDocument.DocTypeID, ref docTypeInfo);
            if (nReturn != 0)
            {
                return;
            }
            if (docTypeInfo == null)
            {
                return;
            }

            SignInfo szSignInfo = null;

            // 文档类型错误 或 不需要签名
            if (docTypeInfo.SignFlag.Trim() == string.Empty || docTypeInfo.SignFlag.Trim() == "NS")
            {
                szSignInfo = new SignInfo();
                szSignInfo.DocumentID = szDocument.DocID;
                szSignInfo.DocumentName = szDocument.DocTitle;
                szSignInfo.SignType = docTypeInfo.SignFlag.Trim();
                szSignInfo.UserID = string.Empty;
                szSignInfo.UserName = string.Empty;
            }
            else
            {
                byte[] szByteArray = null;
                // Reads the stored document by ID, so the signature checked is that of the saved
                // version.
                nReturn = DataAccess.GetDocByID(szDocument.DocID, ref szByteArray);
                if (nReturn != 0)
                {
                    GlobalMethods.MessageBox.Show("文档数据下载失败!");
                    return;
                }

                // 解析签名内容
                SmdfParser szSmdfParser = new SmdfParser();
                nReturn = szSmdfParser.ParseSignData(szByteArray, ref szSignInfo);
                if (nReturn != 0)
                {
                    GlobalMethods.MessageBox.Show("解析签名信息发生错误!");
                    return;
                }

                // When parsing yields no SignInfo, null is passed on to VeritySign.
                if (szSignInfo != null)
                {
                    szSignInfo.DocumentID = szDocument.DocID;
                    szSignInfo.DocumentName = szDocument.DocTitle;
                }
            }

            if (this.m_MedSignture == null)
            {
                m_MedSignture = new MedSignture();
            }
            m_MedSignture.VeritySign(szSignInfo);

        }

        #endregion
    }
}
