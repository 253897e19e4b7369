/*
 * An extension method that cuts a string at the first occurrence of a marker, dropping the marker
 * and everything after it. For example, "a.b.c".RemoveRight(".") gives "a". An absent marker
 * returns the string unchanged, and an empty marker gives "".
 */
namespace Common.Text
{
    static class StringEdit
    {
        /// <summary>
        /// 特定の文字から右を削除する
        /// </summary>
        /// <param name="str"></param>
        /// <param name="removeStr"></param>
        /// <returns></returns>
        public static string RemoveRight(this string str, string removeStr)
        {
            int targetIndex = str.IndexOf(removeStr);
            if (targetIndex < 0)
            {
                return str;
            }
            else
            {
                return str.Substring(0, targetIndex);
            }
        }

    }
}
