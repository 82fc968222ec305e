/*
 * Gathers everything a PowerShell script writes to the host into one StringBuilder as rich text,
 * which callers read through Output. Uncolored Write and WriteLine go through AnsiDecoratedString
 * with the host default colors and the raw UI's current buffer width, while the overloads with
 * explicit ConsoleColors use RichTextColorString with the defaults passed as well. Error lines
 * come out red and warnings yellow with a prefix; debug, verbose and progress records are dropped.
 * Prompts and secure reads throw NotImplementedException, whereas ReadLine reads from the process
 * console.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Text;
using RoyalApps.Ansi;
using RoyalApps.Ansi.Extensions;

namespace DraroTec.ManagementEndpoint.Module.Script;

class FakeHostUserInterface : PSHostUserInterface
{
	private readonly RichTextColor _background;
	private readonly RichTextColor _foreground;
	private readonly FakeHostRawUserInterface _myRawUserInterface;
	/// <summary>
	/// Never cleared, so Output keeps growing for the life of the instance.
	/// </summary>
	private readonly StringBuilder _sb = new StringBuilder();

	public FakeHostUserInterface(
		int bufferWidth, 
		int bufferHeight, 
		RichTextColor foreground,
		RichTextColor background)
	{
		_myRawUserInterface = new FakeHostRawUserInterface(
			bufferWidth, 
			bufferHeight, 
			foreground, 
			background);

		_background = background;
		_foreground = foreground;
	}

	/// <summary>
	/// Builds a new string from the whole buffer on each read.
	/// </summary>
	public string Output => _sb.ToString();

	public override PSHostRawUserInterface RawUI
	{
		get { return _myRawUserInterface; }
	}

	public override Dictionary<string, PSObject> Prompt(
		string caption, 
		string message, 
		Collection<FieldDescription> descriptions)
	{
		throw new NotImplementedException("Prompt not implemented for FakeHostUserInterface");
	}

	public override int PromptForChoice(
		string caption, 
		string message, 
		Collection<ChoiceDescription> choices, 
		int defaultChoice)
	{
		throw new NotImplementedException("PromptForChoice not implemented for FakeHostUserInterface");
	}

	public override PSCredential PromptForCredential(
		string caption, 
		string message,
		string userName, 
		string targetName)
	{
		throw new NotImplementedException("PromptForCredential(string string string string) not implemented for FakeHostUserInterface");
	}

	public override PSCredential PromptForCredential(
		string caption, 
		string message, 
		string userName, 
		string targetName,
		PSCredentialTypes allowedCredentialTypes, 
		PSCredentialUIOptions options)
	{
		throw new NotImplementedException("PromptForCredential not implemented for FakeHostUserInterface");
	}

	public override string ReadLine()
	{
		// Input comes straight from the process console, which the host does not redirect.
		return Console.ReadLine();
	}

	public override System.Security.SecureString ReadLineAsSecureString()
	{
		throw new NotImplementedException("ReadLineAsSecureString not implemented for FakeHostUserInterface");
	}

	public override void Write(string value)
	{
		// Background is passed before foreground here, unlike the ConsoleColor overloads, where
		// the defaults follow as background then foreground.
		var coloredText = new AnsiDecoratedString(value, _background.GetTextColor(), _foreground.GetTextColor());

		// No line break is added, and the width is read from the raw UI on every call, so a buffer
		// resize by the script affects later writes.
		_sb.Append(coloredText.ToRichTextString(_myRawUserInterface.BufferSize.Width));
	}

	public override void Write(
		ConsoleColor foregroundColor, 
		ConsoleColor backgroundColor, 
		string value)
	{
		// The script's ConsoleColors are converted to RichTextColor, and the host defaults go in
		// afterwards.
		var coloredText = new RichTextColorString(
			value, 
			foregroundColor.GetRichTextColor(), 
			backgroundColor.GetRichTextColor(),
			_background, 
			_foreground);

		_sb.Append(coloredText.ToRichTextString());
	}

	/// <summary>
	/// Debug messages are discarded.
	/// </summary>
	public override void WriteDebugLine(string message)
	{
	}

	public override void WriteErrorLine(string value)
	{
		// Only text color and background are given, so error lines are red on the host background.
		var coloredText = new RichTextColorString(value, RichTextColor.Red, _background);

		_sb.AppendLine(coloredText.ToRichTextLine());
	}

	public override void WriteLine()
	{
		// A null string yields an empty rich-text line, so a bare WriteLine still adds a line
		// break.
		_sb.AppendLine(new RichTextColorString(null).ToRichTextLine());
	}

	public override void WriteLine(string value)
	{
		var coloredText = new AnsiDecoratedString(value, _background.GetTextColor(), _foreground.GetTextColor());

		// Same conversion as Write, but terminated with a line break.
		_sb.AppendLine(coloredText.ToRichTextLine(_myRawUserInterface.BufferSize.Width));
	}

	public override void WriteLine(ConsoleColor foregroundColor, ConsoleColor backgroundColor, string value)
	{
		var coloredText = new RichTextColorString(
			value,
			foregroundColor.GetRichTextColor(),
			backgroundColor.GetRichTextColor(),
			_background,
			_foreground);

		_sb.AppendLine(coloredText.ToRichTextLine());
	}

	public override void WriteProgress(long sourceId, ProgressRecord record)
	{
	}

	public override void WriteVerboseLine(string message)
	{
	}

	public override void WriteWarningLine(string message)
	{
		// The message gets a prefix, e.g. "disk low" becomes "WARNING: disk low" in yellow on the
		// host background.
		var coloredText = new RichTextColorString("WARNING: " + message, RichTextColor.Yellow, _background);

		_sb.AppendLine(coloredText.ToRichTextLine());
	}
}
