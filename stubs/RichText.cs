// Stand-in for the ANSI rich-text library that FakeHost*.cs import (not available here): text
// with ANSI colour escapes turned into RTF body text. Only the members the module calls.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using RoyalApps.Ansi.Extensions;

namespace RoyalApps.Ansi;

/// <summary>
/// One coloured run. A colour equal to its default, or not given, gets no control word.
/// </summary>
public class RichTextColorString
{
	private readonly string _text;
	private readonly RichTextColor? _foreground;
	private readonly RichTextColor? _background;

	public RichTextColorString(string text, RichTextColor? foreground = null, RichTextColor? background = null)
	{
		_text = text ?? "";
		_foreground = foreground;
		_background = background;
	}

	public RichTextColorString(string text, RichTextColor foreground, RichTextColor background,
		RichTextColor defaultBackground, RichTextColor defaultForeground)
		: this(text, foreground == defaultForeground ? null : foreground, background == defaultBackground ? null : background)
	{
	}

	public string ToRichTextString()
	{
		var text = _text.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}")
			.Replace("\r\n", "\n").Replace("\n", @"\line ");
		var controls = (_foreground == null ? "" : @"\cf" + (int)_foreground)
			+ (_background == null ? "" : @"\highlight" + (int)_background);

		return controls == "" ? text : "{" + controls + " " + text + "}";
	}

	public string ToRichTextLine() => ToRichTextString() + @"\par";
}

/// <summary>
/// Text split at ANSI SGR escapes into coloured runs, starting from the default colours.
/// </summary>
public class AnsiDecoratedString
{
	private static readonly Regex SgrEscape = new Regex(@"\x1b\[([0-9;]*)m");
	private readonly List<(string Text, int Foreground, int Background)> _runs = new();
	private readonly int _defaultBackground;
	private readonly int _defaultForeground;

	/// <summary>
	/// The colours are ANSI numbers, as RichTextColor.GetTextColor gives them.
	/// </summary>
	public AnsiDecoratedString(string text, int defaultBackground, int defaultForeground)
	{
		_defaultBackground = defaultBackground;
		_defaultForeground = defaultForeground;
		text ??= "";
		int foreground = defaultForeground, background = defaultBackground, start = 0;

		foreach (Match escape in SgrEscape.Matches(text))
		{
			_runs.Add((text[start..escape.Index], foreground, background));
			start = escape.Index + escape.Length;

			foreach (var part in escape.Groups[1].Value.Split(';'))
			{
				int.TryParse(part, out var code);
				if (code == 0) (foreground, background) = (defaultForeground, defaultBackground);
				else if (code is >= 30 and <= 37) foreground = code - 30;
				else if (code is >= 90 and <= 97) foreground = code - 90 + 8;
				else if (code is >= 40 and <= 47) background = code - 40;
				else if (code is >= 100 and <= 107) background = code - 100 + 8;
				else if (code == 39) foreground = defaultForeground;
				else if (code == 49) background = defaultBackground;
			}
		}

		_runs.Add((text[start..], foreground, background));
	}

	/// <summary>
	/// A line longer than width characters is broken with \line.
	/// </summary>
	public string ToRichTextString(int width)
	{
		var sb = new StringBuilder();
		int column = 0;

		foreach (var run in _runs)
		{
			int start = 0;
			for (int i = 0; i < run.Text.Length; i++)
			{
				if (run.Text[i] == '\n')
				{
					column = 0;
					continue;
				}

				if (width > 0 && column == width)
				{
					sb.Append(ToRun(run.Text[start..i], run.Foreground, run.Background)).Append(@"\line ");
					start = i;
					column = 0;
				}

				column++;
			}

			sb.Append(ToRun(run.Text[start..], run.Foreground, run.Background));
		}

		return sb.ToString();
	}

	public string ToRichTextLine(int width) => ToRichTextString(width) + @"\par";

	private string ToRun(string text, int foreground, int background)
	{
		var colors = RichTextColorExtensions.AnsiColors;

		return text == "" ? "" : new RichTextColorString(text, colors[foreground], colors[background],
			colors[_defaultBackground], colors[_defaultForeground]).ToRichTextString();
	}
}
