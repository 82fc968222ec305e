using System;

namespace DraroTec.ManagementEndpoint.Module.Script;

/// <summary>
/// Raw UI state of a host without a console: it keeps what is set and gives it back, with no
/// screen to limit it. The window and its maximum start at the buffer size.
/// </summary>
class NoRestrictionsPSHostRawUI
{
	public NoRestrictionsPSHostRawUI(
		int bufferWidth,
		int bufferHeight,
		ConsoleColor foregroundColor,
		ConsoleColor backgroundColor)
	{
		SetBufferSize(bufferWidth, bufferHeight);
		SetWindowSize(bufferWidth, bufferHeight);
		ForegroundColor = foregroundColor;
		BackgroundColor = backgroundColor;
	}

	public ConsoleColor BackgroundColor { get; set; }
	public ConsoleColor ForegroundColor { get; set; }
	public int BufferWidth { get; private set; }
	public int BufferHeight { get; private set; }
	public int CursorSize { get; set; }
	public bool KeyAvailable => false;
	public int MaxPhysicalWindowWidth => BufferWidth;
	public int MaxPhysicalWindowHeight => BufferHeight;
	public int WindowLeft { get; private set; }
	public int WindowTop { get; private set; }
	public int WindowWidth { get; private set; }
	public int WindowHeight { get; private set; }
	public string Title { get; set; }

	public void SetBufferSize(int width, int height)
	{
		BufferWidth = width;
		BufferHeight = height;
	}

	public void SetWindowPosition(int left, int top)
	{
		WindowLeft = left;
		WindowTop = top;
	}

	public void SetWindowSize(int width, int height)
	{
		WindowWidth = width;
		WindowHeight = height;
	}
}
