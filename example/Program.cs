// Does the server's part: builds a request and a response, calls the module, prints what came back.
//   <script.ps1> [--text] [--params <file.xml>] [--host <name>] [--user <name> --password <pw>]
//   <script file> --interpreter <command> [--args "<parameters>"]
using System;
using System.IO;
using System.Linq;
using System.Text;
using CytaTro.Server.DraroTec;
using DraroTec.ManagementEndpoint.Module.Script;
using RoyalApps.Ansi.Extensions;

// Returns the argument that follows the first occurrence of name. Returns null when name is absent
// or is the last argument, so "--host srv" gives "srv" and a trailing "--host" gives null.
string Option(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();

// The script path is always the first argument, so options must come after it.
var script = File.ReadAllText(args[0]);

// With --interpreter, the script runs in an external program instead of the PowerShell runner, and
// the program ends after printing that run's result.
if (Option("--interpreter") is string command)
{
    // The extension is the script file's own without its dot, so "run.sh" gives "sh". No header or
    // footer is set here.
    var item = new DynamicFolderScriptInterpreterItem { Command = command, FileExtension = Path.GetExtension(args[0]).TrimStart('.') };
    var process = new ExternalProcess(script, Option("--args"), item);
    process.ProcessStarted += (sender, e) => Console.WriteLine($"ProcessStarted: {process.ProcessId}");
    var result = process.ExecuteProcess();
    // An error is printed before the exit code and streams, not instead of them.
    if (result.Error != null)
    {
        Console.WriteLine($"Error: {result.Error.Message}");
    }
    Console.WriteLine($"ExitCode: {result.ExitCode}\nStandardOutput: {result.StandardOutput}\nStandardError: {result.StandardError}");
    return;
}

// --text selects output mode 1 below; without it the runner gets mode 0 and returns columns and
// rows.
var textMode = args.Contains("--text");
var parameterXml = Option("--params") is string paramsFile ? File.ReadAllText(paramsFile) : null;
// An empty user keeps the run local. The tests show a non-empty user sends the script to a remote
// runspace.
var request = new DraroTecRequest
{
    DestinationHostnames = Option("--host") ?? "localhost",
    DestinationUsername = Option("--user") ?? "",
    DestinationPassword = Option("--password") ?? ""
};
var response = new ResponseBuilder();
var runner = new DynamicFolderScriptRunner();

// These are the same fixed arguments the tests pass, apart from the output mode.
runner.Execute(script, request, response, parameterXml, 120, 50, RichTextColor.Gray, RichTextColor.Black,
    textMode ? 1 : 0, true, false, false, "default", true);

foreach (var (name, value) in response.MetadataRows)
{
    // In text mode these two rows hold Base64 of UTF-8 and are decoded for printing. In object
    // mode ExceptionMessage is printed as written.
    var decoded = textMode && (name == "ScriptOutput" || name == "ExceptionMessage");
    Console.WriteLine($"{name}: {(decoded ? Encoding.UTF8.GetString(Convert.FromBase64String(value)) : value)}");
}
// Each column shows its CLR type name, for example "Id (Int32)".
Console.WriteLine("Columns: " + string.Join(" | ", response.ResultColumns.Select(c => $"{c.Name} ({c.Type.Name})")));
foreach (var row in response.ResultRows)
{
    Console.WriteLine("Row: " + string.Join(" | ", row));
}
Console.WriteLine($"TotalRecords: {response.TotalRecords}\nReturnCode: {response.ReturnCode}\nShouldExit: {runner.ShouldExit}\nExitCode: {runner.ExitCode}");
