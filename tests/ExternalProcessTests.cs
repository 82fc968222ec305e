/*
 * Runs ExternalProcess with bash and a header and footer, then checks its output streams, exit
 * code, ProcessStarted event and the removal of the temporary script file. A second test covers an
 * empty command and a command that cannot be started. The constructor sets the home variables that
 * ExternalProcess uses as its working folder.
 */
using System;
using System.IO;
using DraroTec.ManagementEndpoint.Module.Script;
using Xunit;

public class ExternalProcessTests
{
	public ExternalProcessTests()
	{
		// ExternalProcess starts its program in %HOMEDRIVE%%HOMEPATH%, which Windows sets.
		Environment.SetEnvironmentVariable("HOMEDRIVE", Path.GetPathRoot(Path.GetTempPath()));
		Environment.SetEnvironmentVariable("HOMEPATH", Path.GetTempPath());
	}

	/// <summary>
	/// The footer exits with 5, so the exit code comes from the footer rather than the script body.
	/// </summary>
	private static DynamicFolderScriptInterpreterItem Bash(string command = "bash") => new DynamicFolderScriptInterpreterItem
	{
		Command = command, FileExtension = "sh", ScriptHeader = "echo head", ScriptFooter = "echo foot; exit 5"
	};

	[Fact]
	public void RunsTheScriptWithHeaderAndFooterAndReturnsItsOutput()
	{
		// The script file goes to a temporary folder whose name has a space, as a user profile's can.
		var tempPath = Path.GetTempPath();
		// On Unix Path.GetTempPath reads TMPDIR, so the script file lands in the folder with a
		// space; TMPDIR is restored after the run.
		Environment.SetEnvironmentVariable("TMPDIR", Directory.CreateDirectory(Path.Combine(tempPath, "with space")).FullName);
		// "-x" reaches bash as its argument and makes it trace each command to standard error,
		// which gives "+ echo body".
		var process = new ExternalProcess("echo body; echo err >&2", "-x", Bash());
		var startedId = 0;
		process.ProcessStarted += (sender, e) => startedId = process.ProcessId;

		var result = process.ExecuteProcess();
		Environment.SetEnvironmentVariable("TMPDIR", tempPath);

		Assert.Null(result.Error);
		// The output order head, body, foot shows the header written before the script and the
		// footer after it.
		Assert.StartsWith(string.Join(Environment.NewLine, "head", "body", "foot", ""), result.StandardOutput);
		Assert.Contains("+ echo body" + Environment.NewLine, result.StandardError);
		Assert.Contains("err", result.StandardError);
		Assert.Equal(5, result.ExitCode);
		Assert.NotEqual(0, startedId);
		Assert.EndsWith(".sh", process.ScriptFilePath);
		// The script file path ends in the item's extension and is deleted once the run ends.
		Assert.False(File.Exists(process.ScriptFilePath));
	}

	[Fact]
	public void ReportsAMissingOrUnstartableCommand()
	{
		// An empty command already throws in the constructor. A command that cannot be started is
		// instead reported in Error, with exit code 0.
		Assert.Throws<ArgumentNullException>(() => new ExternalProcess("echo body", "", Bash("")));

		var result = new ExternalProcess("echo body", "", Bash("no-such-interpreter")).ExecuteProcess();

		Assert.NotNull(result.Error);
		Assert.Equal(0, result.ExitCode);
	}
}
