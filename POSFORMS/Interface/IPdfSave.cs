using PdfSharpCore.Pdf;

namespace POS_FORMS.Interface
{
    /// <summary>
    /// Saves a PDF under the given file name; returns its path, or an empty string on failure.
    /// </summary>
    public interface IPdfSave
    {
        string Save(PdfDocument doc, string fileName);
    }
}
