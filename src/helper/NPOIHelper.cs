/*
 * Loads an .xls workbook once, in the constructor, and then reads any of its sheets into a
 * DataTable. The workbook is kept in a field between calls, so reads work only after Connect has
 * loaded it. A path not ending in .xls leaves the field null, and every read then throws. One row
 * gives the column names and later rows the values, each placed by matching its sheet column index
 * to a header cell.
 */
using System;

using System.IO;

using System.Data;
using System.Collections.Generic;


namespace ReadExcel.CSharp.helper
{
    public class NPOIHelper
    {
        //Excel 文件路径
        private string ExcelFilePath;
        /// <summary>
        /// Set only by Connect and only for .xls paths; null means no workbook was loaded.
        /// </summary>
        private NPOI.HSSF.UserModel.HSSFWorkbook CurrentWorkbook;
        public NPOIHelper(string filePath)
        {
            // The path is trimmed before both the extension test and the file open.
            ExcelFilePath = filePath.Trim();
            this.Connect();
        }

        /// <summary>
        /// 连接Excel 工作簿
        /// </summary>
        public void Connect()
        {
            try
            {
                NPOI.HSSF.UserModel.HSSFWorkbook HSSFWorkbook = null;
                // The file is opened before the extension test, so a missing file throws even for
                // a non-.xls path.
                using (FileStream fs = new FileStream(this.ExcelFilePath, FileMode.Open, FileAccess.Read))
                {
                    // The test ignores case, so "Data.XLS" is accepted.
                    if (this.ExcelFilePath.ToLower().EndsWith(".xls"))
                    {
                        HSSFWorkbook = new NPOI.HSSF.UserModel.HSSFWorkbook(fs);
                        this.CurrentWorkbook = HSSFWorkbook;
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 从工作表中读取DataTable
        /// </summary>
        /// <param name="sheetIndex"></param>
        /// <param name="dataStartIndex"></param>
        public DataTable ReadWorkSheetToDataTable(int sheetIndex, int dataStartIndex = 1)
        {
            NPOI.HSSF.UserModel.HSSFSheet sheet = null;
            DataTable data = new DataTable();
            bool boolHead=false;
            // The sheet column of each header cell, in the order of the table's columns.
            List<int> columnIndexes = new List<int>();
            try
            {
                if (this.CurrentWorkbook != null)
                {
                    sheet = (NPOI.HSSF.UserModel.HSSFSheet)this.CurrentWorkbook.GetSheetAt(sheetIndex);
                }
                if (sheet != null)
                {
                    // With the default dataStartIndex of 1, row 0 is the header and data starts at
                    // row 1; with 3, row 2 is the header and data starts at row 3.
                    int indexSheet = dataStartIndex - 1;


                    // With a dataStartIndex of 0, columns are named from the positions of row 0's
                    // cells, so a cell at column index 2 gives "F3". Row 0 is then also read as
                    // data, because the data loop starts at dataStartIndex.
                    if (indexSheet < 0)
                    {
                        NPOI.HSSF.UserModel.HSSFRow firstRow = (NPOI.HSSF.UserModel.HSSFRow)sheet.GetRow(0);
                        foreach (NPOI.HSSF.UserModel.HSSFCell item in firstRow.Cells)
                        {
                            string ColumnName = "F" + (item.ColumnIndex + 1).ToString();
                            data.Columns.Add(new DataColumn(ColumnName));
                            columnIndexes.Add(item.ColumnIndex);
                        }

                        boolHead = true;
                    }
                    else
                    {
                        NPOI.HSSF.UserModel.HSSFRow firstRow = (NPOI.HSSF.UserModel.HSSFRow)sheet.GetRow(indexSheet);
                        // Only cells present in the header row become columns, so a gap in the
                        // header adds no column. Two cells with the same text make Columns.Add
                        // throw DuplicateNameException.
                        foreach (NPOI.HSSF.UserModel.HSSFCell item in firstRow.Cells)
                        {

                            string ColumnName = item.ToString();
                            data.Columns.Add(new DataColumn(ColumnName));
                            columnIndexes.Add(item.ColumnIndex);
                        }
                        boolHead = true;
                    }

                    if (boolHead)
                    {
                        for (int j = dataStartIndex; j <= sheet.LastRowNum; j++)
                        {
                            NPOI.HSSF.UserModel.HSSFRow row = (NPOI.HSSF.UserModel.HSSFRow)sheet.GetRow(j);
                            // An empty row between data rows has no row object and gives an empty
                            // data row.
                            var celllist = row != null ? row.Cells : new List<NPOI.SS.UserModel.ICell>();
                            // Each row starts as an array of nulls sized to the table, so a row
                            // with fewer cells still fits.
                            List<Object> arrv = new List<object>(new object[data.Columns.Count]);
                            // Each value goes to the column of the header cell above it, so a
                            // missing cell leaves its column empty; a cell outside the header's
                            // columns is left out.
                            foreach (NPOI.HSSF.UserModel.HSSFCell item in celllist)
                            {
                                int iCol = columnIndexes.IndexOf(item.ColumnIndex);
                                if (iCol < 0)
                                    continue;
                                Object cellV = null;

                                // A formula cell is read by the type of its computed result.
                                NPOI.SS.UserModel.CellType ct = item.CellType;
                                if (ct == NPOI.SS.UserModel.CellType.Formula)
                                    ct = item.CachedFormulaResultType;
                                switch (ct)
                                {
                                    case NPOI.SS.UserModel.CellType.Numeric://NUMERIC:   
                                        {
                                            var iColName = data.Columns[iCol].ToString();
                                            // A numeric cell under a header containing 日期 is read
                                            // as a DateTime and any other as a double. With the
                                            // F-names from a dataStartIndex of 0 no header
                                            // matches, so every number stays a double.
                                            if (iColName.Contains("日期"))
                                            {
                                                cellV = item.DateCellValue;
                                            }
                                            else
                                            {
                                                cellV = item.NumericCellValue;
                                            }
                                        }
                                        break;
                                    case NPOI.SS.UserModel.CellType.String://STRING:   
                                        cellV = item.StringCellValue;
                                        break;
                                    case NPOI.SS.UserModel.CellType.Blank:
                                        cellV = "";
                                        break;
                                    case NPOI.SS.UserModel.CellType.Boolean:
                                        cellV = item.BooleanCellValue;
                                        break;
                                    case NPOI.SS.UserModel.CellType.Error:
                                        // ErrorCellValue is the cell's error code as a byte.
                                        cellV = item.ErrorCellValue;
                                        break;
                                    default:
                                        cellV = item.ToString();
                                        break;
                                }
                                arrv[iCol] = cellV;
                            }
                            data.Rows.Add(arrv.ToArray());// 将该数组作为一条数据插入到data这个数据集中
                        }
                    }
                    else
                    {
                        throw new Exception("找不到EXCEL列数据！");
                    }
                }
                else
                {
                    // Reached when no workbook was loaded, including for a path that is not .xls.
                    throw new Exception("空表！");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return data;
        }
    }
}
