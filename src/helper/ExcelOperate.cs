/*
 * Converts a DataTable into an in-memory .xls workbook, and reads the first sheet of an .xls file
 * back into a DataTable. The DataTable Export builds the workbook. The other Export overloads and
 * TableExport wrap it: they either copy grid rows into a table of string columns first, or write
 * the returned stream to a file the caller names or picks in a save dialog. Import takes row 0 as
 * column names and the rows after the sheet's first row as text values. No state is kept between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;

using System.IO;

using System.Data;
using System.Data.SqlClient;
using NPOI;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using System.Windows.Forms;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;

namespace ReadExcel.CSharp.helper
{
    public class ExcelOperate
    {

        /// <summary>
        /// Writes a title row, a column-header row and then one row per DataRow, starting a new
        /// sheet when the row counter reaches 65535, since a .xls sheet holds at most 65536 rows.
        /// The returned stream belongs to the caller. An empty table gives a workbook with one
        /// sheet and no rows at all, because the title and header rows are written only inside the
        /// row loop.
        /// </summary>
        public MemoryStream Export(DataTable dtSource, String strHeaderText = "")
        {
            HSSFWorkbook workbook = new HSSFWorkbook();
            HSSFSheet sheet = (HSSFSheet)workbook.CreateSheet();

            //日期样式
            HSSFCellStyle dateStyle = (HSSFCellStyle)workbook.CreateCellStyle();
            // One style object is shared by every date cell instead of one per cell, so the
            // workbook gains a single style for all dates.
            dateStyle.DataFormat = workbook.CreateDataFormat().GetFormat("yyyy-mm-dd");

            //取得列宽
            int[] arrColWidth = new int[dtSource.Columns.Count + 1];

            foreach (DataColumn item in dtSource.Columns)
            {
                // Widths start from each column name's byte length under code page 936, so they
                // follow encoded length rather than character count.
                arrColWidth[item.Ordinal] = Encoding.GetEncoding(936).GetBytes(item.ColumnName.ToString()).Length;
            }

            for (int i = 0; i <= dtSource.Rows.Count - 1; i++)
            {
                for (int j = 0; j <= dtSource.Columns.Count - 1; j++)
                {
                    int intTemp = Encoding.GetEncoding(936).GetBytes(dtSource.Rows[i][j].ToString()).Length;
                    if (intTemp > arrColWidth[j])
                    {
                        // For a column named "Name" (4 bytes) whose longest value encodes to 10
                        // bytes, the width ends at 10.
                        arrColWidth[j] = intTemp;
                    }
                }
            }

            int rowIndex = 0;
            foreach (DataRow row in dtSource.Rows)
            {
                #region 新建表，填充表头，填充标题头和标题
                // True for the first data row and whenever the counter reaches 65535. Each sheet
                // gets its own title and header rows, so data fills rows 2 through 65534, which is
                // 65533 rows per sheet. The first sheet already exists, so a sheet is only added
                // on overflow.
                if (rowIndex == 65535 || rowIndex == 0)
                {
                    if (rowIndex != 0)
                    {
                        sheet = (HSSFSheet)workbook.CreateSheet();
                    }

                    #region 根表创建表头区域并填充标题

                    HSSFRow headerRow = (HSSFRow)sheet.CreateRow(0);
                    headerRow.HeightInPoints = 25;
                    headerRow.CreateCell(0).SetCellValue(strHeaderText);
                    // The title style and font are created inside this branch, so each added sheet
                    // adds another style and font to the workbook.
                    HSSFCellStyle style_header = (HSSFCellStyle)workbook.CreateCellStyle();
                    style_header.Alignment = HorizontalAlignment.Center;
                    HSSFFont font_header = (HSSFFont)workbook.CreateFont();
                    font_header.FontHeightInPoints = 20;
                    font_header.Boldweight = 700;
                    style_header.SetFont(font_header);
                    headerRow.GetCell(0).CellStyle = style_header;
                    // The merge covers row 0 from column 0 to Count - 1, so the centred title
                    // spans every column; with 3 columns it covers cells 0 to 2.
                    NPOI.SS.Util.Region region = new NPOI.SS.Util.Region(0, 0, 0, dtSource.Columns.Count - 1);
                    sheet.AddMergedRegion(region);
                    headerRow = null;
                    #endregion

                    
                    #region 根表创建列表头区域并填充列表头
                    HSSFRow titleRow = (HSSFRow)sheet.CreateRow(1);
                    HSSFCellStyle style_title = (HSSFCellStyle)workbook.CreateCellStyle();
                    style_title.Alignment = HorizontalAlignment.Center;
                    HSSFFont font_title = (HSSFFont)workbook.CreateFont();
                    font_title.FontHeightInPoints = 10;
                    font_title.Boldweight = 700;
                    style_title.SetFont(font_title);
                    foreach (DataColumn column in dtSource.Columns)
                    {
                        titleRow.CreateCell(column.Ordinal).SetCellValue(column.ColumnName);
                        // Each header cell gets the bold style. SetColumnWidth counts in 1/256 of
                        // a character, so a widest entry of 10 bytes gives (10 + 1) * 256 = 2816.
                        titleRow.GetCell(column.Ordinal).CellStyle = style_title;

                        // 列表头宽度: at most 255 characters, the widest a sheet column can be
                        sheet.SetColumnWidth(column.Ordinal, Math.Min(arrColWidth[column.Ordinal] + 1, 255) * 256);

                    }
                    titleRow = null;
                    #endregion

                    // Data rows start under the title row and the column-header row.
                    rowIndex = 2;
                }
                #endregion

                #region 填充内容
                HSSFRow dataRow = (HSSFRow)sheet.CreateRow(rowIndex);
                foreach (DataColumn column in dtSource.Columns)
                {
                    HSSFCell newCell = (HSSFCell)dataRow.CreateCell(column.Ordinal);

                    // DBNull values become an empty string here, so each case below gets text and
                    // parses it again by the column's declared type.
                    string drValue = row[column].ToString();

                    // The branch depends on the column's type, not the value. A column of any
                    // other type hits the default case and leaves its cell blank.
                    switch (column.DataType.ToString())
                    {
                        case "System.String"://字符串类型
                            newCell.SetCellValue(drValue);
                            break;
                        case "System.DateTime"://日期类型
                            DateTime dateV;
                            // A value that fails to parse, such as the empty string from DBNull,
                            // leaves DateTime.MinValue, which is still written with the date
                            // style.
                            DateTime.TryParse(drValue, out dateV);
                            newCell.SetCellValue(dateV);

                            newCell.CellStyle = dateStyle;//格式化显示
                            break;
                        case "System.Boolean"://布尔型
                            bool boolV = false;
                            // An unparsable value, including an empty one, is written as false.
                            bool.TryParse(drValue, out boolV);
                            newCell.SetCellValue(boolV);
                            break;
                        case "System.Int16"://整型
                        case "System.Int32":
                        case "System.Int64":
                        case "System.Byte":
                            // Parsed as long, so every Int64 value keeps its number.
                            long intV = 0;
                            // A failed parse, such as an empty value, writes 0.
                            long.TryParse(drValue, out intV);
                            newCell.SetCellValue(intV);
                            break;
                        case "System.Decimal"://浮点型
                            decimal decV = 0;
                            double decDoubV = Convert.ToDouble(decV);
                            // The text is parsed as a double and passed through decimal before
                            // being written; a failed parse writes 0.
                            double.TryParse(drValue, out decDoubV);
                            decV = new decimal(decDoubV);
                            newCell.SetCellValue(Convert.ToDouble(decV));
                            break;
                        case "System.Double":
                            double doubV = 0;
                            double.TryParse(drValue, out doubV);
                            newCell.SetCellValue(doubV);
                            break;
                        case "System.DBNull"://空值处理
                            newCell.SetCellValue("");
                            break;
                        default:
                            break;
                    }

                }
                #endregion

                rowIndex++;
            }

            MemoryStream ms = new MemoryStream();
            workbook.Write(ms);
            ms.Flush();
            // Rewinding lets the caller read or copy the stream from its start.
            ms.Position = 0;

            return ms;
        }


        /// <summary>
        /// Copies the grid into a DataTable whose columns are all strings, so every value goes
        /// through the String case of Export and lands in the sheet as text. Column names come from
        /// header texts, so two columns with the same header text make Columns.Add throw
        /// DuplicateNameException. An empty grid only shows a message box.
        /// </summary>
        public void Export(DataGridView DGV, string strHeaderText)
        {
            if (DGV.Rows.Count > 0)
            {
                int i;
                DataTable dt = new DataTable();
                for (i = 0; i <= DGV.Columns.Count - 1; i++)
                {
                    DataColumn dc = new DataColumn(DGV.Columns[i].HeaderText.ToString());
                    dt.Columns.Add(dc);
                }
                for (i = 0; i <= DGV.Rows.Count - 1; i++)
                {
                    DataRow dr = dt.NewRow();
                    for (int j = 0; j <= DGV.Columns.Count - 1; j++)
                    {
                        // Convert.ToString turns a null cell value into an empty string.
                        dr[j] = Convert.ToString(DGV.Rows[i].Cells[j].Value);
                    }
                    dt.Rows.Add(dr);
                }


                MemoryStream ms = Export(dt, strHeaderText);


                // The dialog suggests the title as file name and offers only .xls.
                SaveFileDialog saveFileDialog = new SaveFileDialog()
                {
                    DefaultExt = "xls",
                    Filter = "Excel文件|*.xls",
                    FileName = strHeaderText
                };

                saveFileDialog.ShowDialog();
                string fileName = saveFileDialog.FileName;
                // A cancelled dialog leaves no rooted path, so nothing is written.
                if (Path.IsPathRooted(fileName))
                {
                    // FileMode.Create overwrites any existing file of that name.
                    using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    {
                        byte[] buffer = ms.ToArray();
                        fileStream.Write(buffer, 0, buffer.Length);
                        fileStream.Flush();
                    }

                    ms.Dispose();
                }

            }
            else
            {
                MessageBox.Show("表格里无数据");
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dtSource"></param>
        /// <param name="strHeaderText"></param>
        /// <param name="strFileName"></param>
        public void Export(DataTable dtSource, String strHeaderText, String strFileName)
        {
            // No dialog is shown. The file at strFileName is created or overwritten, and both
            // streams are disposed here.
            using (MemoryStream ms = Export(dtSource, strHeaderText))
            {
                using (FileStream fs = new FileStream(strFileName, FileMode.Create, FileAccess.Write))
                {
                    byte[] data = ms.ToArray();
                    fs.Write(data, 0, data.Length);
                    fs.Flush();
                }
            }
        }

        /// <summary>
        /// Reads only the first sheet. Every value goes into a string column, and the column count
        /// is the header row's LastCellNum. Two header cells with the same text make Columns.Add
        /// throw DuplicateNameException.
        /// </summary>
        public DataTable Import(string strFileName)
        {
            DataTable dt = new DataTable();

            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            FileStream file = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
            hssfworkbook = new HSSFWorkbook(file);
            // HSSFWorkbook reads the stream while it is constructed, so the file can be closed
            // before the sheet is used.
            file.Close();
            HSSFSheet sheet = (HSSFSheet)hssfworkbook.GetSheetAt(0);

            HSSFRow headerRow = (HSSFRow)sheet.GetRow(0);
            // LastCellNum is one past the last cell index, so the loops stop before it.
            int cellCount = headerRow.LastCellNum;

            for (int j = 0; j < cellCount; j++)
            {
                // A gap in the header row gives an automatic column name.
                HSSFCell cell = (HSSFCell)headerRow.GetCell(j);
                dt.Columns.Add(Convert.ToString(cell));
            }

            // Data starts on the row after the sheet's first row, while the header always comes
            // from row 0.
            for (int i = (sheet.FirstRowNum + 1); i <= sheet.LastRowNum; i++)
            {
                HSSFRow row = (HSSFRow)sheet.GetRow(i);
                DataRow dataRow = dt.NewRow();

                // An empty row between data rows has no row object and stays an empty data row.
                for (int j = row == null ? cellCount : row.FirstCellNum; j < cellCount; j++)
                {
                    // A date cell is stored as its date text, any other cell as its text; a
                    // missing cell stays empty.
                    ICell cell = row.GetCell(j);
                    if (cell != null)
                    {
                        // Date text uses the current culture's DateTime format.
                        dataRow[j] = cell.CellType == CellType.Numeric && DateUtil.IsCellDateFormatted(cell) ? cell.DateCellValue.ToString() : cell.ToString();
                    }
                }
                dt.Rows.Add(dataRow);
            }

            return dt;
        }


        //Excel导出表格
        public void TableExport( DataTable dt, String strHeaderText)
        {
            // Unlike the grid overload, the table keeps its column types, so numbers, dates and
            // booleans become typed cells. An empty table still produces a file once a path is
            // chosen.
            MemoryStream ms = Export(dt, strHeaderText);

            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                DefaultExt = "xls",
                Filter = "Excel文件|*.xls",
                FileName = strHeaderText
            };

            saveFileDialog.ShowDialog();
            string fileName = saveFileDialog.FileName;
            if (Path.IsPathRooted(fileName))
            {
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    byte[] buffer = ms.ToArray();
                    fileStream.Write(buffer, 0, buffer.Length);
                    fileStream.Flush();
                }

                ms.Dispose();
            }
        }
    }
}
