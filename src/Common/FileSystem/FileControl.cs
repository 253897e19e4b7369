/*
 * Deletes every file directly inside a folder and leaves subfolders and their contents in place. A
 * folder that does not exist makes GetFiles throw.
 */
namespace Common.FileSystem
{
    class FileControl
    {
        /// <summary>
        /// 指定フォルダのファイルを全て削除する
        /// </summary>
        /// <param name="folderPath"></param>
        public static void AllFileDelete(string folderPath)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
            foreach (FileInfo file in directoryInfo.GetFiles())
            {
                file.Delete();
            }
        }
    }
}
