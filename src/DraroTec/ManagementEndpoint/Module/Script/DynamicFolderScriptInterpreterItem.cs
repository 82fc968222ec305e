namespace DraroTec.ManagementEndpoint.Module.Script;

/// <summary>
/// How ExternalProcess runs a script: the program, the script file's extension, and the lines
/// written before and after the script.
/// </summary>
class DynamicFolderScriptInterpreterItem
{
	public string Command { get; set; }
	public string FileExtension { get; set; }
	public string ScriptHeader { get; set; }
	public string ScriptFooter { get; set; }
}
