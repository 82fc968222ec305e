using System.Collections.Generic;

namespace DraroTec.ManagementEndpoint.Module.Script.Executors.PowerShell;

/// <summary>
/// The script parameters from the caller's parameter XML, read by XmlSerializer (so public).
/// </summary>
public class ParamConfig
{
	public List<ParamConfigItem> ParamConfigItems { get; set; } = new List<ParamConfigItem>();
}

public class ParamConfigItem
{
	public string ParameterName { get; set; }
	public string ParameterValue { get; set; }
	public string ParameterValueString { get; set; }
}
