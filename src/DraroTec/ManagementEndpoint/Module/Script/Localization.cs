/*
 * Fixed English messages for script execution errors: a missing interpreter command, a process
 * that could not be started, and any other failure.
 */
namespace DraroTec.ManagementEndpoint.Module.Script;

/// <summary>
/// The messages of script execution errors.
/// </summary>
static class Localization
{
	public const string ErrorDuringScriptExecution_ScriptInformationMissing = "Error during script execution: the interpreter command is missing.";
	public const string ErrorDuringScriptExecution_ProcessNotStarted = "Error during script execution: the process could not be started.";
	public const string UnknownScriptExecutionError = "Unknown error during script execution.";
}
