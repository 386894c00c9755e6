using System.IO;
using System.IO.Compression;

namespace POS_FORMS.API
{
    /// <summary>
    /// Unpacks the backup zips the account server returns.
    /// </summary>
    public class FileCompress
    {
        /// <summary>
        /// Extracts every file of the zip into folder, replacing files of the same name; false
        /// when the zip cannot be read or a file cannot be written.
        /// </summary>
        public bool Uncompress(string zipFile, string folder)
        {
            try
            {
                using (var zip = ZipFile.OpenRead(zipFile))
                    foreach (var entry in zip.Entries)
                        entry.ExtractToFile(Path.Combine(folder, entry.FullName), true);
                return true;
            }
            catch (InvalidDataException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}
