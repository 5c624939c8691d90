/*
 * Keeps word lists for input suggestions: one system list and any number of per-user lists keyed
 * by an integer type. Each list is a UTF-8 text file with one word per line in a Dicts folder.
 * Lists load lazily and stay cached, and changing UserID drops the user cache so the next lookup
 * rereads that user's files. FindWords serves prefix lookups across the user lists in ascending
 * type order and then the system list. SaveToDictionary validates words, appends the new ones to
 * the user's file and adds them to the cached list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace JalleRix.CtrlsLib.SmartInput
{
    /// <summary>
    /// 智能录入的词库:系统自带词库(只读)和按用户保存的各类词库,都是程序目录下Dicts文件夹中
    /// 每行一个词条的文本文件
    /// </summary>
    public class DictsHandler
    {
        private const string DICTS_FOLDER = "Dicts";
        private const string SYSTEM_DICT_FILE = "SystemDict.txt";

        private string m_szUserID = string.Empty;
        private bool m_bSystemDictEnabled = true;
        private int m_nMaxWordLength = 20;
        /// <summary>
        /// Any of these characters in a word makes SaveToDictionary reject it; SmartInputTip also
        /// treats them as boundaries of the typed text.
        /// </summary>
        private char[] m_filtChars = new char[] {
            ' ', '\t', '\r', '\n', '\u3000', ',', '，', '.', '。', ';', '；', '、', '!', '！', '?', '？', '"', '“', '”' };
        private char[] m_exceptFullWidthChars = new char[] { '（', '）', '：', '～', '％' };

        private List<string> m_lstSystemWords = null;
        private Dictionary<int, List<string>> m_dicUserWords = null;

        /// <summary>
        /// 获取或设置用户词库所属的用户(或科室)代码
        /// </summary>
        public string UserID
        {
            get { return this.m_szUserID; }
            set
            {
                this.m_szUserID = value ?? string.Empty;
                // Dropping the cache here makes GetUserDicts reload for the new user on next use.
                this.m_dicUserWords = null;
            }
        }

        /// <summary>
        /// 获取或设置是否使用系统自带词库
        /// </summary>
        public bool SystemDictEnabled
        {
            get { return this.m_bSystemDictEnabled; }
            set { this.m_bSystemDictEnabled = value; }
        }

        /// <summary>
        /// 获取词条中不允许出现、保存前要去掉的字符
        /// </summary>
        public char[] FiltChars
        {
            get { return this.m_filtChars; }
        }

        /// <summary>
        /// 获取词条的最大长度
        /// </summary>
        public int MaxWordLength
        {
            get { return this.m_nMaxWordLength; }
        }

        /// <summary>
        /// 获取词条统一为半角时保留为全角的字符
        /// </summary>
        public char[] ExceptFullWidthChars
        {
            get { return this.m_exceptFullWidthChars; }
        }

        /// <summary>
        /// 把词条保存到当前用户的某类词库,已有的词条不重复保存
        /// </summary>
        /// <param name="nDictType">词库类型代码</param>
        /// <param name="words">词条</param>
        /// <returns>是否保存成功</returns>
        public bool SaveToDictionary(int nDictType, string[] words)
        {
            if (nDictType < 0 || words == null)
            {
                return false;
            }
            List<string> lstWords = this.GetUserWords(nDictType);
            List<string> lstNewWords = new List<string>();
            foreach (string szWord in words)
            {
                string szText = (szWord == null) ? string.Empty : szWord.Trim();
                // Validation is all or nothing: one empty word, over-long word (more than 20
                // characters) or word with a filtered character makes the whole call return false
                // before anything is written.
                if (szText.Length <= 0 || szText.Length > this.m_nMaxWordLength
                    || szText.IndexOfAny(this.m_filtChars) >= 0)
                {
                    return false;
                }
                // Words already in the list, or already taken earlier in this call, are skipped.
                // Example: with "abc" stored, input {"abc", " abd ", "abd"} appends only "abd".
                if (!lstWords.Contains(szText) && !lstNewWords.Contains(szText))
                {
                    lstNewWords.Add(szText);
                }
            }
            try
            {
                string szFile = this.GetUserDictFile(nDictType);
                // Creates the Dicts folder on the first save; any IO failure returns false and
                // leaves the cached list unchanged.
                Directory.CreateDirectory(Path.GetDirectoryName(szFile));
                File.AppendAllLines(szFile, lstNewWords, Encoding.UTF8);
            }
            catch (Exception)
            {
                return false;
            }
            // The cache is updated only after the append succeeds, so the in-memory list matches
            // the file.
            lstWords.AddRange(lstNewWords);
            return true;
        }

        /// <summary>
        /// 查找以szInput开头且比它长的词条:先用户词库,后系统词库,同一词库中短词在前
        /// </summary>
        internal List<string> FindWords(string szInput, int nMaxCount)
        {
            List<string> lstResult = new List<string>();
            if (string.IsNullOrEmpty(szInput))
            {
                return lstResult;
            }
            // User lists are searched in ascending type order, then the system list. nMaxCount
            // caps the combined result, so later lists only fill the remaining slots.
            Dictionary<int, List<string>> dicUserWords = this.GetUserDicts();
            List<int> lstDictTypes = new List<int>(dicUserWords.Keys);
            lstDictTypes.Sort();
            foreach (int nDictType in lstDictTypes)
            {
                this.FindWords(dicUserWords[nDictType], szInput, lstResult, nMaxCount);
            }
            if (this.m_bSystemDictEnabled)
            {
                this.FindWords(this.GetSystemWords(), szInput, lstResult, nMaxCount);
            }
            return lstResult;
        }

        private void FindWords(List<string> lstWords, string szInput, List<string> lstResult, int nMaxCount)
        {
            List<string> lstFound = new List<string>();
            foreach (string szWord in lstWords)
            {
                // Only strictly longer words match, by ordinal prefix, and words already taken
                // from an earlier list are skipped. Example: input "ab" against "ab", "abcd",
                // "abc", "xab" finds "abcd" and "abc", which are then ordered "abc", "abcd".
                if (szWord.Length > szInput.Length && szWord.StartsWith(szInput, StringComparison.Ordinal)
                    && !lstResult.Contains(szWord) && !lstFound.Contains(szWord))
                {
                    lstFound.Add(szWord);
                }
            }
            // List.Sort is not stable, so words of equal length may not keep their file order.
            lstFound.Sort(delegate(string x, string y) { return x.Length.CompareTo(y.Length); });
            for (int i = 0; i < lstFound.Count && lstResult.Count < nMaxCount; i++)
            {
                lstResult.Add(lstFound[i]);
            }
        }

        private static string GetDictsPath()
        {
            return Path.Combine(JalleRix.Common.GlobalMethods.AppMisc.GetWorkingPath(), DICTS_FOLDER);
        }

        private string GetUserDictFile(int nDictType)
        {
            // Example: type 3 for user "A1" gives UserDict_3_A1.txt.
            return Path.Combine(GetDictsPath(), string.Format("UserDict_{0}_{1}.txt", nDictType, this.m_szUserID));
        }

        /// <summary>
        /// 获取当前用户的各类词库(按类型代码),首次使用时从词库文件加载
        /// </summary>
        private Dictionary<int, List<string>> GetUserDicts()
        {
            if (this.m_dicUserWords != null)
            {
                return this.m_dicUserWords;
            }
            this.m_dicUserWords = new Dictionary<int, List<string>>();
            string szPath = GetDictsPath();
            if (!Directory.Exists(szPath))
            {
                return this.m_dicUserWords;
            }
            string szSuffix = "_" + this.m_szUserID + ".txt";
            foreach (string szFile in Directory.GetFiles(szPath, "UserDict_*.txt"))
            {
                string szName = Path.GetFileName(szFile);
                int nDictType;
                // The type is the text between the 9-character "UserDict_" prefix and the user
                // suffix. Example: for user "A1" the suffix is "_A1.txt" (7 chars), so
                // UserDict_3_A1.txt (17 chars) yields Substring(9, 1) = "3". Names whose middle
                // part is not an integer are skipped.
                if (szName.EndsWith(szSuffix, StringComparison.Ordinal)
                    && int.TryParse(szName.Substring(9, szName.Length - 9 - szSuffix.Length), out nDictType))
                {
                    this.m_dicUserWords[nDictType] = LoadWords(szFile);
                }
            }
            return this.m_dicUserWords;
        }

        private List<string> GetUserWords(int nDictType)
        {
            Dictionary<int, List<string>> dicUserWords = this.GetUserDicts();
            List<string> lstWords;
            if (!dicUserWords.TryGetValue(nDictType, out lstWords))
            {
                // A new type gets an empty list stored in the cache, so words saved to it are
                // found without reloading.
                lstWords = new List<string>();
                dicUserWords[nDictType] = lstWords;
            }
            return lstWords;
        }

        private List<string> GetSystemWords()
        {
            if (this.m_lstSystemWords == null)
            {
                // The list is cached even when the file is missing, so a system file created later
                // is not seen by this instance.
                this.m_lstSystemWords = LoadWords(Path.Combine(GetDictsPath(), SYSTEM_DICT_FILE));
            }
            return this.m_lstSystemWords;
        }

        private static List<string> LoadWords(string szFile)
        {
            List<string> lstWords = new List<string>();
            if (!File.Exists(szFile))
            {
                return lstWords;
            }
            HashSet<string> words = new HashSet<string>();
            foreach (string szLine in File.ReadAllLines(szFile, Encoding.UTF8))
            {
                string szWord = szLine.Trim();
                // Lines are trimmed, blank lines are dropped, and repeated words are kept only at
                // their first position.
                if (szWord.Length > 0 && words.Add(szWord))
                {
                    lstWords.Add(szWord);
                }
            }
            return lstWords;
        }
    }
}
