/*
 * Appends lines to a log file. When the name contains the DateTime token, the file also rolls: the
 * active file is the name with the token removed. Once that file passes the size limit, it is
 * renamed with a timestamp in place of the token, and if too many matching files then exist, the
 * oldest is deleted. Settings supplies the token, the file limit, and the size limit in millions
 * of bytes.
 */
using System;
using System.Text;
using System.IO;

namespace Zenvizo.UnifiedLoggingService
{
    static class LogFileWriter
    {
        private static void UpdateRollingLogFile(string fileName, int maxFiles, int maxSize)
        {
            if (!fileName.Contains(Settings.DateTimeToken))
                return;

            var logFileName = fileName.Replace(Settings.DateTimeToken, string.Empty);
            if (File.Exists(logFileName))
            {
                var fileInfo = new FileInfo(logFileName);
                var size = fileInfo.Length;

                // With MaxSize 2, the limit is 2,000,000 bytes, and the file rolls only when it is
                // strictly larger.
                if (size > maxSize * 1000 * 1000)
                {
                    var time = DateTime.Now;
                    // Year, month and day are unpadded, while the hours, minutes and seconds are
                    // padded. A time of 9:05:02 with 45 ms ends in "-090502-45".
                    var timeAppendix = string.Format("{0}{1}{2}-{3}{4}{5}-{6}",
                        time.Year,
                        time.Month,
                        time.Day,
                        time.Hour.ToString().PadLeft(2, '0'),
                        time.Minute.ToString().PadLeft(2, '0'),
                        time.Second.ToString().PadLeft(2, '0'),
                        time.Millisecond);

                    var rollingFileName = fileName.Replace(Settings.DateTimeToken, timeAppendix);
                    // An existing file with the same stamp is deleted first, so the Move does not
                    // fail.
                    if (File.Exists(rollingFileName))
                    {
                        File.Delete(rollingFileName);
                    }
                    File.Move(logFileName, rollingFileName);

                    // The search runs in the log file's own folder (the name is a full path, which
                    // a search pattern cannot be) and counts the active file as well, because an
                    // empty timestamp also matches the wildcard.
                    var fileNames = Directory.GetFiles(Path.GetDirectoryName(fileName), Path.GetFileName(fileName).Replace(Settings.DateTimeToken, "*"), SearchOption.TopDirectoryOnly);
                    if (fileNames.Length > maxFiles)
                    {
                        // At most one file is removed per roll: the one written longest ago, as
                        // the unpadded timestamps do not sort by name.
                        Array.Sort(fileNames, (a, b) => File.GetLastWriteTime(a).CompareTo(File.GetLastWriteTime(b)));
                        File.Delete(fileNames[0]);
                    }
                }
            }
        }

        public static void Write(string fileName, string[] lines)
        {
            string fName = fileName;
            if (fileName.Contains(Settings.DateTimeToken))
            {
                // Rolling happens before the write, so after a roll these lines start a fresh
                // active file.
                UpdateRollingLogFile(fileName, Settings.MaxFiles, Settings.MaxSize);
                fName = fileName.Replace(Settings.DateTimeToken, string.Empty);
            }

            StringBuilder builder = new StringBuilder();

            foreach (var line in lines)
            {
                builder.Append(line);
                builder.Append(Environment.NewLine);
            }
            
            // Append mode creates the file if it is missing. Each call opens and closes the file
            // once.
            using (StreamWriter writer = new StreamWriter(fName, true))
            {
                writer.Write(builder.ToString());
            }
        }

        /// <summary>
        /// These are fixed constants shared by Write and the rolling step: the name token, the
        /// maximum file count, and the size limit.
        /// </summary>
        static class Settings
        {
            public const string DateTimeToken = "{DateTime}";
            public const int MaxFiles = 10;
            public const int MaxSize = 2;
        }

    }
}
