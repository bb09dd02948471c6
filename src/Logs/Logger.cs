/*
 * Writes timestamped lines to a daily-named text file and can package the log folder into a
 * password-protected zip. SetLogFilePath must run first: until it stores a non-empty folder,
 * WriteLog and OpenLogDirectory do nothing and SaveLogZipDirectory returns false. WriteLog goes
 * through one shared lock and swallows every error, so a logging call does not throw into its
 * caller. Zipping copies the folder into a timestamped temp folder, adds the copies to the archive
 * and saves it, and removes the temp folder after saving or after a failure.
 */
using ScribeAssistEntitlementManagement.Utilities;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;


namespace ScribeAssistEntitlementManagement.Logs
{
    public static class Logger
    {
        private static string outputDirPath;
        /// <summary>
        /// Computed once in SetLogFilePath, so a process running past midnight keeps appending to
        /// the file named for the day the path was set.
        /// </summary>
        private static string outputFullPath;
        private static object lockObject = new object();

        public static void SetLogFilePath(string strPath)
        {
            // A null or empty path leaves any earlier settings untouched, so logging stays off if
            // it was never set.
            if (string.IsNullOrEmpty(strPath))
            {
                return;
            }

            // Directoryの存在チェック
            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }
            outputDirPath = strPath;
            outputFullPath = $"{strPath}\\AppLog_{DateTime.Now.ToString("yyyyMMdd")}.txt";
        }

        public static void WriteLog(string strMessage)
        {
            if (string.IsNullOrEmpty(outputFullPath))
            {
                return;
            }

            try
            {
                lock (lockObject)
                {
                    // Reopens the file in append mode for each line and writes UTF-16 text;
                    // disposing closes it before the lock is released.
                    using (var sw = new StreamWriter(outputFullPath, true, Encoding.Unicode))
                    {
                        sw.WriteLine($"{ DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") } | {strMessage}");
                    }
                }
            }
            catch (Exception)
            {
                // Nothing
            }
        }

        /// <summary>
        /// Logs the exception's full text, including type, message, inner exceptions and stack
        /// trace; the exception must not be null.
        /// </summary>
        public static void WriteErrorLog(Exception exception)
        {
            WriteLog(exception.ToString());
        }

        public static void OpenLogDirectory()
        {
            if (string.IsNullOrEmpty(outputDirPath))
            {
                return;
            }
            try
            {
                // Blocks the calling thread until the launched Explorer process exits; a failure
                // to start it is ignored.
                Process.Start("EXPLORER.EXE", outputDirPath).WaitForExit();
            }
            catch (Exception)
            {
                // Nothing
            }
        }

        /// <summary>
        /// ログをzipファイルに保存するメソッド。
        /// </summary>
        /// <returns> true ファイルの保存に成功 false ファイルの保存に失敗</returns>
        /// <exception cref="IOException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public static bool SaveLogZipDirectory()
        {
            if (string.IsNullOrEmpty(outputDirPath))
            {
                return false;
            }

            string fileName = $"AppLog_{DateTime.Now.ToString("yyyyMMdd")}.zip";
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();

            sfd.FileName = fileName;

            sfd.Filter =
        "圧縮ファイル(*.zip)|*.zip|すべてのファイル(*.*)|*.*";
            // FilterIndex is one-based, so 2 preselects the all-files filter rather than the zip
            // filter.
            sfd.FilterIndex = 2;
            sfd.Title = "保存先のファイルを選択してください";
            sfd.RestoreDirectory = true;
            sfd.OverwritePrompt = true;
            sfd.CheckPathExists = true;

            if (sfd.ShowDialog() == true)
            {
                System.Console.WriteLine(sfd.FileName);
                // The temp folder sits directly in the system temp path, named by the current time
                // to the second; CopyFolder clears it if it already exists.
                string startTempPath = Path.GetTempPath() + System.DateTime.Now.ToString("yyyyMMddHHmmss");
                try
                {
                    string startPath = outputDirPath;
                    string zipPath = sfd.FileName;

                    CreateFromDirectory(startPath, startTempPath, zipPath);
                    // Deletion runs only after CreateFromDirectory has saved the archive, because
                    // the archive reads the temp copies when it is saved.
                    DeleteFolder(startTempPath);
                }
                catch (Exception e)
                {
                    CommonUtility.ExceptionProcessor(e, false);
                    DeleteFolder(startTempPath);
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 指定したパスのログファイルをzipに圧縮して指定したパスに保存するメソッド。
        /// </summary>
        /// <param name="startPath"> ログファイルパス </param>
        /// <param name="startTempPath"> 一時ファイル保存場所 </param>
        /// <param name="zipPath"> zipファイル保存パス </param>
        private static void CreateFromDirectory(string startPath, string startTempPath, string zipPath)
        {
            // Entry names are encoded as Shift_JIS, so Japanese file names are stored in that code
            // page; password and compression are set before CopyFolder adds any entry.
            using (var zip = new Ionic.Zip.ZipFile(Encoding.GetEncoding("shift_jis")))
            {
                zip.Password = Secret.ScribeAssistSecret.LOG_ZIP_PW;
                zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
                CopyFolder(startPath, startTempPath, zip);
                zip.Save(zipPath);
            }
        }

        /// <summary>
        /// 指定したパスのファイルを削除するメソッド。
        /// </summary>
        /// <param name="path"></param>
        private static void DeleteFolder(string path)
        {
            // A missing folder simply returns, so this can run on the temp path even when a
            // failure came before it was created.
            if (!Directory.Exists(path))
            {
                return;
            }

            // Contents are removed depth-first because Directory.Delete without the recursive flag
            // fails on a non-empty folder.
            foreach (string d in Directory.GetDirectories(path))
            {
                DeleteFolder(d);
            }
            foreach (string f in Directory.GetFiles(path))
            {
                File.Delete(f);
            }
            Directory.Delete(path);
        }

        /// <summary>
        /// 指定したパスのフォルダを別の場所にコピーしてzip形式にするメソッド
        /// </summary>
        /// <param name="startPath"> ログファイルパス </param>
        /// <param name="startTempPath"> 一時保存場所 </param>
        /// <param name="zip"> zipファイル </param>
        private static void CopyFolder(string startPath, string startTempPath, Ionic.Zip.ZipFile zip)
        {
            if (Directory.Exists(startTempPath))
            {
                DeleteFolder(startTempPath);
            }
            Directory.CreateDirectory(startTempPath);
            if (Directory.Exists(startTempPath))
            {
                // The entry folder is the last segment of the source path with any extension
                // removed: a folder named App gives App, and one named App.old also gives App.
                string entryname = Path.GetFileNameWithoutExtension(startPath);
                if (entryname.StartsWith(@"\"))
                {
                    entryname = entryname.Substring(1);
                }
                // An empty name, as from a path ending in a separator, adds no folder entry, and
                // the files then go to the archive root.
                if (0 < entryname.Length)
                {
                    zip.AddDirectory(startTempPath, entryname);
                }
                foreach (string d2 in Directory.GetDirectories(startPath))
                {
                    var dirName = Path.GetFileName(d2);
                    // Each subfolder recurses with only its own name as entry folder, so nested
                    // folders appear at the top level of the archive rather than under their
                    // parent.
                    CopyFolder(startPath + "\\" + dirName, startTempPath + "\\" + dirName, zip);
                }
                foreach (string f in Directory.GetFiles(startPath))
                {
                    var fileName = Path.GetFileName(f);
                    // Each file is copied into the temp folder first, and the copy, not the live
                    // log file, is what gets added to the archive.
                    File.Copy(startPath + "\\" + fileName, startTempPath + "\\" + fileName);
                    String sourceFilePath = startTempPath + "\\" + fileName;
                    zip.AddFile(sourceFilePath, entryname);
                }

            }
        }
    }
}
