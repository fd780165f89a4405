/*
 * Opens an Excel workbook from a file, replaces the three header or footer sections of a sheet,
 * and writes a workbook back to a file. A caller opens with OpenWorkbook, checks for null, edits
 * each sheet with SetHeaderText and SetFooterText, and then calls SaveWorkbook. The workbook is
 * the only state passed between these calls.
 */
using System;
using System.IO;

using NPOI.SS.UserModel;

namespace net.ixnozo.tools
{
    /// <summary>
    /// Excelファイル操作のユーティリティ
    /// </summary>
    public static class ExcelUtil
    {
        /// <summary>
        /// Excelファイル(.xlsx/.xls)を開く
        /// </summary>
        /// <param name="pFile">対象のExcelファイル</param>
        /// <returns>ブック(ブックとして読めない場合はnull)</returns>
        public static IWorkbook OpenWorkbook(FileInfo pFile)
        {
            // Any exception, whether a missing file, denied access or content that is not a
            // workbook, becomes null, so callers test for null instead of catching.
            try
            {
                using (FileStream stream = pFile.OpenRead())
                {
                    // WorkbookFactory picks the .xlsx or .xls reader from the stream content
                    // rather than from the file extension.
                    return WorkbookFactory.Create(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// ヘッダの左・中央・右を設定する
        /// </summary>
        /// <param name="pSheet">対象のシート</param>
        /// <param name="pLeft">左</param>
        /// <param name="pCenter">中央</param>
        /// <param name="pRight">右</param>
        public static void SetHeaderText(ISheet pSheet, string pLeft, string pCenter, string pRight)
        {
            // All three sections are overwritten together, so a caller that wants to keep one must
            // pass its current value back in.
            pSheet.Header.Left = pLeft;
            pSheet.Header.Center = pCenter;
            pSheet.Header.Right = pRight;
        }

        /// <summary>
        /// フッタの左・中央・右を設定する
        /// </summary>
        /// <param name="pSheet">対象のシート</param>
        /// <param name="pLeft">左</param>
        /// <param name="pCenter">中央</param>
        /// <param name="pRight">右</param>
        public static void SetFooterText(ISheet pSheet, string pLeft, string pCenter, string pRight)
        {
            pSheet.Footer.Left = pLeft;
            pSheet.Footer.Center = pCenter;
            pSheet.Footer.Right = pRight;
        }

        /// <summary>
        /// ブックをファイルに保存する
        /// </summary>
        /// <param name="pWorkbook">対象のブック</param>
        /// <param name="pFile">保存先のファイル</param>
        public static void SaveWorkbook(IWorkbook pWorkbook, FileInfo pFile)
        {
            // FileInfo.Create truncates an existing file, so saving to the path that was opened
            // replaces that workbook.
            using (FileStream stream = pFile.Create())
            {
                pWorkbook.Write(stream);
            }
        }
    }
}
