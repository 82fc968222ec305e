/*
 * Runs a PowerShell script, either in a local runspace or over WS-Management on the request's
 * destination host, and turns what it produces into a response. Execute chooses the runspace from
 * the request's server context, its credentials and the allowLocalRunspace flag. It then binds
 * parameters read from XML to the script command, runs the script and writes the verbose, error,
 * progress and warning streams as metadata rows. Output goes either into one Base64 ScriptOutput
 * row taken from the host UI, or into a result table whose columns come from the first output
 * object that has properties. The runspace and host fields are set on each call to Execute, and
 * ReportException also reads them.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using RoyalApps.Ansi.Extensions;

using CytaTro.Server.DraroTec;

using DraroTec.ManagementEndpoint.Module.Script;
using DraroTec.ManagementEndpoint.Module.Script.Executors.PowerShell;

#endregion

#pragma warning disable 1591

internal class DynamicFolderScriptRunner
{
    #region Private Fields

    /// <summary>
    /// Full type names that count as simple, filled once by the static constructor with twelve
    /// entries. A property column of one of these types keeps its real type, and a value of one of
    /// these types goes into the row as is; any other type gets a string column.
    /// </summary>
    private static List<string> simpleTypeNames;
    private Runspace runspace;
    private FakeHost host;
    private bool shouldExit;
    private int exitCode;
    /// <summary>
    /// Lock that ReportException takes while it disposes currentPowerShell and clears it.
    /// </summary>
    private object syncRoot = new object();
    private const string ComputerNamePropertyName = "__ComputerName";
    /// <summary>
    /// Holds the PowerShell instance that ReportException creates, only while that call runs; it is
    /// set back to null once disposed.
    /// </summary>
    private PowerShell currentPowerShell;
    private string resultValue = string.Empty;

    #endregion

    #region Public Properties

    public bool ShouldExit
    {
        get
        {
            return shouldExit;
        }
        set
        {
            shouldExit = value;
        }
    }

    public int ExitCode
    {
        get
        {
            return exitCode;
        }
        set
        {
            exitCode = value;
        }
    }

    #endregion

    #region Constructors and Destructors

    static DynamicFolderScriptRunner()
    {
        simpleTypeNames = new List<string>();            
        simpleTypeNames.Add("System.Int16");
        simpleTypeNames.Add("System.Int32");
        simpleTypeNames.Add("System.Int64");
        simpleTypeNames.Add("System.Boolean");
        simpleTypeNames.Add("System.Double");
        simpleTypeNames.Add("System.Single");
        simpleTypeNames.Add("System.Decimal");
        simpleTypeNames.Add("System.DateTime");
        simpleTypeNames.Add("System.Byte");
        simpleTypeNames.Add("System.UInt16");
        simpleTypeNames.Add("System.UInt32");
        simpleTypeNames.Add("System.UInt64");
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Formats an exception the way the console would and writes it to the host as an error line.
    /// An exception that carries an ErrorRecord is reported through that record; any other
    /// exception is wrapped in a new record with the id UnknownError. The record is piped as $input
    /// into out-string on the runspace field, so Execute must have set runspace and host first. A
    /// null exception does nothing.
    /// </summary>
    private void ReportException(Exception exception)
    {
        if (exception != null)
        {
            object error;
            if (exception is IContainsErrorRecord errorRecordContainer)
            {
                error = errorRecordContainer.ErrorRecord;
            }
            else
            {
                error = new ErrorRecord(exception, "UnknownError", ErrorCategory.NotSpecified, null);
            }

            Collection<PSObject> result;
            // Kept in the field for the length of the call; the finally block disposes it even
            // when Invoke throws.
            currentPowerShell = PowerShell.Create();
            currentPowerShell.Runspace = runspace;

            try
            {
                currentPowerShell.AddScript("$input").AddCommand("out-string");

                PSDataCollection<object> psInput = new PSDataCollection<object>();
                psInput.Add(error);
                // Completing the collection marks the end of input, so $input yields exactly this
                // one record and the pipeline can finish instead of waiting for more.
                psInput.Complete();
                result = currentPowerShell.Invoke(psInput);

                if (result.Count > 0)
                {
                    var errorText = result[0].BaseObject as string;
                    if (!string.IsNullOrEmpty(errorText))
                    {
                        // Drops the last two characters, the line break that ends out-string's
                        // text, before writing the line.
                        host.UI.WriteErrorLine(errorText.Substring(0, errorText.Length - 2));
                    }
                }
            }
            finally
            {
                lock (syncRoot)
                {
                    currentPowerShell.Dispose();
                    currentPowerShell = null;
                }
            }
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Runs the script once and fills the response. Exceptions from creating the runspace, parsing
    /// parameterXml or opening the runspace are not caught here and reach the caller. Only failures
    /// during Invoke and result handling are caught and written as an ExceptionMessage metadata
    /// row.
    /// </summary>
    public void Execute(string script, DraroTecRequest request, ResponseBuilder response, string parameterXml, int bufferWidth, int bufferHeight, RichTextColor foregroundColor, RichTextColor backgroundColor, int outputMode, bool useParameterValueString, bool useSsl, bool skipCertificateChecks, string authentication, bool allowLocalRunspace)
    {
        var rowCount = 0;
        host = new FakeHost(this, bufferWidth, bufferHeight, foregroundColor, backgroundColor);
        var destinationProtocol = "http";
        var destinationPort = 5985;

        if (useSsl)
        {
            destinationProtocol = "https";
            destinationPort = 5986;
        }

        // IsLocalHost swallows DNS errors and returns false, so a name that cannot be resolved is
        // used as given; a name that resolves to this machine, such as localhost, becomes
        // 127.0.0.1.
        bool isLocalConnection = IsLocalHost(request.DestinationHostnames);
        string destinationHostname = isLocalConnection ? "127.0.0.1" : request.DestinationHostnames;

        Uri serverUri = new Uri(string.Format("{0}://{1}:{2}", destinationProtocol, destinationHostname, destinationPort));

        bool hasServerContext = request.ServerContext != null;
        bool useLocalRunspace;
        // With allowLocalRunspace set, a local runspace is used only if there is no server context
        // and both username and password are null or empty. Without it, the lack of a server
        // context alone picks the local runspace, whatever credentials are given.
        if (allowLocalRunspace)
        {
            useLocalRunspace = !hasServerContext && string.IsNullOrEmpty(request.DestinationUsername) && string.IsNullOrEmpty(request.DestinationPassword);
        }
        else
        {
            useLocalRunspace = !hasServerContext;
        }

        if (useLocalRunspace)
        {
            // A local runspace runs the script in this process with the fake host; serverUri and
            // the credentials are not used on this path.
            runspace = RunspaceFactory.CreateRunspace(host);
        }
        else
        {
            WSManConnectionInfo connectionInfo = new WSManConnectionInfo(serverUri);

            // The credential and the authentication mechanism are set only when both values differ
            // from the empty string; otherwise the connection keeps the WSManConnectionInfo
            // defaults.
            if (request.DestinationUsername != string.Empty && request.DestinationPassword != string.Empty)
            {
                string destinationUsername = request.DestinationUsername;
                // A name without a domain part is qualified with .\ so it names an account on the
                // destination machine: "admin" becomes ".\admin", while "DOMAIN\admin" keeps its
                // domain.
                if (string.IsNullOrWhiteSpace(GetDomainName(destinationUsername)))
                {
                    destinationUsername = @".\" + destinationUsername;
                }

                connectionInfo.Credential = new PSCredential(destinationUsername, ToSecureString(request.DestinationPassword));
                // authentication must not be null here, because GetAuthenticationMechanism
                // lowercases it.
                connectionInfo.AuthenticationMechanism = GetAuthenticationMechanism(authentication);
            }

            // One flag turns off all three certificate checks together.
            connectionInfo.SkipCACheck = skipCertificateChecks;
            connectionInfo.SkipCNCheck = skipCertificateChecks;
            connectionInfo.SkipRevocationCheck = skipCertificateChecks;

            runspace = RunspaceFactory.CreateRunspace(host, connectionInfo);
        }

        // Both the runspace and the PowerShell instance are disposed when Execute leaves,
        // including on the early return in output mode 1.
        using (runspace)
        {
            using (var powerShell = PowerShell.Create())
            {
                // Script
                powerShell.AddScript(script);

                // Parameters
                if (string.IsNullOrWhiteSpace(parameterXml) == false)
                {
                    // Each ParamConfigItem becomes a named parameter, and useParameterValueString
                    // chooses between the item's ParameterValueString and ParameterValue.
                    // Malformed XML throws here, before the try below.
                    ParamConfig paramObj = Deserialize<ParamConfig>(parameterXml);

                    foreach (ParamConfigItem item in paramObj.ParamConfigItems)
                    {
                        CommandParameter param = new CommandParameter(item.ParameterName,
                            useParameterValueString ? item.ParameterValueString : item.ParameterValue);

                        // Commands[0] is the script added above, so the parameters bind to it and
                        // not to Out-String.
                        powerShell.Commands.Commands[0].Parameters.Add(param);
                    }
                }

                // Out-String
                if (outputMode == 1)
                {
                    // Output mode 1 appends Out-String as Commands[1]; merging the script's error
                    // and output results into it sends both to Out-String.
                    powerShell.AddCommand("Out-String");
                    powerShell.Commands.Commands[1].MergeUnclaimedPreviousCommandResults = PipelineResultTypes.Error | PipelineResultTypes.Output;
                }

                // The runspace is opened only after the pipeline is built and outside the try, so
                // a failed local start or remote connection throws to the caller.
                runspace.Open();
                powerShell.Runspace = runspace;

                try
                {
                    var psOutputs = new List<PSObject>();
                    powerShell.Invoke(null, psOutputs);

                    // The stream rows are added before any output handling, so all four appear in
                    // both output modes and ahead of the table rows.
                    AddStreamMetadata(response, powerShell);

                    if (outputMode == 1)
                    {
                        // The ScriptOutput row carries the host UI's Output text, encoded as UTF-8
                        // and then Base64. TotalRecords is 0 on this path because no table rows
                        // are added.
                        var userInterface = host.UI as FakeHostUserInterface;
                        byte[] messageBytes = Encoding.UTF8.GetBytes(userInterface.Output);
                        response.AddMetadataTableRow("ScriptOutput", Convert.ToBase64String(messageBytes));
                        response.TotalRecords = 0;
                        response.ReturnCode = 0;

                        return;
                    }

                    if (psOutputs != null)
                    {
                        var propertyTypes = new Dictionary<string, Type>();
                        var columnsAreCreated = false;
                        // Each non-null output becomes one row. The columns are fixed by the first
                        // output object that has properties, and later objects are read against
                        // those same columns.
                        foreach (var result in psOutputs)
                        {
                            if (result == null)
                                continue;

                            // Strings and objects with no properties go into a single "Result"
                            // column, and that column is added once only, by the first item of
                            // either kind. Later items reuse it, and a string row has a cell for
                            // each column, with its text in the Result cell.
                            if ((result.BaseObject is string) || (result.Properties.Any() == false))
                            {
                                var row = new ArrayList();

                                if (propertyTypes.TryAdd("Result", typeof(string)))
                                {
                                    response.AddResultTableColumn("Result", "Result", typeof(string), true, false);
                                }

                                foreach (var key in propertyTypes.Keys)
                                {
                                    row.Add(key == "Result" ? result.BaseObject.ToString() : string.Empty);
                                }

                                response.AddResultTableRow(row.ToArray());
                                rowCount++;
                            }
                            else
                            {
                                // Column creation runs only for the first object that has
                                // properties.
                                if (!columnsAreCreated)
                                {
                                    foreach (var prop in result.Properties)
                                    {
                                        var name = prop.Name;

                                        // Script properties and a property named Result (that
                                        // column holds the destination hostname) get no column,
                                        // and a property whose type cannot be loaded is skipped
                                        // through the empty catch.
                                        if (prop is PSScriptProperty || name == "Result")
                                        {
                                            continue;
                                        }

                                        try
                                        {
                                            // For a property typed System.Int32, GetFullTypeName
                                            // returns the name unchanged, Type.GetType loads it,
                                            // and because it is in simpleTypeNames the column is
                                            // typed Int32. A System.TimeSpan property also loads,
                                            // but it gets a string column.
                                            var fullTypeName = GetFullTypeName(prop.TypeNameOfValue);
                                            var type = Type.GetType(fullTypeName, true);

                                            if (type == null)
                                            {
                                                continue;
                                            }

                                            // Both branches store the loaded type, which the row
                                            // loop uses to pick a conversion; only the column's
                                            // declared type differs.
                                            if (IsSimpleType(fullTypeName))
                                            {
                                                propertyTypes.Add(name, type);
                                                response.AddResultTableColumn(name, name, type, true, true);
                                            }
                                            else
                                            {
                                                propertyTypes.Add(name, type);
                                                response.AddResultTableColumn(name, name, typeof(string), true, true);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }

                                    // "Result" is added last, so it is the final column of an
                                    // object row unless a string row added it first. It holds the
                                    // destination hostname, not a value taken from the object.
                                    if (propertyTypes.TryAdd("Result", typeof(string)))
                                    {
                                        response.AddResultTableColumn("Result", "Result", typeof(string), true, false);
                                    }

                                    columnsAreCreated = true;
                                }

                                var row = new ArrayList();

                                // Each cell is converted according to the type stored for its key
                                // when the columns were created, not according to the value's own
                                // type.
                                foreach (var key in propertyTypes.Keys)
                                {
                                    if (key == "Result")
                                    {
                                        row.Add(destinationHostname);
                                        continue;
                                    }

                                    if (result.Properties[key] is PSScriptProperty)
                                    {
                                        continue;
                                    }

                                    try
                                    {
                                        // Type.ToString gives the full name, such as System.Int32,
                                        // which is the form that simpleTypeNames holds.
                                        var typeName = propertyTypes[key]?.ToString() ?? "";

                                        if (IsSimpleType(typeName))
                                        {
                                            try
                                            {
                                                var value = result.Properties[key].Value;

                                                if (value != null)
                                                {
                                                    // A simple column keeps the value only if its
                                                    // runtime type is also simple. For example, an Int32
                                                    // column with the value 42 gets 42 as an int, while
                                                    // a null or non-simple value gives an empty cell.
                                                    if (IsSimpleType(value.GetType().ToString()))
                                                    {
                                                        row.Add(value);
                                                    }
                                                    else
                                                    {
                                                        row.Add(string.Empty);
                                                    }
                                                }
                                                else
                                                {
                                                    row.Add(string.Empty);
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                row.Add(string.Empty);
                                            }
                                        }
                                        else if (typeName == "System.TimeSpan")
                                        {
                                            // A null or non-TimeSpan value makes this cast throw,
                                            // and the cell is then filled by the outer catch.
                                            TimeSpan timeSpanResult = (TimeSpan)result.Properties[key].Value;
                                            // The TimeSpan is divided into milliseconds: 10,000
                                            // ticks make up one millisecond. For example, 1.5
                                            // seconds is 15,000,000 ticks, which gives "1500".
                                            long ticks = timeSpanResult.Ticks / TimeSpan.TicksPerMillisecond;
                                            row.Add(ticks.ToString());
                                        }
                                        else if (typeName == "System.String[]")
                                        {
                                            // Array values are joined with "; ", so {"a", "b"}
                                            // becomes "a; b"; the UInt16 branch below turns {1, 2}
                                            // into "1; 2".
                                            row.Add(string.Join("; ", (string[])result.Properties[key].Value));
                                        }
                                        else if (typeName == "System.UInt16[]")
                                        {
                                            row.Add(string.Join("; ", (ushort[])result.Properties[key].Value));
                                        }
                                        else
                                        {
                                            try
                                            {
                                                // Any other column holds the value's ToString text;
                                                // a null value throws here, and the cell gets the
                                                // fixed text NON-HANDLED VALUE.
                                                row.Add(result.Properties[key].Value.ToString());
                                            }
                                            catch
                                            {
                                                row.Add("NON-HANDLED VALUE");
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // When a conversion fails outside the inner handlers, as
                                        // the TimeSpan cast can, the cell holds a bare object
                                        // instead of text.
                                        row.Add(new object());
                                    }

                                }

                                response.AddResultTableRow(row.ToArray());
                                rowCount++;
                            }
                        }

                        // ReturnCode is set to 0 only when the run completes without an exception;
                        // the catch below leaves it as it was.
                        response.ReturnCode = 0;
                    }
                }

                catch (Exception exception)
                {
                    // In output mode 1 both rows are Base64 of UTF-8 text, and the exception row
                    // carries only the inner exception, so an exception without one yields just
                    // the prefix. In other modes the full exception text is written without
                    // encoding.
                    if (outputMode == 1)
                    {
                        var userInterface = host.UI as FakeHostUserInterface;
                        byte[] messageBytes = Encoding.UTF8.GetBytes(userInterface.Output);
                        response.AddMetadataTableRow("ScriptOutput", Convert.ToBase64String(messageBytes));

                        byte[] exceptionBytes = Encoding.UTF8.GetBytes("ExceptionMessage: " + exception.InnerException);
                        response.AddMetadataTableRow("ExceptionMessage", Convert.ToBase64String(exceptionBytes));
                    }
                    else
                    {
                        response.AddMetadataTableRow("ExceptionMessage", "ExceptionMessage: " + exception);
                    }
                }

                // Reached after a normal table run and after a caught exception, where it counts
                // only the rows added before the failure; the return in mode 1 skips it.
                response.TotalRecords = rowCount;
            }
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Maps a case-insensitive name to a WS-Management mechanism: "default" gives
    /// NegotiateWithImplicitCredential, "ntlm" gives Negotiate, and any unlisted name falls back to
    /// Default. A null name throws.
    /// </summary>
    private static AuthenticationMechanism GetAuthenticationMechanism(string authentication)
    {
        switch (authentication.ToLower())
        {
            case "basic":
                return AuthenticationMechanism.Basic;
            case "digest":
                return AuthenticationMechanism.Digest;
            case "default":
                return AuthenticationMechanism.NegotiateWithImplicitCredential;
            case "kerberos":
                return AuthenticationMechanism.Kerberos;
            case "ntlm":
                return AuthenticationMechanism.Negotiate;
            case "credssp":
                return AuthenticationMechanism.Credssp;
            default:
                return AuthenticationMechanism.Default;
        }
    }

    /// <summary>
    /// Case-sensitive lookup among the twelve full names: "System.Int32" matches, but "Int32" and
    /// "System.String" do not.
    /// </summary>
    private static bool IsSimpleType(string typeName)
    {
        return simpleTypeNames.Contains(typeName);
    }

    /// <summary>
    /// Copies the password one character at a time into a new SecureString; an empty password gives
    /// an empty one, and null throws.
    /// </summary>
    private static SecureString ToSecureString(string password)
    {
        SecureString securePassword = new SecureString();

        for (int i = 0; i < password.Length; i++)
        {
            securePassword.AppendChar(password[i]);
        }

        return securePassword;
    }

    /// <summary>
    /// Returns the part before the first backslash, so "DOMAIN\admin" gives "DOMAIN" and ".\admin"
    /// gives "."; a name without a backslash gives an empty string.
    /// </summary>
    public static string GetDomainName(string userName)
    {
        if (userName.Contains(@"\"))
        {
            return userName.Split(@"\".ToCharArray())[0];
        }

        return string.Empty;
    }

    /// <summary>
    /// Reads four streams into four metadata rows, which are added even when their text is empty.
    /// ReadAll returns the records and removes them, so a second call for the same run yields empty
    /// text. Verbose messages are joined with no separator, while each error, progress and warning
    /// record becomes a block of "Label : value" lines, each ending in CRLF.
    /// </summary>
    private void AddStreamMetadata(ResponseBuilder response, PowerShell powerShell)
    {
        string text = "";

        foreach (VerboseRecord record in powerShell.Streams.Verbose.ReadAll())
        {
            text += record.Message;
        }

        response.AddMetadataTableRow("powershell-streams-verbose", text);

        text = "";

        foreach (ErrorRecord record in powerShell.Streams.Error.ReadAll())
        {
            // Each error adds its id, details, full exception text, script stack trace and target
            // object.
            text += string.Format("FullyQualifiedErrorId : {0}\r\nErrorDetails : {1}\r\nException : {2}\r\nScriptStackTrace : {3}\r\nTargetObject : {4}\r\n",
                record.FullyQualifiedErrorId,
                record.ErrorDetails,
                record.Exception.ToString(),
                record.ScriptStackTrace,
                record.TargetObject);
        }

        response.AddMetadataTableRow("powershell-streams-error", text);

        text = "";
        foreach (ProgressRecord record in powerShell.Streams.Progress.ReadAll())
        {
            // ProgressRecord uses -1 for PercentComplete and SecondsRemaining when they are not
            // set, and that value is written as is.
            text += string.Format("CurrentOperation : {0}\r\nPercentComplete : {1}\r\nSecondsRemaining : {2}\r\nStatusDescription : {3}\r\n",
                record.CurrentOperation,
                record.PercentComplete,
                record.SecondsRemaining,
                record.StatusDescription);
        }

        response.AddMetadataTableRow("powershell-streams-progress", text);

        text = "";
        foreach (WarningRecord record in powerShell.Streams.Warning.ReadAll())
        {
            text += string.Format("FullyQualifiedWarningId : {0}\r\nMessage : {1}\r\n", record.FullyQualifiedWarningId, record.Message);
        }

        response.AddMetadataTableRow("powershell-streams-warning", text);
    }

    /// <summary>
    /// Concatenates each record's Message with no separator: "a" and "b" give "ab", and an empty
    /// sequence gives an empty string.
    /// </summary>
    private string JoinMessages(IEnumerable<InformationalRecord> records)
    {
        string text = "";
        foreach (InformationalRecord record in records)
        {
            text += record.Message;
        }

        return text;
    }

    /// <summary>
    /// Picks a case by the name's length and one character, then compares the whole name; null and
    /// any name that matches no case are returned unchanged. For example, "System.DateTime" has 15
    /// characters, is compared only with "System.UInt16", and so comes back as is.
    /// </summary>
    private string GetFullTypeName(string typeName)
    {
        if (typeName != null)
        {
            switch (typeName.Length)
            {
                case 5:
                    switch (typeName[4])
                    {
                        case '1':
                            if (typeName == "System.Char")
                            {
                                return "Char";
                            }

                            break;
                        case '3':
                            if (typeName == "System.Int16")
                            {
                                return "Int16";
                            }

                            break;
                        case '6':
                            if (typeName == "System.Int64")
                            {
                                return "Int64";
                            }

                            break;
                    }
                    break;
                case 6:
                    switch (typeName[3])
                    {
                        case '1':
                            if (typeName == "System.Int16")
                            {
                                return "Int16";
                            }

                            break;
                        case '3':
                            if (typeName == "System.Int32")
                            {
                                return "Int32";
                            }

                            break;
                        case '6':
                            if (typeName == "System.UInt64")
                            {
                                return "UInt64";
                            }

                            break;
                    }
                    break;
                case 7:
                    switch (typeName[0])
                    {
                        case 's':
                            if (typeName == "System.Void")
                            {
                                return "Void";
                            }

                            break;
                        case 'S':
                            if (typeName == "System.Byte")
                            {
                                return "Byte";
                            }

                            break;
                    }
                    break;
                case 12:
                    if (typeName == "System.UInt32")
                    {
                        return "UInt32";
                    }

                    break;
                case 15:
                    if (typeName == "System.UInt16")
                    {
                        return "UInt16";
                    }

                    break;
                case 20:
                    if (typeName == "System.DateTime")
                    {
                        return "DateTime";
                    }

                    break;
                case 21:
                    break;
                case 22:
                    if (typeName == "System.Management.ManagementObject")
                    {
                        return "ManagementObject";
                    }

                    break;
                case 26:
                    if (typeName == "System.Diagnotics.FileVersionInfo")
                    {
                        return "Diagnotics.FileVersionInfo";
                    }

                    break;
            }
        }

        return typeName;
    }

    /// <summary>
    /// Builds the text powershell.exe -file, an opening quote and a newline, then " -Name" for each
    /// item in order and a closing quote; items A and B end the text with -A -B followed by the
    /// quote.
    /// </summary>
    private string BuildCommandLine(ParamConfig paramConfig)
    {
        string commandLine = "powershell.exe -file \"" + System.Environment.NewLine;

        foreach (var currentParam in paramConfig.ParamConfigItems)
        {
            commandLine += string.Format(" -{0}", currentParam.ParameterName);
        }

        commandLine = commandLine.TrimEnd(',');

        commandLine += "\"";

        return commandLine;
    }

    /// <summary>
    /// Deserializes the XML into T with XmlSerializer. Turning CheckCharacters off lets the reader
    /// accept characters that XML would otherwise reject, while malformed XML or a root that does
    /// not match T throws InvalidOperationException.
    /// </summary>
    public static T Deserialize<T>(string xml)
    {
        var settings = new XmlReaderSettings { CheckCharacters = false };
        using (var textReader = new StringReader(xml))
        {
            using (var xmlReader = XmlReader.Create(textReader, settings))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(xmlReader);
            }
        }
    }

    /// <summary>
    /// True when any address of hostname is a loopback address or equals an address of this
    /// machine's own host name. Any resolution error, including a null or unknown name, yields
    /// false.
    /// </summary>
    public static bool IsLocalHost(string hostname)
    {
        try
        {
            var hostAddresses = Dns.GetHostAddresses(hostname);
            var localAddresses = Dns.GetHostAddresses(Dns.GetHostName());
            foreach (var hostAddress in hostAddresses)
            {
                if (IPAddress.IsLoopback(hostAddress))
                {
                    return true;
                }
                foreach (var localAddress in localAddresses)
                {
                    if (hostAddress.Equals(localAddress))
                    {
                        return true;
                    }
                }
            }
        }
        catch
        {
        }

        return false;
    }

    #endregion
}
