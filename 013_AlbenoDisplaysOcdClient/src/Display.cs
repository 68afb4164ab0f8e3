/*
 * Checks the line and text against the display size, converts the text to ASCII, then moves the
 * cursor to the start of the line and writes the padded text. ClearLine reuses ShowLine with a
 * line of spaces, and Clear only runs the clear command.
 */
using System;

namespace Albeno.Displays.Ocd.Client
{
	internal class Display : IDisplay
	{
		private readonly IDisplayInfo displayInfo;
		private readonly IValidator validator;

		private readonly ICommand clearCommand;
		private readonly ICommand moveCursorCommand;
		private readonly ICommand freeTextCommand;
		private readonly IEncodingConverter converter;

		public Display(IDisplayInfo displayInfo, IValidator validator, ICommand clearCommand, ICommand moveCursorCommand, ICommand freeTextCommand, IEncodingConverter converter)
		{
			this.displayInfo = displayInfo;
			this.validator = validator;
			this.clearCommand = clearCommand;
			this.moveCursorCommand = moveCursorCommand;
			this.freeTextCommand = freeTextCommand;
			this.converter = converter;
		}

		#region IDisplay Members

		public void Clear()
		{
			Logger.Log.Info("Clearing display.");
			clearCommand.Execute();
		}

		public void ShowLine(int lineNumber, string text)
		{
			// Lines are 1-based: the validator accepts 1 through Rows, so with 2 rows only 1 and 2
			// pass.
			if (!validator.ValidateLine(lineNumber))
			{
				throw new ArgumentOutOfRangeException("lineNumber", lineNumber, string.Format("Validation failed. Display has only {0} lines.", displayInfo.Rows));
			}

			if (!validator.ValidateText(text))
			{
				throw new ArgumentException(string.Format("Validation failed. Text is longer than display line can show."));
			}

			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Display text \"{0}\" at line {1}.", text, lineNumber);
			}

			// Conversion keeps the length, so the earlier length check still holds.
			text = converter.Convert(text);

			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Converted text: \"{0}\"", text);
			}

			moveCursorCommand.SetParameter("PositionX", 1);
			moveCursorCommand.SetParameter("PositionY", lineNumber);
			// Padding overwrites what is left of older, longer text: "Hi" on 20 columns becomes
			// "Hi" followed by 18 spaces.
			freeTextCommand.SetParameter("Text", text.PadRight(displayInfo.Columns));
			// The cursor must move before the text is written, so the text starts at column 1 of
			// the chosen line.
			moveCursorCommand.Execute();
			freeTextCommand.Execute();
		}

		public void ClearLine(int lineNumber)
		{
			if (Logger.Log.IsInfoEnabled)
			{
				Logger.Log.InfoFormat("Clearing display line {0}", lineNumber);
			}

			String text = "".PadRight(displayInfo.Columns);
			ShowLine(lineNumber, text);
		}

		public IDisplayInfo Info
		{
			get { return displayInfo; }
		}

		#endregion
	}
}
