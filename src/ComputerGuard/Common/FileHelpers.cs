/*
 * File helpers that build paths next to the running executable, read a whole file into memory,
 * overwrite a file, and create missing directories. Both reads copy the file in 1 MiB chunks into
 * a MemoryStream whose capacity is preset to the file length.
 */
using System.Reflection;
using System.IO;

namespace ComputerGuard.Common
{
    public static class FileHelpers
    {
        public static string GetFilePathNextToExe(string fileName, string subDir = null)
        {
            // With subDir "conf" and fileName "a.xml" the result is <exeDir>\conf\a.xml; a null or
            // empty subDir drops the extra level. Path.Combine returns fileName alone when
            // fileName is rooted.
            string dir = GetExeDirectory();
            if (!string.IsNullOrEmpty(subDir))
            {
                dir = Path.Combine(dir, subDir);
            }
            string filePath = Path.Combine(dir, fileName);
            return filePath;
        }

        public static string GetExeDirectory()
        {
            // Uses the entry assembly, so the directory is the one holding the process's startup
            // executable, not this library's.
            string exeFile = Assembly.GetEntryAssembly().Location;
            string exeDir = Path.GetDirectoryName(exeFile);
            return exeDir;
        }

        public static byte[] ReadFileContent(string filePath)
        {
            MemoryStream ms;
            using (FileStream fileSteam = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The capacity comes from the open handle's length, and the int cast limits this
                // to files under 2 GB.
                ms = new MemoryStream((int)fileSteam.Length);
                byte[] buffer = new byte[1048576];
                while (true)
                {
                    // Read may return fewer bytes than asked for; only a return of 0 means end of
                    // file, so the loop keeps reading until then.
                    int len = fileSteam.Read(buffer, 0, buffer.Length);
                    if (len == 0)
                    {
                        break;
                    }
                    ms.Write(buffer, 0, len);
                }
            }
            // GetBuffer returns the stream's internal array without copying it, and that array is
            // as long as the stream's capacity.
            byte[] content = ms.GetBuffer();
            return content;
        }

        public static void WriteFileContent(string filePath, byte[] content)
        {
            // FileMode.Create truncates an existing file or creates a new one, and FileShare.None
            // blocks other opens while it writes. The parent directory must already exist;
            // EnsureParentDirectory creates it.
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fileStream.Write(content, 0, content.Length);
            }
        }

        public static void EnsureDirectory(string dirPath)
        {
            if (Directory.Exists(dirPath))
            {
                return;
            }
            else
            {
                // Directory.CreateDirectory also creates any missing parent directories.
                Directory.CreateDirectory(dirPath);
            }
        }

        public static void EnsureParentDirectory(string filePath)
        {
            string dirPath = Path.GetDirectoryName(filePath);
            EnsureDirectory(dirPath);
        }

        /// <summary>
        /// Reads from the stream's current position to the end. The caller still owns fileStream
        /// and must close it.
        /// </summary>
        public static MemoryStream GetMemStream(FileStream fileStream)
        {
            // read the whole file content into a memory stream
            MemoryStream memstream = new MemoryStream((int)fileStream.Length);
            byte[] buffer = new byte[1024 * 1024];
            while (true)
            {
                int length = fileStream.Read(buffer, 0, buffer.Length);
                if (length == 0)
                {
                    break;
                }
                memstream.Write(buffer, 0, length);
            }
            // Rewinds the copy so the caller reads it from the beginning.
            memstream.Seek(0, SeekOrigin.Begin);
            return memstream;
        }
    }
}
