// Stand-in for the ANSI rich-text library that FakeHost*.cs import (not available here): the
// colour type and its conversions. Only the members the module calls.
using System;

namespace RoyalApps.Ansi.Extensions;

/// <summary>
/// The 16 console colours, in ConsoleColor's order; a value is also its number in the rich-text
/// colour table.
/// </summary>
public enum RichTextColor
{
	Black, DarkBlue, DarkGreen, DarkCyan, DarkRed, DarkMagenta, DarkYellow, Gray,
	DarkGray, Blue, Green, Cyan, Red, Magenta, Yellow, White
}

public static class RichTextColorExtensions
{
	/// <summary>
	/// The colours by ANSI number: 0-7 from SGR 30-37/40-47, 8-15 from SGR 90-97/100-107.
	/// </summary>
	internal static readonly RichTextColor[] AnsiColors =
	{
		RichTextColor.Black, RichTextColor.DarkRed, RichTextColor.DarkGreen, RichTextColor.DarkYellow,
		RichTextColor.DarkBlue, RichTextColor.DarkMagenta, RichTextColor.DarkCyan, RichTextColor.Gray,
		RichTextColor.DarkGray, RichTextColor.Red, RichTextColor.Green, RichTextColor.Yellow,
		RichTextColor.Blue, RichTextColor.Magenta, RichTextColor.Cyan, RichTextColor.White
	};

	public static ConsoleColor GetConsoleColor(this RichTextColor color) => (ConsoleColor)color;

	public static RichTextColor GetRichTextColor(this ConsoleColor color) => (RichTextColor)color;

	/// <summary>
	/// The colour's ANSI number, as AnsiDecoratedString takes its default colours.
	/// </summary>
	public static int GetTextColor(this RichTextColor color) => Array.IndexOf(AnsiColors, color);
}
