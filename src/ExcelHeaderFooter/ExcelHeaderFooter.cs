/*
 * Rewrites the page header and footer of every sheet in Excel workbooks with six texts read from
 * the application configuration. Main takes one path: a folder is walked recursively and its .xlsx
 * files are processed, while a single file is processed directly whatever its extension. execute
 * opens the workbook through ExcelUtil, logs each sheet's old and new texts, applies the
 * configured texts with the %%%LF%%% marker turned into line feeds, and saves a copy next to the
 * original with "_new" added to the base name. The exit code is -1 for a missing argument, a
 * missing path or a workbook that cannot be opened, otherwise 0.
 */
using System;

using net.ixnozo.tools;

using log4net;

using NPOI.SS.UserModel;

public class ExcelHeaderFooter 
{
    private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// メイン処理
    /// </summary>
    /// <param name="args">コマンドライン引数</param>
    public static void Main(string[] args)
    {

        // コマンドライン引数未設定
        if (args.Length == 0)
        {
            Console.WriteLine("対象が指定されていません");
            System.Environment.Exit(-1);
            return;
        }

        logger.Info("=== 処理開始 ===");

        // ファイル指定
        string strOrginalFilename = args[0];
        // Only a path that is neither an existing file nor an existing folder is rejected here.
        if ((System.IO.File.Exists(strOrginalFilename) == false) && (System.IO.Directory.Exists(strOrginalFilename) == false))
        {
            // ファイルが存在しない場合
            Console.WriteLine("ファイルまたはフォルダが存在していません[{0}]", strOrginalFilename);
            System.Environment.Exit(-1);
            return;
        }

        // フォルダかどうか
        if (System.IO.Directory.Exists(strOrginalFilename))
        {
            DoSubFolder(strOrginalFilename);
        }
        // ファイルかどうか
        else if (System.IO.File.Exists(strOrginalFilename))
        {
            // A null output folder makes execute write beside the source file and add the "_new"
            // suffix.
            execute(strOrginalFilename, null);
        }

        logger.Info("=== 処理終了 ===");

        System.Environment.Exit(0);
    }

    /// <summary>
    /// ヘッダ・フッタを書き換えて出力
    /// </summary>
    /// <param name="pFilename">対象のExcelファイル</param>
    /// <param name="pOutputDir">出力先フォルダ</param>
    private static void execute(string pFilename, string pOutputDir)
    {

        if ((string.IsNullOrEmpty(pFilename)))
        {
            return;
        }
        IWorkbook workbook = ExcelUtil.OpenWorkbook(new System.IO.FileInfo(pFilename));
        if (workbook == null)
        {
            Console.WriteLine("Excelファイルが開けませんが存在していません[{0}]", pFilename);
            // Exit ends the whole process, so in folder mode any files not yet reached are left
            // unprocessed.
            System.Environment.Exit(-1);
            return;
        }
        string strOutputDir = pOutputDir;
        bool isNew = false;
        // Both calls in this class pass null, so here the output folder is always the source
        // folder and isNew is true.
        if (string.IsNullOrEmpty(pOutputDir))
        {
            // For a bare name such as "book.xlsx" this yields an empty string, so no separator is
            // added below and the output path stays relative.
            strOutputDir = System.IO.Path.GetDirectoryName(pFilename);
            isNew = true;
        }

        // カスタマイズデータ
        string for_header_left = GetAppSettingsValue("headerLeft");
        string for_header_center = GetAppSettingsValue("headerCenter");
        string for_header_right = GetAppSettingsValue("headerRight");
        string for_footer_left = GetAppSettingsValue("footerLeft");
        string for_footer_center = GetAppSettingsValue("footerCenter");
        string for_footer_right = GetAppSettingsValue("footerRight");

        // Sheetの数分
        for (int i = 0; i < workbook.NumberOfSheets; i++)
        {
            ISheet worksheet = workbook.GetSheetAt(i);

            // Header
            IHeader header = worksheet.Header;
            // Line feeds are shown as a literal \n so each logged value stays on one line.
            logger.Debug("header left =[" + ConvLf2String(header.Left) + "]->[" + for_header_left + "]");
            logger.Debug("header center =[" + ConvLf2String(header.Center) + "]->[" + for_header_center + "]");
            logger.Debug("header ringht =[" + ConvLf2String(header.Right) + "]->[" + for_header_right + "]");

            // Footer
            IFooter footer = worksheet.Footer;
            logger.Debug("footer left =[" + ConvLf2String(footer.Left) + "]->[" + for_footer_left + "]");
            logger.Debug("footer center =[" + ConvLf2String(footer.Center) + "]->[" + for_footer_center + "]");
            logger.Debug("footer ringht =[" + ConvLf2String(footer.Right) + "]->[" + for_footer_right + "]");

            // Header
            ExcelUtil.SetHeaderText(worksheet, ConvLf(for_header_left), ConvLf(for_header_center), ConvLf(for_header_right));
            // Footer
            ExcelUtil.SetFooterText(worksheet, ConvLf(for_footer_left), ConvLf(for_footer_center), ConvLf(for_footer_right));
        }

        string strSuffix = string.Empty;
        if (isNew == true)
        {
            strSuffix = "_new";

        }
        if (!string.IsNullOrEmpty(strOutputDir))
        {
            strOutputDir += System.IO.Path.DirectorySeparatorChar.ToString();
        }
        // Example: C:\data\book.xlsx becomes C:\data\book_new.xlsx.
        string outfilename = strOutputDir + System.IO.Path.GetFileNameWithoutExtension(pFilename) + strSuffix + System.IO.Path.GetExtension(pFilename);
        logger.Info("output=[" + outfilename + "]");

        if (string.IsNullOrEmpty(outfilename))
        {
            return;
        }

        // ブックの保存
        ExcelUtil.SaveWorkbook(workbook, new System.IO.FileInfo(outfilename));
    }

    private static void DoSubFolder(string pFolder)
    {
        foreach (string strFolderName in System.IO.Directory.GetDirectories(pFolder))
        {
            // Subfolders are handled depth first, before the files of the current folder.
            DoSubFolder(strFolderName);
        }
        // GetFiles returns its list before any output is written, so the new files are not picked
        // up in this run, though a later run would turn book_new.xlsx into book_new_new.xlsx.
        foreach (string strFileName in System.IO.Directory.GetFiles(pFolder))
        {
            string strExt = System.IO.Path.GetExtension(strFileName);
            // Names starting with "~$" are skipped because Excel uses that prefix for its lock
            // files.
            if ((System.IO.Path.GetFileName(strFileName).StartsWith("~$")) == false)
            {

                // The comparison is case-sensitive, so ".XLSX" and ".xls" files are not processed.
                if (strExt.Equals(".xlsx"))
                {
                    execute(strFileName, null);
                }
            }
        }
    }

    /// <summary>
    /// アプリケーション構成ファイルから設定を取得する
    /// </summary>
    /// <param name="pKey"></param>
    /// <returns></returns>
    private static string GetAppSettingsValue(string pKey)
    {
        // A missing or empty key yields string.Empty, so ConvLf always receives a string rather
        // than null.
        string value = System.Configuration.ConfigurationManager.AppSettings[pKey];
        if (string.IsNullOrEmpty(value))
        {
            value = string.Empty;
        }
        return value;
    }

    /// <summary>
    /// 改行コードを文字列に変換
    /// </summary>
    /// <param name="pData"></param>
    /// <returns></returns>
    private static string ConvLf2String(string pData)
    {
        return pData.Replace("\n", @"\n");
    }

    /// <summary>
    /// 文字列を改行コードに変換
    /// </summary>
    /// <param name="pData"></param>
    /// <returns></returns>
    private static string ConvLf(string pData)
    {
        // Example: "Page%%%LF%%%1" becomes "Page", a line feed, then "1".
        return pData.Replace(@"%%%LF%%%", "\n");

    }

}
