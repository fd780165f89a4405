/*
 * Runs the built program as a separate dotnet process, as a user would, against workbooks written
 * into a temporary directory. It then checks the exit code, the console output and the files left
 * behind. Each test writes its inputs with MakeWorkbook, runs the program through Run, and reopens
 * any output with NPOI. The cases cover a single .xlsx or .xls file, recursive folder mode, and
 * bad input that must fail without writing anything.
 */
using System;
using System.Diagnostics;
using System.IO;

using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

using Xunit;

/// <summary>
/// 利用者と同じく dotnet ExcelHeaderFooter.dll PATH で実行するテスト
/// </summary>
public class ExcelHeaderFooterTest : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own empty directory.
    /// </summary>
    private readonly string strTempDir = Directory.CreateTempSubdirectory().FullName;

    public void Dispose()
    {
        // The delete is recursive because tests create subfolders and output files.
        Directory.Delete(strTempDir, true);
    }

    /// <summary>
    /// プログラムを実行し、終了コードと標準出力を返す
    /// </summary>
    private static (int, string) Run(params string[] pArgs)
    {
        ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ExcelHeaderFooter.dll"));
        foreach (string strArg in pArgs)
        {
            info.ArgumentList.Add(strArg);
        }
        using (Process process = Process.Start(info))
        {
            // Reading all output before WaitForExit stops the child from blocking on a full stdout
            // pipe.
            string strOutput = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, strOutput);
        }
    }

    /// <summary>
    /// 2シートのブックを作成する(1シート目は旧ヘッダ・フッタとセルを持つ)
    /// </summary>
    private string MakeWorkbook(string pName)
    {
        string strPath = Path.Combine(strTempDir, pName);
        Directory.CreateDirectory(Path.GetDirectoryName(strPath));
        // A name ending in .xls gets the older binary format; any other name gets .xlsx.
        IWorkbook workbook = pName.EndsWith(".xls") ? new HSSFWorkbook() : new XSSFWorkbook();
        ISheet sheet = workbook.CreateSheet("First");
        sheet.CreateRow(0).CreateCell(0).SetCellValue("keep");
        // These old values are what the program must replace; the output check expects the line
        // "[old header]->[&F]".
        sheet.Header.Left = "old header";
        sheet.Footer.Right = "old footer";
        // The second sheet has no header or footer, so the test shows that sheets without existing
        // values are changed too.
        workbook.CreateSheet("Second");
        using (FileStream stream = File.Create(strPath))
        {
            workbook.Write(stream);
        }
        return strPath;
    }

    [Theory]
    [InlineData("book.xlsx", "book_new.xlsx")]
    [InlineData("book.xls", "book_new.xls")]
    public void FileGetsConfiguredHeaderAndFooterOnEverySheet(string pName, string pNewName)
    {
        (int code, string strOutput) = Run(MakeWorkbook(pName));

        Assert.Equal(0, code);
        Assert.Contains("header left =[old header]->[&F]", strOutput);
        using (FileStream stream = File.OpenRead(Path.Combine(strTempDir, pNewName)))
        {
            IWorkbook workbook = WorkbookFactory.Create(stream);
            Assert.Equal(2, workbook.NumberOfSheets);
            for (int i = 0; i < workbook.NumberOfSheets; i++)
            {
                ISheet sheet = workbook.GetSheetAt(i);
                // These are Excel codes: &F is the file name, &A the sheet name, &D and &T the
                // date and time, &P and &N the page and page count, and &Z the path.
                Assert.Equal(new[] { "&F", "&A", "&D\n&T" }, new[] { sheet.Header.Left, sheet.Header.Center, sheet.Header.Right });
                Assert.Equal(new[] { "Confidential", "&P / &N", "&Z" }, new[] { sheet.Footer.Left, sheet.Footer.Center, sheet.Footer.Right });
            }
            // The cell surviving shows that only the header and footer were changed.
            Assert.Equal("keep", workbook.GetSheetAt(0).GetRow(0).GetCell(0).StringCellValue);
        }
    }

    [Fact]
    public void FolderAndSubfoldersGetNewXlsxSkippingLockAndOtherFiles()
    {
        MakeWorkbook("a.xlsx");
        MakeWorkbook(Path.Combine("sub", "b.xlsx"));
        // Names starting with ~$ are Excel lock files, and the program must skip them.
        MakeWorkbook("~$a.xlsx");
        // In folder mode .xls files are not processed, unlike in single-file mode.
        MakeWorkbook("c.xls");

        Assert.Equal(0, Run(strTempDir).Item1);
        Assert.True(File.Exists(Path.Combine(strTempDir, "a_new.xlsx")));
        Assert.True(File.Exists(Path.Combine(strTempDir, "sub", "b_new.xlsx")));
        Assert.False(File.Exists(Path.Combine(strTempDir, "~$a_new.xlsx")));
        Assert.False(File.Exists(Path.Combine(strTempDir, "c_new.xls")));
    }

    [Theory]
    [InlineData(null, "対象が指定されていません")]
    [InlineData("missing.xlsx", "ファイルまたはフォルダが存在していません")]
    [InlineData("notes.xlsx", "Excelファイルが開けません")]
    public void WrongInputPrintsMessageAndFailsWritingNothing(string pName, string pMessage)
    {
        // This file is written for every case, so the final check for exactly one entry proves
        // that no output file was created.
        File.WriteAllText(Path.Combine(strTempDir, "notes.xlsx"), "not a workbook");

        (int code, string strOutput) = pName == null ? Run() : Run(Path.Combine(strTempDir, pName));

        Assert.NotEqual(0, code);
        Assert.Contains(pMessage, strOutput);
        Assert.Single(Directory.GetFileSystemEntries(strTempDir));
    }
}
