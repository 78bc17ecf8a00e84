/*
 * Undoable edits of plot text: adding and deleting a PlotText in a HorizontalBand, and changing
 * its text formatting or font and colour. Each Execute saves the values it replaces before
 * writing, and Undo writes them back. None of these classes overrides MergeWith, so they are never
 * merged.
 */
using System.Collections.Generic;
using Solrilor.Utils.Command;
using Solrilor.Graph.Drawing;
using System.Drawing;
using Solrilor.Utils;

namespace Solrilor.Plots
{
	public class PlotTextAddCommand : Command
	{
		readonly PlotText _txt;
    readonly HorizontalBand _band;

    public PlotTextAddCommand(HorizontalBand band, PlotText txt)
		{
			_band = band;
			_txt = txt;
		}

		public override void Execute()
    {
      // Uses the same arguments, 0 and 12, as PlotTextDeleteCommand.Undo.
      _band.Add(_txt, 0, 12);
		}

		public override void Undo()
    {
      _band.Remove(_txt);
    }
	}

	public class PlotTextChangeTextCommand : Command
	{
		readonly string _newText;
		string _oldText;
    NumberFormattingMode _oldFormat;
    NumberFormattingMode _newFormat;
    int _oldNrOfDigits;
    int _newNrOfDigits;
    bool _oldShowUnit;
    bool _newShowUnit;
    readonly ITextNumberFormatting _txt;

    public PlotTextChangeTextCommand(ITextNumberFormatting txt, string newText, NumberFormattingMode format, int nrOfDigits, bool showUnit)
    {
      _txt = txt;
      _newText = newText;
      _newFormat = format;
      _newNrOfDigits = nrOfDigits;
      _newShowUnit = showUnit;
    }

		public override void Execute()
		{
			// All four old values are read before any new one is written, so Undo restores the
			// state seen before Execute.
			_oldText = _txt.ReplaceText;
      _oldFormat = _txt.NumberFormat;
      _oldNrOfDigits = _txt.NumberOfDigits;
      _oldShowUnit = _txt.ShowUnit;
			
      // The new text is written through ReplaceText, and the old text is read from ReplaceText; Undo
      // writes it back through ReplaceText as well.
      _txt.ReplaceText = _newText;
      _txt.NumberFormat = _newFormat;
      _txt.NumberOfDigits = _newNrOfDigits;
      _txt.ShowUnit = _newShowUnit; ;
		}

		public override void Undo()
		{
			_txt.ReplaceText = _oldText;
      _txt.NumberFormat = _oldFormat;
      _txt.NumberOfDigits = _oldNrOfDigits;
      _txt.ShowUnit = _oldShowUnit;
		}
  }

  public class PlotTextDeleteCommand : Command
  {
    readonly PlotText _text;
		HorizontalBand _band;

    public PlotTextDeleteCommand(PlotText txt)
    {
      _text = txt;
    }

    public override void Execute()
    {
      // The band is looked up at execution time, not at construction, and is kept for Undo; the
      // text must be inside a HorizontalBand when this runs.
      _band = _text.Container as HorizontalBand;
		_band.Remove(_text);
    }

    public override void Undo()
    {
		_band.Add(_text, 0, 12);
    }
  }

	public class PlotTextChangeFontCommand : Command
	{
		readonly ITextProperties _txt;
		readonly FontDescription _newFont;
		readonly Color _newColor;

		FontDescription _oldFont;
		Color _oldColor;

		public PlotTextChangeFontCommand(ITextProperties txt, FontDescription newFont, Color newColor)
		{
			_txt = txt;
			_newFont = newFont;
			_newColor = newColor;
		}

		public override void Execute()
		{
			// Undo can restore only what this method saved, so Execute must run first.
			_oldFont = _txt.FontDescription;
			_oldColor = _txt.TextColor;
			_txt.FontDescription = _newFont;
			_txt.TextColor = _newColor;
		}

		public override void Undo()
		{
			_txt.FontDescription = _oldFont;
			_txt.TextColor = _oldColor;
		}
	}
}
