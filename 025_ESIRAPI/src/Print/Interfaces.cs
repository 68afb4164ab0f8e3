/*
 * Declares the printing contracts, with no implementation here. A receipt is gathered in an
 * IByteArrayBuilder from text and raw bytes, and IPrinter.PrintReceipt takes that builder.
 * IFormatter lays out text in columns for a paper width. The command interfaces supply setup,
 * reset and QR code sequences, and the QR code ones append to the same kind of builder.
 */
using Albeno.Fiscal.Srb;
using System.Globalization;
namespace ESIR_API.Print
{
	internal enum CodePageCyrillicType
	{
		/// <summary>
		/// Base is the only member and carries 1251, the Windows Cyrillic code page number, and
		/// IQrCodeGenerator exposes it as CodePageType.
		/// </summary>
		Base = 1251
	}

	public interface IByteArrayBuilder
	{
		int Length { get; }

		void Append(string text);

		void Append(byte b);

		void Append(byte[] bytes);

		byte[] ToArray();
	}

	internal interface IEncodingConverter
	{
		string Convert(string input);
	}

	internal interface IFormatter
	{
		int LeftColumnWidth { get; }

		int PaperWidth { get; }

		CultureInfo Culture { get; set; }

		string FormatFullLine(char character);

		string FormatAmountLine(string description, decimal amount);

		string EmptyLines(int count);

		string FormatLineIfNotEmpty(string input);

		string Truncate(string text, int width);

		string Truncate(string text);

		string TruncateLeftColumn(string text);

		string FormatLine(string text);

		string AlignCenter(string text);

		string AlignCenterDoubleWidth(string text);

		string AlignRightLefColumn(string text);

		string AlignRightRightColumn(string text);

		string AlignRight(string text, int width);

		string AlignLeftLeftColumn(string text);

		/// <summary>
		/// This member takes explicit widths for both columns, while the other members take a width
		/// only in the Truncate and AlignRight overloads.
		/// </summary>
		string AlignLineLeftColumnTruncateRightColumn(string leftText, int leftWidth, string rightText, int rightWidth);
	}

	internal interface IJournalEncodeFormatter
	{
		string Replace(string input);
	}

	internal interface IPadStringMargin
	{
		string PadStringMargin { get; }
	}

	public interface IPrinter
	{
		event OnMessageReceivedHandler OnMessageReceived;

		Errors StartPrinter();

		Errors PrintReceipt(IByteArrayBuilder builder);

		Errors PrintText(string buffer);

		void StopPrinter();

		void ResetPrinter();
	}

	internal interface IPrinterResetCommand
	{
		string ResetCode();
	}

	internal interface IPrinterSetupCommands
	{
		byte[] SetDens();

		byte[] SetCodePageCyr();

		byte[] SetAline();
	}

	/// <summary>
	/// Declares only SetAline, with the same signature as in IPrinterSetupCommands but without the
	/// density and code page commands.
	/// </summary>
	internal interface IPrinterSetupCommandsAlign58
	{
		byte[] SetAline();
	}

	internal interface IQrCodeCommand
	{
		void Append(IByteArrayBuilder builder, string buffer);
	}

	internal interface IQrCodeGenerator
	{
		CodePageCyrillicType CodePageType { get; }

		string PadStringMargin { get; }

		IPrinterSetupCommands PrinterSetupCommands { get; }

		void Append(IByteArrayBuilder builder, string buffer);

		void AppendAdditionalRow(IByteArrayBuilder builder, string buffer);
	}
}
