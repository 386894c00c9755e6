// Stand-in for NETCore.Extensions.Excel (not served): an .xlsx workbook written into a caller's stream, handed on to NPOI.
using System;
using System.IO;
using NETCore.Extensions.Excel.Infrastructure;
using NPOI.XSSF.UserModel;

namespace NETCore.Extensions.Excel
{
    /// <summary>A workbook bound to a stream. Sheet, row and column numbers count from 1, as in Excel.</summary>
    public class ExcelStream : IDisposable
    {
        XSSFWorkbook workbook;
        Stream stream;

        /// <summary>Starts a new workbook with one empty sheet; SaveChanges writes it into stream.</summary>
        public void Create(Stream stream)
        {
            this.stream = stream;
            workbook = new XSSFWorkbook();
            workbook.CreateSheet("Sheet1");
        }

        /// <summary>The sheet at index; 1 is the first.</summary>
        public ISheet LoadSheet(int index)
        {
            if (workbook == null)
                throw new InvalidOperationException("Create must be called first.");
            if (index < 1 || index > workbook.NumberOfSheets)
                throw new ArgumentOutOfRangeException(nameof(index));
            return new Sheet(workbook.GetSheetAt(index - 1), this);
        }

        /// <summary>Replaces the stream's contents with the workbook and leaves the stream open.</summary>
        internal void Save()
        {
            if (stream.CanSeek)
            {
                stream.SetLength(0);
                stream.Position = 0;
            }
            workbook.Write(stream, true);
            stream.Flush();
        }

        /// <summary>Releases the workbook; the stream stays the caller's.</summary>
        public void Dispose()
        {
            workbook?.Close();
            workbook = null;
        }
    }
}
