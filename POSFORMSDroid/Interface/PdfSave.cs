/*
 * Writes a PdfSharpCore document into the app's personal documents folder, replacing any file of
 * the same name, closes the document and returns the full path, or returns an empty string if any
 * step throws.
 */
using PdfSharpCore.Pdf;
using POS_FORMS.Interface;
using System;
using System.IO;

namespace POS_FORMS.Droid.Interface
{
    public class PdfSave:IPdfSave
    {
        public string Save(PdfDocument doc, string fileName)
        {
            var root = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            try
            {
                string targetPath = Path.Combine(root, fileName);
                if (File.Exists(targetPath))
                {
                    File.Delete(targetPath);
                }
                doc.Save(targetPath);
                doc.Close();
                return targetPath;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
