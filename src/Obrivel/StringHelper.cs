using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Obrivel
{
    /// <summary>
    /// 字串相關的輔助
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// 將內部String Builder物件裡的文字清除
        /// </summary>
        /// <param name="value"></param>
        public static void Clear(this StringBuilder value)
        {
            // Setting Length to zero keeps the builder's buffer; the Capacity line below then asks
            // it to shrink too.
            value.Length = 0;// 比Remove有較好效能
            value.Capacity = 0;
        }

        /// <summary>
        /// 計算字串長度
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int StringLength(this string value)
        {
            // 字串最大長度限制必需以這個為準 
            return System.Text.Encoding.Default.GetBytes(value).Length;
        }

        /// <summary>
        /// 指定字串中所包含指定字串的次數
        /// </summary>
        /// <param name="value">字串</param>
        /// <param name="symbol">欲判斷次數的字串</param>
        /// <returns>所包含的次數，若沒有相符則傳回0</returns>
        public static int ContainsCount(this string value, string symbol)
        {
            int result = 0;

            string other = value.Replace(symbol, String.Empty); // 如果不刪除特定文字，就無法判斷對方發言內容有沒有TAG
            // The number of characters removed divided by the symbol length gives the number of
            // matches; with a two-character symbol found 3 times it returns 3.
            result = (value.Length - other.Length) / symbol.Length; // 先取得標記的長度 

            return result;
        }

        /// <summary>
        /// True if inText contains only Chinese characters, letters or numbers.
        /// </summary>
        /// <param name="inText"></param>
        /// <returns></returns>
        public static bool LegalChineseText(this string inText)
        {
            // Null throws from Regex.IsMatch, and an empty string returns false because + needs at
            // least one character.
            const string c_Strpattern = @"^[一-龥a-zA-Z0-9]+$";
            return System.Text.RegularExpressions.Regex.IsMatch(inText, c_Strpattern);
        }
    }
}
