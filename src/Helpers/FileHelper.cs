/*
 * Moves or copies a file into a folder resolved against the file's own directory, replacing any
 * file of the same name there. Each method can also write a text file of the same name plus ".txt"
 * next to the target. A third method lists the entries of a directory created after a given time.
 */
namespace ValsaTor.Helpers
{
    public class FileHelper
    {
        public static void MoveFileToFolder(String file, string subfolder, string message = "")
        {
            String Filename = Path.GetFileName(file);
            String Filepath = Path.GetDirectoryName(file);

            // A relative subfolder is created under the source file's directory when it is
            // missing.
            if (!Directory.Exists(Path.Combine(Filepath, subfolder)))
                Directory.CreateDirectory(Path.Combine(Filepath, subfolder));

            string newfilename = Path.Combine(Filepath, subfolder, Filename);

            // The note file is written before the move and overwrites any earlier note. If the
            // move then fails, the note stays behind.
            if (!string.IsNullOrEmpty(message))
                using (StreamWriter outputFile = new StreamWriter(newfilename + ".txt"))
                {
                    outputFile.WriteLine(message);
                }

            // File.Move fails when the target exists, so an existing target is deleted first.
            if (File.Exists(newfilename))
                File.Delete(newfilename);

            File.Move(file, newfilename);
        }

        public static void CopyFileToFolder(String file, string destinationfolder, string message = "")
        {
            String Filename = Path.GetFileName(file);
            String Filepath = Path.GetDirectoryName(file);

            if (!Directory.Exists(Path.Combine(Filepath, destinationfolder)))
                Directory.CreateDirectory(Path.Combine(Filepath, destinationfolder));

            // Combine discards Filepath when destinationfolder is rooted, so the copy lands in
            // destinationfolder itself; a relative folder resolves under the source directory,
            // as does the existence check above.
            string newfilename = Path.Combine(Filepath, destinationfolder, Filename);

            if (!string.IsNullOrEmpty(message))
                using (StreamWriter outputFile = new StreamWriter(newfilename + ".txt"))
                {
                    outputFile.WriteLine(message);
                }

            if (File.Exists(newfilename))
                File.Delete(newfilename);

            File.Copy(file, newfilename);
        }

        /// <summary>
        /// Returns both files and subdirectories whose local creation time is strictly later than
        /// DtOffset. The result is an empty list when none match.
        /// </summary>
        public static List<FileSystemInfo> GetFilesFromDatetime(DateTime DtOffset, string path)
        {
            return (new DirectoryInfo(path))
                 .GetFileSystemInfos()
                 .Where(fi => fi.CreationTime > DtOffset)
                 .ToList();
        }
    }
}
