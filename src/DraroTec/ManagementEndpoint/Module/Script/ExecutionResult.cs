/*
 * Carries one script run's outcome from ExternalProcess.ExecuteProcess; a start failure sets Error
 * with exit code 0 and null output strings.
 */
using System;

namespace DraroTec.ManagementEndpoint.Module.Script;

class ExecutionResult
{
	public Exception Error { get; private set; }

	public int ExitCode { get; private set; }
	public string StandardOutput { get; private set; }
	public string StandardError { get; private set; }

	public ExecutionResult(Exception error, int exitCode, string stdOut = null, string stdErr = null)
	{
		Error = error;
		ExitCode = exitCode;
		StandardOutput = stdOut;
		StandardError = stdErr;
	}
}
