/*
 * Turns text settings into PowerShell-facing values: a SecureString, an AuthenticationMechanism,
 * option text, parameter names mapped onto a fixed set of common names, and a script header built
 * from a parameter configuration. It also copies the verbose, error, progress and warning streams
 * of a PowerShell instance into a response, deserializes XML into any type T, and checks whether a
 * host resolves to this computer. The only state shared across calls is the static
 * commonParameters list, built once by the static constructor and read by IsCommonParameter. Every
 * member follows one shape: locals start at their defaults, the body runs in a try, and the catch
 * hands the exception and those locals to DirectoryManagerEditorTable before a bare throw rethrows
 * it with its original stack trace.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Net;
namespace DraroTec.ManagementEndpoint.Module.Script{
	/// <summary>
/// Executes PowerShell script
/// </summary>
internal sealed class ScriptExecutor
{
	private const System.Int64 LogLimit=10000L;
	/// <summary>
	/// Filled once by the static constructor and after that only read, by IsCommonParameter; every
	/// name NormalizeParameterName can return is one of its entries.
	/// </summary>
	private static readonly List<System.String>commonParameters;
	private object syncRoot=new object();
	//Runspace for rendering
	private Runspace runspace;
	//Settings
	private BookmarkSettingsEditorTable settings;
	//Name of computer
	private const String ComputerNameVariable="__ComputerName";
	/// <summary>
	/// Starts false as a default Boolean and in this class changes only through the IsInitialized
	/// setter.
	/// </summary>
	private Boolean initialized;
	//Timeout of activation
	private Int32 timeout;
	//Hold last error (need to send to client later)
	private String lastError=String.Empty;
	//Current extecutor
	private System.Management.Automation.PowerShell executor;
	/// <summary>
	/// Init log
	/// </summary>
	static ScriptExecutor()
	{
		// Runs once, before the first use of the type, so commonParameters is complete before
		// IsCommonParameter can read it; the list is created first, then twelve names from
		// NetworkSettingsEditorTable are added one call at a time.
		commonParameters=DiskContextEditorTable.IncreaseReference();
		//Add common default parameters
		PartitionConverterEditorTable.IncreaseReference(commonParameters,NetworkSettingsEditorTable.IncreaseReference(1651));
		PartitionConverterEditorTable.IncreaseReference(commonParameters,NetworkSettingsEditorTable.IncreaseReference(2693));
		PartitionConverterEditorTable.IncreaseReference(commonParameters,NetworkSettingsEditorTable.IncreaseReference(2720));
		PartitionConverterEditorTable.IncreaseReference(commonParameters,NetworkSettingsEditorTable.IncreaseReference(2747));
		PartitionConverterEditorTable.IncreaseReference(commonParameters,NetworkSettingsEditorTable.IncreaseReference(2774));
		PartitionConverterEditorTable.IncreaseReference(commonParameters,NetworkSettingsEditorTable.IncreaseReference(2799));
		PartitionConverterEditorTable.IncreaseReference(commonParameters,NetworkSettingsEditorTable.IncreaseReference(2824));
		PartitionConverterEditorTable.IncreaseReference(commonParameters,NetworkSettingsEditorTable.IncreaseReference(2849));
		// Of the twelve names added here, this is the only one that NormalizeParameterName never
		// returns, so it reaches the list without any input name being mapped onto it.
		PartitionConverterEditorTable.IncreaseReference(commonParameters,NetworkSettingsEditorTable.IncreaseReference(3008));
		PartitionConverterEditorTable.IncreaseReference(commonParameters,NetworkSettingsEditorTable.IncreaseReference(2878));
		PartitionConverterEditorTable.IncreaseReference(commonParameters,NetworkSettingsEditorTable.IncreaseReference(2934));
		PartitionConverterEditorTable.IncreaseReference(commonParameters,NetworkSettingsEditorTable.IncreaseReference(2907));
	}
	/// <summary>
	/// True if executor has been initialized
	/// </summary>
	public Boolean IsInitialized
	{get
	{Boolean value=default;
	// The catch passes the exception and the value read so far to QuoteAspect; a bare throw then
	// rethrows it with its stack trace intact.
	try
	{value=initialized;
	return value;
	}
	catch(System.Exception ex)
	{DirectoryManagerEditorTable.QuoteAspect(ex,this,value);
	throw;
	}
	}
	set
	{try
	{initialized=value;
	}
	catch(System.Exception ex)
	{DirectoryManagerEditorTable.QuoteAspect(ex,this,value);
	throw;
	}
	}
	}
	/// <summary>
	/// Timeout of activation
	/// </summary>
	public Int32 Timeout
	{get
	{System.Int32 value=default;
	// Plain read of the timeout field with no range check, so zero or negative values reach
	// whatever consumes Timeout.
	try
	{value=timeout;
	return value;
	}
	catch(System.Exception ex)
	{DirectoryManagerEditorTable.QuoteAspect(ex,this,value);
	throw;
	}
	}
	// Stores any Int32 exactly as given, including zero or negative numbers.
	set
	{try
	{timeout=value;
	}
	catch(System.Exception ex)
	{DirectoryManagerEditorTable.QuoteAspect(ex,this,value);
	throw;
	}
	}
	}
	/// <summary>
	/// Parses authentication mechanism
	/// </summary>
	private static AuthenticationMechanism ParseAuthentication(String value)
	{System.String normalized=default;
	// mechanism starts at the enum default so the catch can report it even when the failure comes
	// before any branch assigns it.
	AuthenticationMechanism mechanism=default;
	try
	{normalized=EmulatorConverterEditorTable.IncreaseReference(value);
	// Branches are tried top to bottom against the normalized text and the first match wins; each
	// casts a number from DriveTokenEditorTable to AuthenticationMechanism, and text that matches
	// no branch falls to the final else instead of throwing.
	if(SelectionStackEditorTable.IncreaseReference(normalized,NetworkSettingsEditorTable.IncreaseReference(1820)))
		mechanism=(AuthenticationMechanism)DriveTokenEditorTable.IncreaseReference(1812);
	else if(SelectionStackEditorTable.IncreaseReference(normalized,NetworkSettingsEditorTable.IncreaseReference(1831)))
		mechanism=(AuthenticationMechanism)DriveTokenEditorTable.IncreaseReference(1816);
	else if(SelectionStackEditorTable.IncreaseReference(normalized,NetworkSettingsEditorTable.IncreaseReference(1846)))
		mechanism=(AuthenticationMechanism)DriveTokenEditorTable.IncreaseReference(1820);
	else if(SelectionStackEditorTable.IncreaseReference(normalized,NetworkSettingsEditorTable.IncreaseReference(1859)))
		mechanism=(AuthenticationMechanism)DriveTokenEditorTable.IncreaseReference(1824);
	else if(SelectionStackEditorTable.IncreaseReference(normalized,NetworkSettingsEditorTable.IncreaseReference(1876)))
		mechanism=(AuthenticationMechanism)DriveTokenEditorTable.IncreaseReference(1828);
	else if(SelectionStackEditorTable.IncreaseReference(normalized,NetworkSettingsEditorTable.IncreaseReference(1895)))
		mechanism=(AuthenticationMechanism)DriveTokenEditorTable.IncreaseReference(1832);
	else
		mechanism=(AuthenticationMechanism)DriveTokenEditorTable.IncreaseReference(1836);
	return mechanism;
	}
	catch(System.Exception ex)
	{DirectoryManagerEditorTable.ListSymbol(ex,value,normalized,mechanism);
	throw;
	}
	}
	/// <summary>
	/// Check that parameter is a common one
	/// </summary>
	private static bool IsCommonParameter(String name)
	{Boolean result=default;
	// The lookup runs against the names as stored in commonParameters, so a caller holding a name
	// that NormalizeParameterName maps should pass it through that method first.
	try
	{result=ServerResolverEditorTable.IncreaseReference(commonParameters,name);
	return result;
	}
	catch(System.Exception ex)
	{DirectoryManagerEditorTable.QuoteAspect(ex,name,result);
	throw;
	}
	}
	/// <summary>
	/// Convert string to SecureString
	/// </summary>
	private static SecureString ToSecureString(String value)
	{SecureString secure=default;
	// secure and result end up as the same instance, but result is assigned only after the loop
	// completes, so the catch reports a null result when copying fails partway.
	String text=default;
	Int32 index=default;
	Char character=default;
	SecureString result=default;
	try
	{secure=IconCollectionEditorTable.IncreaseReference();
	text=value;
	// index starts at a value from DriveTokenEditorTable, and the loop runs while it is below the
	// count PageOptionsEditorTable reports for text.
	index=DriveTokenEditorTable.IncreaseReference(1840);
	while(index<PageOptionsEditorTable.IncreaseReference(text))
	{character=AssistantTokenEditorTable.IncreaseReference(text,index);
	RegistryEventArgsEditorTable.IncreaseReference(secure,character);
	// The step also comes from DriveTokenEditorTable; the loop ends only once index reaches the
	// reported count.
	index+=DriveTokenEditorTable.IncreaseReference(1844);
	}
	result=secure;
	return result;
	}
	catch(System.Exception ex)
	{DirectoryManagerEditorTable.InsertPage(ex,value,secure,text,index,character,result);
	throw;
	}
	}
	/// <summary>
	/// Get option
	/// </summary>
	public static String GetOption(String value)
	{Boolean found=default;
	String option=default;
	// The same NetworkSettingsEditorTable entry serves as the presence test and, after conversion
	// by ToolbarLoaderEditorTable, as the second argument to MenuItemEditorEditorTable.
	try
	{found=ViewAttributeEditorTable.IncreaseReference(value,NetworkSettingsEditorTable.IncreaseReference(378));
	// When found is true, the result is one indexed element of what MenuItemEditorEditorTable
	// returns; otherwise the method returns String.Empty instead of null.
	if(found)
	{option=MenuItemEditorEditorTable.IncreaseReference(value,ToolbarLoaderEditorTable.IncreaseReference(NetworkSettingsEditorTable.IncreaseReference(378)))[DriveTokenEditorTable.IncreaseReference(1848)];
	}
	else option=String.Empty;
	return option;
	}
	catch(System.Exception ex)
	{DirectoryManagerEditorTable.ListSymbol(ex,value,found,option);
	throw;
	}
	}
	/// <summary>
	/// Get verbose records, progress data, error and warning records and send them to client
	/// </summary>
	private void SendStreams(CytaTro.Server.DraroTec.ResponseBuilder response,System.Management.Automation.PowerShell shell)
	{String text=default;
	// All enumerators and current records are declared up front so the catch can report every one
	// of them, whichever stream failed.
	IEnumerator<VerboseRecord> verboseRecords=default;
	VerboseRecord verbose=default;
	IEnumerator<ErrorRecord> errorRecords=default;
	ErrorRecord error=default;
	IEnumerator<ProgressRecord> progressRecords=default;
	ProgressRecord progress=default;
	IEnumerator<WarningRecord> warningRecords=default;
	WarningRecord warning=default;
	try
	{//Print output
	// The streams are handled in a fixed order (verbose, error, progress, warning); text is reset
	// to empty before each, so every response entry holds only its own stream.
	text="";
	// The verbose enumerator is reached from shell through a chain of three calls before
	// StreamStackEditorTable returns it.
	verboseRecords=StreamStackEditorTable.IncreaseReference(MenuEditorEditorTable.IncreaseReference(ToolboxContextEditorTable.IncreaseReference(StreamServiceEditorTable.IncreaseReference(shell))));
	// The finally runs even when reading a record throws; the null check covers a failure that
	// happens before an enumerator was obtained.
	try
	{while(DirectorySetEditorTable.IncreaseReference(verboseRecords))
	{verbose=ToolboxProviderEditorTable.IncreaseReference(verboseRecords);
	// text is rebuilt from its previous value and the record's text on every pass, so it grows
	// with each verbose record.
	text=TreeNodeContextEditorTable.IncreaseReference(text,ProcessOptionsEditorTable.IncreaseReference(verbose));
	}
	}
	finally
	{if(verboseRecords!=null)NetworkStackEditorTable.IncreaseReference(verboseRecords);
	}
	//Send non empty "Output" to client
	MethodDictionaryEditorTable.IncreaseReference(response,NetworkSettingsEditorTable.IncreaseReference(1958),text);
	//Print error
	text="";
	// Errors follow the same pattern; if this part fails, the verbose entry has already been
	// written to response.
	errorRecords=ControlListEditorTable.IncreaseReference(AssistantLoaderEditorTable.IncreaseReference(StubResolverEditorTable.IncreaseReference(StreamServiceEditorTable.IncreaseReference(shell))));
	try
	{while(DirectorySetEditorTable.IncreaseReference(errorRecords))
	{error=MenuEventArgsEditorTable.IncreaseReference(errorRecords);
	// A fresh argument array, sized by DriveTokenEditorTable, is made for each error record, and
	// five slots are filled from that record before formatting.
	object[] errorArgs=AspectSetEditorTable.IncreaseReference(DriveTokenEditorTable.IncreaseReference(1852));
	errorArgs[DriveTokenEditorTable.IncreaseReference(1856)]=VectorSettingsEditorTable.IncreaseReference(error);
	errorArgs[DriveTokenEditorTable.IncreaseReference(1860)]=AspectInvokerEditorTable.IncreaseReference(error);
	errorArgs[DriveTokenEditorTable.IncreaseReference(1864)]=StoreOptionsEditorTable.IncreaseReference(MethodStackEditorTable.IncreaseReference(error));
	errorArgs[DriveTokenEditorTable.IncreaseReference(1868)]=NodeProviderEditorTable.IncreaseReference(error);
	errorArgs[DriveTokenEditorTable.IncreaseReference(1872)]=ConditionTreeEditorTable.IncreaseReference(error);
	// The filled array is formatted with one NetworkSettingsEditorTable template through
	// PackageAttributeEditorTable, and the result is joined onto text.
	text=TreeNodeContextEditorTable.IncreaseReference(text,PackageAttributeEditorTable.IncreaseReference(NetworkSettingsEditorTable.IncreaseReference(1987),errorArgs));
	}
	}
	finally
	{if(errorRecords!=null)NetworkStackEditorTable.IncreaseReference(errorRecords);
	}
	//Send non empty "Error" to client
	MethodDictionaryEditorTable.IncreaseReference(response,NetworkSettingsEditorTable.IncreaseReference(255),text);
	//Progress data
	text="";
	// If progress handling fails, the verbose and error entries are already in response.
	progressRecords=PcitureDesignerEditorTable.IncreaseReference(ProjectTypeEditorTable.IncreaseReference(DeviceOptionsEditorTable.IncreaseReference(StreamServiceEditorTable.IncreaseReference(shell))));
	try
	{while(DirectorySetEditorTable.IncreaseReference(progressRecords))
	{progress=ReferenceEventArgsEditorTable.IncreaseReference(progressRecords);
	// Progress records use the same per-record array approach, with four slots filled from each
	// record.
	object[] progressArgs=AspectSetEditorTable.IncreaseReference(DriveTokenEditorTable.IncreaseReference(1876));
	progressArgs[DriveTokenEditorTable.IncreaseReference(1880)]=LineTokenEditorTable.IncreaseReference(progress);
	progressArgs[DriveTokenEditorTable.IncreaseReference(1884)]=DialogInfoEditorTable.IncreaseReference(progress);
	progressArgs[DriveTokenEditorTable.IncreaseReference(1888)]=AssemblyStackEditorTable.IncreaseReference(progress);
	progressArgs[DriveTokenEditorTable.IncreaseReference(1892)]=VectorConverterEditorTable.IncreaseReference(progress);
	// Each progress record adds one formatted piece, so two records produce two pieces in
	// enumeration order.
	text=TreeNodeContextEditorTable.IncreaseReference(text,PackageAttributeEditorTable.IncreaseReference(NetworkSettingsEditorTable.IncreaseReference(2195),progressArgs));
	}
	}
	finally
	{if(progressRecords!=null)NetworkStackEditorTable.IncreaseReference(progressRecords);
	}
	//Send non empty progress data to client
	MethodDictionaryEditorTable.IncreaseReference(response,NetworkSettingsEditorTable.IncreaseReference(2377),text);
	//Collect warnings
	text="";
	// Warnings are the last stream, so a failure here leaves the three earlier entries already
	// written.
	warningRecords=PluginDictionaryEditorTable.IncreaseReference(RegistryEditorEditorTable.IncreaseReference(ContextDictionaryEditorTable.IncreaseReference(StreamServiceEditorTable.IncreaseReference(shell))));
	try
	{while(DirectorySetEditorTable.IncreaseReference(warningRecords))
	{warning=DirectoryEditorEditorTable.IncreaseReference(warningRecords);
	// Each warning adds one templated piece built from two values read off the record, with no
	// intermediate array.
	text=TreeNodeContextEditorTable.IncreaseReference(text,TemplateSiteEditorTable.IncreaseReference(NetworkSettingsEditorTable.IncreaseReference(2408),ComponentServiceEditorTable.IncreaseReference(warning),ProcessOptionsEditorTable.IncreaseReference(warning)));
	}
	}
	finally
	{if(warningRecords!=null)NetworkStackEditorTable.IncreaseReference(warningRecords);
	}
	//Send non empty "Warning" to client
	MethodDictionaryEditorTable.IncreaseReference(response,NetworkSettingsEditorTable.IncreaseReference(2495),text);
	}
	catch(System.Exception ex)
	{object[] locals=AspectSetEditorTable.IncreaseReference(DriveTokenEditorTable.IncreaseReference(1896));
	// The catch stores twelve values (this, both arguments, text, and each enumerator and current
	// record) in an array sized by DriveTokenEditorTable, then passes it on with the exception
	// before rethrowing.
	locals[DriveTokenEditorTable.IncreaseReference(1900)]=this;
	locals[DriveTokenEditorTable.IncreaseReference(1904)]=response;
	locals[DriveTokenEditorTable.IncreaseReference(1908)]=shell;
	locals[DriveTokenEditorTable.IncreaseReference(1912)]=text;
	locals[DriveTokenEditorTable.IncreaseReference(1916)]=verboseRecords;
	locals[DriveTokenEditorTable.IncreaseReference(1920)]=verbose;
	locals[DriveTokenEditorTable.IncreaseReference(1924)]=errorRecords;
	locals[DriveTokenEditorTable.IncreaseReference(1928)]=error;
	locals[DriveTokenEditorTable.IncreaseReference(1932)]=progressRecords;
	locals[DriveTokenEditorTable.IncreaseReference(1936)]=progress;
	locals[DriveTokenEditorTable.IncreaseReference(1940)]=warningRecords;
	locals[DriveTokenEditorTable.IncreaseReference(1944)]=warning;
	DirectoryManagerEditorTable.IncreaseReference(ex,locals);
	throw;
	}
	}
	//Collect record during code execution
	/// <summary>
	/// Process IEnumerable
	/// </summary>
	private String CollectRecords(IEnumerable<InformationalRecord>records)
	{string text=default;
	// Any sequence of InformationalRecord is accepted, so one method can serve several record
	// streams.
	IEnumerator<InformationalRecord> enumerator=default;
	InformationalRecord record=default;
	string result=default;
	try
	{text="";
	// The enumerator comes from MenuItemStackEditorTable and is handed to NetworkStackEditorTable
	// in the finally block, whether or not reading a record fails.
	enumerator=MenuItemStackEditorTable.IncreaseReference(records);
	try
	{while(DirectorySetEditorTable.IncreaseReference(enumerator))
	{record=WindowManagerEditorTable.IncreaseReference(enumerator);
	text=TreeNodeContextEditorTable.IncreaseReference(text,ProcessOptionsEditorTable.IncreaseReference(record));
	}
	}
	finally
	{if(enumerator!=null)NetworkStackEditorTable.IncreaseReference(enumerator);
	}
	result=text;
	return result;
	}
	catch(System.Exception ex)
	{DirectoryManagerEditorTable.InsertPage(ex,this,records,text,enumerator,record,result);
	throw;
	}
	}
	/// <summary>
	/// Maps parameter name to the name of a common parameter
	/// </summary>
	private String NormalizeParameterName(String name)
	{String value=default;
	// hash is computed from the name and passed to the catch handler; the branches below compare
	// value directly against each string.
	UInt32 hash=default;
	String result=default;
	try
	{value=name;
	hash=QueueManagerEditorTable.IncreaseReference(value);
	// Comparisons run top to bottom and the first match wins; each of the eleven results is a name
	// the static constructor put into commonParameters, and any other name is returned unchanged,
	// so for unmatched input result equals name.
	if(SelectionStackEditorTable.IncreaseReference(value,NetworkSettingsEditorTable.IncreaseReference(2524)))
		result=NetworkSettingsEditorTable.IncreaseReference(1651);
	else if(SelectionStackEditorTable.IncreaseReference(value,NetworkSettingsEditorTable.IncreaseReference(2537)))
		result=NetworkSettingsEditorTable.IncreaseReference(2693);
	else if(SelectionStackEditorTable.IncreaseReference(value,NetworkSettingsEditorTable.IncreaseReference(2550)))
		result=NetworkSettingsEditorTable.IncreaseReference(2720);
	else if(SelectionStackEditorTable.IncreaseReference(value,NetworkSettingsEditorTable.IncreaseReference(2563)))
		result=NetworkSettingsEditorTable.IncreaseReference(2747);
	else if(SelectionStackEditorTable.IncreaseReference(value,NetworkSettingsEditorTable.IncreaseReference(2576)))
		result=NetworkSettingsEditorTable.IncreaseReference(2774);
	else if(SelectionStackEditorTable.IncreaseReference(value,NetworkSettingsEditorTable.IncreaseReference(2587)))
		result=NetworkSettingsEditorTable.IncreaseReference(2799);
	else if(SelectionStackEditorTable.IncreaseReference(value,NetworkSettingsEditorTable.IncreaseReference(2598)))
		result=NetworkSettingsEditorTable.IncreaseReference(2824);
	else if(SelectionStackEditorTable.IncreaseReference(value,NetworkSettingsEditorTable.IncreaseReference(2609)))
		result=NetworkSettingsEditorTable.IncreaseReference(2849);
	else if(SelectionStackEditorTable.IncreaseReference(value,NetworkSettingsEditorTable.IncreaseReference(2624)))
		result=NetworkSettingsEditorTable.IncreaseReference(2878);
	else if(SelectionStackEditorTable.IncreaseReference(value,NetworkSettingsEditorTable.IncreaseReference(2639)))
		result=NetworkSettingsEditorTable.IncreaseReference(2907);
	else if(SelectionStackEditorTable.IncreaseReference(value,NetworkSettingsEditorTable.IncreaseReference(2652)))
		result=NetworkSettingsEditorTable.IncreaseReference(2934);
	else
		result=name;
	return result;
	}
	catch(System.Exception ex)
	{DirectoryManagerEditorTable.FormatDirectory(ex,this,name,value,hash,result);
	throw;
	}
	}
	/// <summary>
	/// Builds the start of the script from the parameter configuration
	/// </summary>
	private String BuildScriptHeader(DraroTec.ManagementEndpoint.Module.Script.Executors.PowerShell.ParamConfig config)
	{String text=default;
	// List<T>.Enumerator is a struct, so it is passed by ref to the MoveNext and Current helpers;
	// passed by value, each call would work on a copy and the loop would never advance.
	List<DraroTec.ManagementEndpoint.Module.Script.Executors.PowerShell.ParamConfigItem>.Enumerator enumerator=default;
	DraroTec.ManagementEndpoint.Module.Script.Executors.PowerShell.ParamConfigItem item=default;
	String result=default;
	try
	{//Create need start of powershell script
	// The script text begins with a fixed template joined to a value from ClientTreeEditorTable,
	// before any parameter is added.
	text=TreeNodeContextEditorTable.IncreaseReference(NetworkSettingsEditorTable.IncreaseReference(2965),ClientTreeEditorTable.IncreaseReference());
	enumerator=FileManagerEditorTable.IncreaseReference(ResourceSerializerEditorTable.IncreaseReference(config));
	try
	{while(DialogContextEditorTable.IncreaseReference(ref enumerator))
	{item=TreeNodeTableEditorTable.IncreaseReference(ref enumerator);
	// Each configured item adds one templated piece; with an empty configuration nothing is added
	// and only the fixed start and end remain.
	text=TreeNodeContextEditorTable.IncreaseReference(text,ImageSiteEditorTable.IncreaseReference(NetworkSettingsEditorTable.IncreaseReference(2978),DialogEventArgsEditorTable.IncreaseReference(item)));
	}
	}
	finally
	{enumerator.Dispose();
	}
	//Remove last comma and add end of PowerShell script
	char[] trimChars=ToolbarOptionsEditorTable.IncreaseReference(DriveTokenEditorTable.IncreaseReference(2004));
	// The trim array is sized and filled from DriveTokenEditorTable, with one slot set to a
	// character code cast to char.
	trimChars[DriveTokenEditorTable.IncreaseReference(2008)]=(char)DriveTokenEditorTable.IncreaseReference(2012);
	// Trimming happens before the closing template is appended, so it acts only on the end of the
	// parameter list, not on the closing text.
	text=TreeNodeContextEditorTable.IncreaseReference(FunctionDictionaryEditorTable.IncreaseReference(text,trimChars),NetworkSettingsEditorTable.IncreaseReference(3005));
	result=text;
	return result;
	}
	catch(System.Exception ex)
	{DirectoryManagerEditorTable.InsertPage(ex,this,config,text,enumerator,item,result);
	throw;
	}
	}
	/// <summary>
	/// Converts executor results to T
	/// </summary>
	public static T Deserialize<T>(String xml)
	{XmlReaderSettings settings=default;
	// settings stays default until readerSettings is fully configured, so the catch reports either
	// nothing or the finished settings.
	StringReader stringReader=default;
	var reader=default(XmlReader);
	XmlSerializer serializer=default;
	var result=default(T);
	try
	{//Prepare deserializator
	var readerSettings=FunctionLoaderEditorTable.IncreaseReference();
	ActivatorSetEditorTable.IncreaseReference(readerSettings,DriveTokenEditorTable.IncreaseReference(2016)!=0);
	// A null XmlResolver stops the reader from resolving external resources, such as DTDs or
	// entities the XML refers to.
	readerSettings.XmlResolver=null;
	settings=readerSettings;
	// The string reader is handed to NetworkStackEditorTable in the outer finally, after the inner
	// finally has done the same for the XmlReader built on it.
	stringReader=XmlFileDesignerEditorTable.IncreaseReference(xml);
	try
	{reader=SolutionEditorTable.IncreaseReference(stringReader,settings);
	try
	{serializer=WindowStackEditorTable.IncreaseReference(NetworkSerializerEditorTable.IncreaseReference(typeof(T).TypeHandle));
	result=(T)IconInfoEditorTable.IncreaseReference(serializer,reader);
	}
	finally
	{if(reader!=null)NetworkStackEditorTable.IncreaseReference(reader);
	}
	}
	finally
	{if(stringReader!=null)NetworkStackEditorTable.IncreaseReference(stringReader);
	}
	return result;
	}
	catch(System.Exception ex)
	{DirectoryManagerEditorTable.InsertPage(ex,xml,settings,stringReader,reader,serializer,result);
	throw;
	}
	}
	//Checks that IP OK
	/// <summary>
	/// True if the host is a loopback address or one of the addresses of this computer
	/// </summary>
	public static bool IsLocalHost(string host)
	{IPAddress[]hostAddresses=default,localAddresses=default,addresses=default;
	// All locals are declared before the try so the outer catch can report each of them.
	Int32 i=default;
	var address=default(IPAddress);
	Boolean isLoopback=default,result=default;
	System.Net.IPAddress[]locals=default;
	Int32 j=default;
	System.Net.IPAddress local=default;
	Boolean isEqual=default;
	try
	{try
	{hostAddresses=DialogTokenEditorTable.IncreaseReference(host);
	// Local addresses are resolved from the StubServiceEditorTable value before the loop, so this
	// lookup runs even when the first host address is a loopback address.
	localAddresses=DialogTokenEditorTable.IncreaseReference(StubServiceEditorTable.IncreaseReference());
	addresses=hostAddresses;
	// Each host address is checked for loopback first, which returns at once; otherwise it is
	// compared with every local address, and the first match ends the method.
	for(i=DriveTokenEditorTable.IncreaseReference(2020);i<(Int32)XmlFileStreamEditorTable.IncreaseReference(addresses);i+=DriveTokenEditorTable.IncreaseReference(2040))
	{address=addresses[i];
	isLoopback=RegistryTableEditorTable.IncreaseReference(address);
	if(isLoopback)
	{result=DriveTokenEditorTable.IncreaseReference(2024)!=0;return result;}
	locals=localAddresses;
	for(j=DriveTokenEditorTable.IncreaseReference(2028);j<(Int32)XmlFileStreamEditorTable.IncreaseReference(locals);j+=DriveTokenEditorTable.IncreaseReference(2036))
	{local=locals[j];
	// Equality between the two addresses is decided by CommandSetEditorTable; a match returns the
	// value from DriveTokenEditorTable at once.
	isEqual=CommandSetEditorTable.IncreaseReference(address,local);
	if(isEqual)
	{result=DriveTokenEditorTable.IncreaseReference(2032)!=0;return result;
	}
	}
	}
	}
	catch
	{}result=DriveTokenEditorTable.IncreaseReference(2044)!=0;
	// The empty catch swallows any failure during resolution or comparison, such as an
	// unresolvable host name, and control falls through to the fallback result; so the outer catch
	// sees only failures from that last assignment.
	return result;
	}
	catch(System.Exception ex)
	{object[] values=AspectSetEditorTable.IncreaseReference(DriveTokenEditorTable.IncreaseReference(2048));
	values[DriveTokenEditorTable.IncreaseReference(2052)]=host;
	values[DriveTokenEditorTable.IncreaseReference(2056)]=hostAddresses;
	values[DriveTokenEditorTable.IncreaseReference(2060)]=localAddresses;
	values[DriveTokenEditorTable.IncreaseReference(2064)]=addresses;
	values[DriveTokenEditorTable.IncreaseReference(2068)]=i;
	values[DriveTokenEditorTable.IncreaseReference(2072)]=address;
	values[DriveTokenEditorTable.IncreaseReference(2076)]=isLoopback;
	values[DriveTokenEditorTable.IncreaseReference(2080)]=result;
	values[DriveTokenEditorTable.IncreaseReference(2084)]=locals;
	values[DriveTokenEditorTable.IncreaseReference(2088)]=j;
	values[DriveTokenEditorTable.IncreaseReference(2092)]=local;
	values[DriveTokenEditorTable.IncreaseReference(2096)]=isEqual;
	DirectoryManagerEditorTable.IncreaseReference(ex,values);
	throw;
	}
	}
}
}
