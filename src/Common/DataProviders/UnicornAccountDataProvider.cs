using System;
using System.IO;
using System.Xml.Serialization;
using LANDETRO.FaxMaker.Common.Entities;

namespace LANDETRO.FaxMaker.Common.DataProviders
{
    /// <summary>
    ///     Saves the LANDETRO account data in the machine-wide application data folder
    /// </summary>
    public class UnicornAccountDataProvider
    {
        public static string FilePath
        {
            get
            {
                // This is a machine-wide folder, so every user of the machine reads and replaces
                // this one file.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "LANDETRO", "FaxMaker", "UnicornAccount.xml");
            }
        }

        /// <summary>
        ///     Replaces the saved account data with the given one
        /// </summary>
        /// <param name="data">The account data to save</param>
        public void Set(UnicornAccountData data)
        {
            // This does nothing when the folder exists. Without it, File.Create fails on a first
            // install.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));

            // File.Create empties an existing file, so the old data is replaced whole, never
            // merged.
            using (var stream = File.Create(FilePath))
            {
                // The data holds the account password: on Unix only the file's owner may read it
                if (!OperatingSystem.IsWindows())
                    File.SetUnixFileMode(FilePath, UnixFileMode.UserRead | UnixFileMode.UserWrite);

                new XmlSerializer(typeof(UnicornAccountData)).Serialize(stream, data);
            }
        }
    }
}
