// Stand-in for NETCore.Extensions.Excel.Infrastructure (not served): sheet, row and cell of an ExcelStream; rows and cells are get-or-create.
using System;
using NPOI.SS.UserModel;

namespace NETCore.Extensions.Excel.Infrastructure
{
    public interface ISheet
    {
        /// <summary>The row at rowIndex (1 is the first), created if it does not exist yet.</summary>
        IRow CreateRow(uint rowIndex);
        /// <summary>Writes the whole workbook into the stream given to ExcelStream.Create.</summary>
        void SaveChanges();
    }

    public interface IRow
    {
        /// <summary>The cell in column (1 is column A), created if it does not exist yet.</summary>
        ICell CreateCell(int column);
    }

    public interface ICell
    {
        string value { get; set; }
    }

    class Sheet : ISheet
    {
        readonly NPOI.SS.UserModel.ISheet sheet;
        readonly ExcelStream owner;

        public Sheet(NPOI.SS.UserModel.ISheet sheet, ExcelStream owner)
        {
            this.sheet = sheet;
            this.owner = owner;
        }

        public IRow CreateRow(uint rowIndex)
        {
            if (rowIndex < 1)
                throw new ArgumentOutOfRangeException(nameof(rowIndex));
            var index = (int)rowIndex - 1;
            return new Row(sheet.GetRow(index) ?? sheet.CreateRow(index));
        }

        public void SaveChanges()
        {
            owner.Save();
        }
    }

    class Row : IRow
    {
        readonly NPOI.SS.UserModel.IRow row;

        public Row(NPOI.SS.UserModel.IRow row)
        {
            this.row = row;
        }

        public ICell CreateCell(int column)
        {
            if (column < 1)
                throw new ArgumentOutOfRangeException(nameof(column));
            return new Cell(row.GetCell(column - 1) ?? row.CreateCell(column - 1, CellType.String));
        }
    }

    class Cell : ICell
    {
        readonly NPOI.SS.UserModel.ICell cell;

        public Cell(NPOI.SS.UserModel.ICell cell)
        {
            this.cell = cell;
        }

        public string value
        {
            get => cell.CellType == CellType.Blank ? "" : cell.ToString();
            set => cell.SetCellValue(value);
        }
    }
}
