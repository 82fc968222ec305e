// Stand-in for the server's request and response types (the server is not part of this
// project): the request fields the module reads, and a plain recorder of what it writes.
using System;
using System.Collections.Generic;

namespace CytaTro.Server.DraroTec;

public class DraroTecRequest
{
	public string DestinationHostnames { get; set; }
	public object ServerContext { get; set; }
	public string DestinationUsername { get; set; }
	public string DestinationPassword { get; set; }
}

public class ResponseBuilder
{
	public List<(string Name, string Value)> MetadataRows { get; } = new();
	public List<(string Name, string Caption, Type Type, bool Visible, bool FromProperty)> ResultColumns { get; } = new();
	public List<object[]> ResultRows { get; } = new();
	public int TotalRecords { get; set; }
	public int ReturnCode { get; set; }

	public void AddMetadataTableRow(string name, string value) => MetadataRows.Add((name, value));

	public void AddResultTableColumn(string name, string caption, Type type, bool visible, bool fromProperty) =>
		ResultColumns.Add((name, caption, type, visible, fromProperty));

	public void AddResultTableRow(object[] row) => ResultRows.Add(row);
}
