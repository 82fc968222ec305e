using System;
using System.Globalization;
using System.Management.Automation.Host;
using System.Threading;
using RoyalApps.Ansi.Extensions;

namespace DraroTec.ManagementEndpoint.Module.Script;

/// <summary>
/// Minimal PowerShell host that records exit requests in the runner and sends all UI
/// output to FakeHostUserInterface.
/// </summary>
class FakeHost : PSHost
{
	private readonly DynamicFolderScriptRunner _runner;

	public FakeHost(
		DynamicFolderScriptRunner runner,
		int bufferWidth, 
		int bufferHeight,
		RichTextColor foreground, 
		RichTextColor background)
	{
		_runner = runner;
		
		_ui = new FakeHostUserInterface(
			bufferWidth,
			bufferHeight,
			foreground, 
			background);
	}

	/// <summary>
	/// The culture is captured when the host is constructed, so later culture changes on the thread
	/// are not reflected.
	/// </summary>
	private readonly CultureInfo _originalCultureInfo = Thread.CurrentThread.CurrentCulture;
	private readonly CultureInfo _originalUICultureInfo = Thread.CurrentThread.CurrentUICulture;
	private readonly Guid _myId = Guid.NewGuid();

	public override CultureInfo CurrentCulture
	{
		get { return _originalCultureInfo; }
	}

	public override CultureInfo CurrentUICulture
	{
		get { return _originalUICultureInfo; }
	}

	public override Guid InstanceId
	{
		get { return _myId; }
	}

	public override string Name
	{
		get { return "PowerLine PowerShell Plugin Host"; }
	}

	private readonly FakeHostUserInterface _ui;
	public override PSHostUserInterface UI
	{
		get { return _ui; }
	}

	public override Version Version
	{
		get { return new Version(1, 0, 0, 0); }
	}

	/// <summary>
	/// Nested prompts cannot be used because there is no interactive console.
	/// </summary>
	public override void EnterNestedPrompt()
	{
		throw new NotImplementedException("EnterNestedPrompt not implemented for FakeHost");
	}

	public override void ExitNestedPrompt()
	{
		throw new NotImplementedException("ExitNestedPrompt not implemented for FakeHost");
	}

	public override void NotifyBeginApplication()
	{
	}

	public override void NotifyEndApplication()
	{
	}

	/// <summary>
	/// Nothing is terminated here; the exit request and its code are only stored in the runner
	/// for the caller to act on.
	/// </summary>
	public override void SetShouldExit(int exitCode)
	{
		_runner.ShouldExit = true;
		_runner.ExitCode = exitCode;
	}
}
