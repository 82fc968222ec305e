using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace DraroTec.ManagementEndpoint.Module.Script;

/// <summary>
/// Writes a script to a temporary file, runs it with the configured interpreter and captures its
/// output, error text and exit code.
/// </summary>
class ExternalProcess
{
    public string StartupCommand { get; private set; }
    public string ScriptFilePath { get; private set; }
    public string ScriptParameters { get; private set; }
    public int ProcessId { get; private set; }

    public event EventHandler<EventArgs> ProcessStarted = delegate { };

    private readonly string _scriptFooter;
    private readonly string _scriptHeader;
    private readonly string _scriptContent;
    private readonly string _scriptFileExtension;

    public ExternalProcess(string scriptContent, string scriptParameters, DynamicFolderScriptInterpreterItem scriptConfigurationItem)
    {
        var startupCommand = scriptConfigurationItem.Command;

        // An empty command is rejected here, so a process is never started without a program to
        // run.
        if (string.IsNullOrEmpty(startupCommand))
        {
            throw new ArgumentNullException(nameof(scriptConfigurationItem), Localization.ErrorDuringScriptExecution_ScriptInformationMissing);
        }

        StartupCommand = startupCommand;

        ScriptParameters = scriptParameters;
        _scriptContent = scriptContent;

        _scriptFileExtension = scriptConfigurationItem.FileExtension;
        _scriptHeader = scriptConfigurationItem.ScriptHeader;
        _scriptFooter = scriptConfigurationItem.ScriptFooter;
    }

    public ExecutionResult ExecuteProcess()
    {
        StringBuilder stdOut = null;
        StringBuilder stdErr = null;

        // Write the script content to a temporary file
        WriteScriptToTemporaryFile();

        // Instantiate a Process and set the StartInfo
        using var process = new Process();

        process.StartInfo.WorkingDirectory = Environment.ExpandEnvironmentVariables(@"%HOMEDRIVE%%HOMEPATH%");
        process.StartInfo.FileName = StartupCommand;
        // By this point ScriptParameters already ends with the script path.
        process.StartInfo.Arguments = ScriptParameters;

        // Redirecting standard output and error requires UseShellExecute to be false.
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;

        process.StartInfo.CreateNoWindow = true;

        // Attach handlers for processing the STDOUT/STDERR
        stdOut = new StringBuilder();
        // args.Data holds no line terminator and is null at end of stream, so each line gets its
        // line break back here.
        process.OutputDataReceived += (sender, args) => { if (args.Data != null) stdOut.AppendLine(args.Data); };

        stdErr = new StringBuilder();
        process.ErrorDataReceived += (sender, args) => { if (args.Data != null) stdErr.AppendLine(args.Data); };

        // Start the process
        try
        {
            var processStarted = process.Start();

            if (!processStarted)
            {
                throw new Exception(Localization.ErrorDuringScriptExecution_ProcessNotStarted);
            }
        }
        catch (Exception ex)
        {
            // A start failure comes back as a result with exit code 0 rather than a thrown
            // exception, so callers must check Error first.
            DeleteTemporaryScriptFile();
            return new ExecutionResult(ex, 0);
        }

        // ProcessId is only valid once Start has succeeded, which is why the ProcessStarted event
        // is raised after it is set.
        ProcessId = process.Id;

        ProcessStarted?.Invoke(this, EventArgs.Empty);

        // Attach output/error listening after the process is started, so those threads don't crash because
        //   they are terminated ahead of the required initialisation time.
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();

        // Wait for the process to exit
        process.WaitForExit();

        // A failed delete is ignored so that the script's result is still returned.
        try
        {
            DeleteTemporaryScriptFile();
        }
        catch (Exception)
        {
        }

        // The result always ends with a newline, even when the script printed nothing.
        return new ExecutionResult(null, process.ExitCode, stdOut.ToString() + Environment.NewLine, stdErr.ToString());
    }

    private void DeleteTemporaryScriptFile()
    {
        File.Delete(ScriptFilePath);
    }

    private void WriteScriptToTemporaryFile()
    {
        // GetRandomFileName gives an 8.3-style name such as "abcd1234.xyz"; with extension "ps1"
        // the file becomes "abcd1234.xyz.ps1".
        string tempFileName = Path.GetRandomFileName();

        if (!string.IsNullOrWhiteSpace(_scriptFileExtension))
        {
            tempFileName = tempFileName + "." + _scriptFileExtension;
        }

        string tempPath = Path.GetTempPath();

        ScriptFilePath = Path.Combine(tempPath, tempFileName);

        var scriptContent = _scriptContent;

        if (!string.IsNullOrEmpty(_scriptHeader))
        {
            // The header is only added when the content does not already begin with it, so it is
            // never written twice.
            if (!scriptContent.StartsWith(_scriptHeader))
            {
                scriptContent = _scriptHeader + Environment.NewLine + scriptContent;
            }
        }

        if (!string.IsNullOrEmpty(_scriptFooter))
        {
            // Likewise the footer is only appended when it is not already at the end.
            if (!scriptContent.EndsWith(_scriptFooter))
            {
                scriptContent = scriptContent + Environment.NewLine + _scriptFooter;
            }
        }

        bool success = false;
        Exception lastError = null;

        try
        {
            File.WriteAllText(ScriptFilePath, scriptContent);

            success = true;
        }
        catch (Exception ex)
        {
            success = false;
            lastError = ex;
        }

        if (!success)
        {
            // The original exception is replaced by one that carries only its message, so the
            // stack trace and type are lost.
            string errorMessage = lastError != null ? lastError.Message : Localization.UnknownScriptExecutionError;
            throw new Exception(errorMessage);
        }

        // The script path goes after any user parameters, quoted so that a space in it does not
        // split it, e.g. -x 1 becomes -x 1 "C:\Temp\abcd1234.xyz.ps1". Each call adds another path,
        // so the method should run only once per instance.
        ScriptParameters = ScriptParameters + " \"" + ScriptFilePath + "\"";
    }
}
