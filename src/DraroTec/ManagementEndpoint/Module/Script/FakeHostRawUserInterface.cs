/*
 * Supplies the PowerShell raw console interface for FakeHostUserInterface by forwarding buffer
 * size, window size and position, colors, cursor size, key availability and title to a
 * NoRestrictionsPSHostRawUI built from the constructor's buffer size and colors. Cursor position
 * and every buffer-cell read, write and scroll throw NotImplementedException, and FlushInputBuffer
 * does nothing. FakeHostUserInterface reads BufferSize.Width on each uncolored Write and
 * WriteLine, so a script that resizes the buffer changes how later output is converted.
 */
using System;
using System.Management.Automation.Host;
using RoyalApps.Ansi.Extensions;

namespace DraroTec.ManagementEndpoint.Module.Script;

class FakeHostRawUserInterface : PSHostRawUserInterface
{
	/// <summary>
	/// All state lives in this object; this class keeps none of its own.
	/// </summary>
	private readonly NoRestrictionsPSHostRawUI myRawUI;

	public FakeHostRawUserInterface(
		int bufferWidth, 
		int bufferHeight,
		RichTextColor foreground,
		RichTextColor background)
	{
		// PowerShell's raw UI works in ConsoleColor, so the host's RichTextColor defaults are
		// converted once here.
		myRawUI = new NoRestrictionsPSHostRawUI(
			bufferWidth, 
			bufferHeight,
			foreground.GetConsoleColor(),
			background.GetConsoleColor());
	}

	public override ConsoleColor BackgroundColor
	{
		get { return myRawUI.BackgroundColor; }
		set { myRawUI.BackgroundColor = value; }
	}

	public override Size BufferSize
	{
		// A new Size is built on each read from the current width and height, so a set through
		// SetBufferSize shows up on the next read.
		get { return new Size(myRawUI.BufferWidth, myRawUI.BufferHeight); }
		set { myRawUI.SetBufferSize(value.Width, value.Height); }
	}

	public override Coordinates CursorPosition
	{
		// Both reading and setting throw, so a script that touches the cursor position fails
		// instead of getting a made-up value.
		get { throw new NotImplementedException("CursorPosition not implemented for FakeHostRawUserInterface"); }
		set { throw new NotImplementedException("CursorPosition not implemented for FakeHostRawUserInterface"); }
	}

	public override int CursorSize
	{
		get { return myRawUI.CursorSize; }
		set { myRawUI.CursorSize = value; }
	}

	public override ConsoleColor ForegroundColor
	{
		get { return myRawUI.ForegroundColor; }
		set { myRawUI.ForegroundColor = value;  }
	}

	public override bool KeyAvailable
	{
		get { return myRawUI.KeyAvailable; }
	}

	public override Size MaxPhysicalWindowSize
	{
		// Width and height are read from the raw UI on each call rather than stored here.
		get { return new Size(myRawUI.MaxPhysicalWindowWidth, myRawUI.MaxPhysicalWindowHeight); }
	}

	public override Size MaxWindowSize
	{
		// Reports the same maximum as MaxPhysicalWindowSize.
		get { return new Size(myRawUI.MaxPhysicalWindowWidth, myRawUI.MaxPhysicalWindowHeight); }
	}

	public override Coordinates WindowPosition
	{
		get { return new Coordinates(myRawUI.WindowLeft, myRawUI.WindowTop); }
		set { myRawUI.SetWindowPosition(value.X, value.Y); }
	}

	public override Size WindowSize
	{
		get { return new Size(myRawUI.WindowWidth, myRawUI.WindowHeight); }
		set { myRawUI.SetWindowSize(value.Width, value.Height); }
	}

	public override string WindowTitle
	{
		get { return myRawUI.Title; }
		set { myRawUI.Title = value; }
	}

	/// <summary>
	/// Holds no input, so there is nothing to discard.
	/// </summary>
	public override void FlushInputBuffer()
	{
	}

	public override BufferCell[,] GetBufferContents(Rectangle rectangle)
	{
		// No cell grid is kept here, so reading buffer contents is not possible.
		throw new NotImplementedException("GetBufferContents not implemented for FakeHostRawUserInterface");
	}

	public override KeyInfo ReadKey(ReadKeyOptions options)
	{
		throw new NotImplementedException("ReadKey not implemented for FakeHostRawUserInterface");
	}

	public override void ScrollBufferContents(Rectangle source, Coordinates destination, Rectangle clip,
		BufferCell fill)
	{
		throw new NotImplementedException("ScrollBufferContents not implemented for FakeHostRawUserInterface");
	}

	public override void SetBufferContents(Coordinates origin, BufferCell[,] contents)
	{
		throw new NotImplementedException("SetBufferContents(Coordinates contents) not implemented for FakeHostRawUserInterface");
	}

	public override void SetBufferContents(Rectangle rectangle, BufferCell fill)
	{
		throw new NotImplementedException("SetBufferContents(Rectangle contents) not implemented for FakeHostRawUserInterface");
	}
}
