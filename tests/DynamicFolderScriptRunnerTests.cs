/*
 * Drives DynamicFolderScriptRunner.Execute through Run with fixed sizes and colours, then checks
 * what it records in ResponseBuilder. Object mode (0) is checked for typed columns and rows, and
 * text mode (1) for Base64 rich text. The tests also cover exception messages and the remote path
 * taken when a user is given. Metadata and Decoded read one metadata row by name.
 */
using System;
using System.Linq;
using System.Management.Automation.Remoting;
using System.Text;
using CytaTro.Server.DraroTec;
using RoyalApps.Ansi.Extensions;
using Xunit;

public class DynamicFolderScriptRunnerTests
{
	/// <summary>
	/// A single parameter named Name, with raw value "raw" and string value "item1". The
	/// useParameterValueString flag decides which of the two the script receives, as the first two
	/// tests show.
	/// </summary>
	private const string NameParameter =
		"<ParamConfig><ParamConfigItems><ParamConfigItem><ParameterName>Name</ParameterName>" +
		"<ParameterValue>raw</ParameterValue><ParameterValueString>item1</ParameterValueString>" +
		"</ParamConfigItem></ParamConfigItems></ParamConfig>";

	/// <summary>
	/// The user is also used as the password; the default empty user keeps the run local.
	/// </summary>
	private static (ResponseBuilder Response, DynamicFolderScriptRunner Runner) Run(string script, int outputMode,
		string parameterXml = null, bool useParameterValueString = true, string user = "")
	{
		var request = new DraroTecRequest { DestinationHostnames = "localhost", DestinationUsername = user, DestinationPassword = user };
		var response = new ResponseBuilder();
		var runner = new DynamicFolderScriptRunner();
		runner.Execute(script, request, response, parameterXml, 120, 50, RichTextColor.Gray, RichTextColor.Black,
			outputMode, useParameterValueString, false, false, "default", true);
		return (response, runner);
	}

	/// <summary>
	/// Single throws when the row is missing or written twice, so every lookup also checks that the
	/// name appears exactly once.
	/// </summary>
	private static string Metadata(ResponseBuilder response, string name) =>
		response.MetadataRows.Single(row => row.Name == name).Value;

	private static string Decoded(ResponseBuilder response, string name) =>
		Encoding.UTF8.GetString(Convert.FromBase64String(Metadata(response, name)));

	[Fact]
	public void ObjectModeTurnsPropertiesIntoTypedColumnsAndRows()
	{
		var (response, _) = Run(
			"param($Name)\nWrite-Warning 'careful'\n" +
			"[pscustomobject]@{ Id = 7; Name = $Name; Took = [TimeSpan]::FromSeconds(1.5); Tags = [string[]]('a', 'b') }",
			0, NameParameter);

		// The property columns come in the object's order, and a Result column is added after
		// them.
		Assert.Equal(new[] { "Id", "Name", "Took", "Tags", "Result" }, response.ResultColumns.Select(c => c.Name));
		// Only the int keeps its type. The TimeSpan and the string array become strings: "1500" in
		// milliseconds, and "a; b" joined with "; ".
		Assert.Equal(new[] { typeof(int), typeof(string), typeof(string), typeof(string), typeof(string) },
			response.ResultColumns.Select(c => c.Type));
		Assert.Equal(new object[] { 7, "item1", "1500", "a; b", "127.0.0.1" }, Assert.Single(response.ResultRows));
		// The warning does not appear in the rows; its formatted text goes to the
		// "powershell-streams-warning" metadata row.
		Assert.Contains("Message : careful", Metadata(response, "powershell-streams-warning"));
		Assert.Equal(1, response.TotalRecords);
		Assert.Equal(0, response.ReturnCode);
	}

	[Fact]
	public void StringsAndObjectsShareOneResultColumn()
	{
		// With useParameterValueString false, $Name is "raw". A plain object is shown as its type
		// name, and both values share the single Result column.
		var (response, _) = Run("param($Name)\n$Name\nNew-Object object", 0, NameParameter, useParameterValueString: false);

		Assert.Equal("Result", Assert.Single(response.ResultColumns).Name);
		Assert.Equal(new[] { new object[] { "raw" }, new object[] { "System.Object" } }, response.ResultRows);
		Assert.Equal(2, response.TotalRecords);

		// An object with a Result property of its own, then a string; and a string first.
		var (objectFirst, _) = Run("[pscustomobject]@{ Id = 1; Result = 'mine' }\n'text'", 0);
		var (stringFirst, _) = Run("'text'\n[pscustomobject]@{ Id = 1 }", 0);

		Assert.Equal(new[] { "Id", "Result" }, objectFirst.ResultColumns.Select(c => c.Name));
		Assert.Equal(new[] { new object[] { 1, "127.0.0.1" }, new object[] { "", "text" } }, objectFirst.ResultRows);
		// Column order follows first appearance, so when the string comes first, Result precedes
		// Id in both the columns and the object's row.
		Assert.Equal(new[] { "Result", "Id" }, stringFirst.ResultColumns.Select(c => c.Name));
		Assert.Equal(new[] { new object[] { "text" }, new object[] { "127.0.0.1", 1 } }, stringFirst.ResultRows);
	}

	[Fact]
	public void TextModeReturnsTheHostOutputAsRichTextAndRecordsTheExit()
	{
		var (response, runner) = Run(
			"Write-Host 'plain {x}'\nWrite-Host 'red' -ForegroundColor Red\n" +
			"\"$([char]27)[32mgreen$([char]27)[0m back\" | Out-Host\nWrite-Warning 'careful'\n'not shown'\nexit 3",
			1);

		// Braces are escaped and every line ends in \par. Red becomes \cf12, and ANSI 32 maps to
		// DarkGreen, \cf2. The warning carries yellow on black, while the default gray gets no
		// control word. The pipeline value 'not shown' is absent.
		Assert.Equal(
			"plain \\{x\\}\\par\n{\\cf12 red}\\par\n{\\cf2 green} back\\par\n{\\cf14\\highlight0 WARNING: careful}\\par\n",
			Decoded(response, "ScriptOutput").Replace(Environment.NewLine, "\n"));
		// Text mode adds no records; exit 3 is reported through ShouldExit and ExitCode on the
		// runner.
		Assert.Equal(0, response.TotalRecords);
		Assert.True(runner.ShouldExit);
		Assert.Equal(3, runner.ExitCode);
	}

	[Fact]
	public void AFailingScriptReportsItsException()
	{
		var (objectResponse, _) = Run("throw 'boom'", 0);
		var (textResponse, _) = Run("Write-Host 'before'\nthrow 'boom'", 1);

		// In object mode the message is plain text and starts with the exception type.
		Assert.StartsWith("ExceptionMessage: System.Management.Automation.RuntimeException: boom", Metadata(objectResponse, "ExceptionMessage"));
		// In text mode the output written before the throw is kept, and both rows are Base64.
		Assert.Equal("before\\par", Decoded(textResponse, "ScriptOutput").Trim());
		Assert.Contains("boom", Decoded(textResponse, "ExceptionMessage"));
	}

	[Fact]
	public void CredentialsSendTheScriptOverWinRM()
	{
		// No WSMan client library is on this machine: the remote path ends at the runspace's Open.
		Assert.Throws<PSRemotingTransportException>(() => Run("'hi'", 0, user: "admin"));
	}
}
