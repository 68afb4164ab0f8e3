/*
 * Builds a printable ticket as an ordered list of rows and turns it into one JSON object. Each Add
 * method creates the row list on first use, appends one TextField and returns the same instance,
 * so calls can be chained and their order is the row order. ToJson writes the intensity and a
 * texts array, handing each row to TextField.ToJson, which emits only the fields that are set and
 * writes enum members as their integer values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dratetia.ePay.Helpers
{
    public class TicketDefinition
    {
        /// <summary>
        /// Used only by AddBarcodeCode, which maps it onto an EscapeType and throws for any value
        /// that names no member.
        /// </summary>
        public enum BarcodeSymbology
        {
            QR,             // 2D QR code; barcode height is ignored
            CODE128,        // 1D code128
            CODE39,         // 1D code39
            EAN13           // 1D code13
        };
    
        // enum meaning must match optimum values, YES
        public enum EscapeType
        {
            /// <summary>
            /// Spacer is 0 but is still written to JSON, because Escape is nullable and only null
            /// is left out.
            /// </summary>
            Spacer = 0,             // logo_row
            QR = 2,                 // qrcode
            CODE128 = 3,            // code128
            EndOfTicket = 4,        // end_of_ticket_row
            EmbeddedImage = 5,      // logo_row
            CODE39 = 8,             // code39
            EAN13 = 9               // ean13
                        
        }

        /// <summary>
        /// Several names share a code: Small and Size10 are both 124, Normal and Size14 both 129,
        /// Large and Size16 both 131, and their bold forms likewise; the JSON holds only the
        /// integer, so aliases print the same.
        /// </summary>
        public enum TextFont
        {
            Size10 = 124,       // NORMAL_SIZE_10PT
            Size10Bold = 125,   // NORMAL_SIZE_10PT_BOLD
            Size12 = 127,       // NORMAL_SIZE_12PT
            Size12Bold = 128,   // NORMAL_SIZE_12PT_BOLD
            Size14 = 129,       // NORMAL_SIZE_13PT
            Size14Bold = 130,   // NORMAL_SIZE_13PT_BOLD
            Size16 = 131,       // NORMAL_SIZE_14PT
            Size16Bold = 132,   // NORMAL_SIZE_14PT_BOLD

            Small = 124,        // NORMAL_SIZE_10PT
            SmallBold = 125,    // NORMAL_SIZE_10PT_BOLD
            Normal = 129,       // NORMAL_SIZE_13PT
            NormalBold = 130,   // NORMAL_SIZE_13PT_BOLD
            Large = 131,        // NORMAL_SIZE_14PT
            LargeBold = 132,    // NORMAL_SIZE_14PT_BOLD
        }

        /// <summary>
        /// Center equals Left|Right (1|2 = 3), so the default Left|Right|NewlineAfter used by the
        /// QR, barcode and image methods is written as layout 515 (3 + 512).
        /// </summary>
        [Flags]
        public enum TextLayout
        {
            Left = 1,               // LAYOUT_HORIZONTAL_LEFT
            Right = 2,              // LAYOUT_HORIZONTAL_RIGHT
            Center = 3,             // LAYOUT_HORIZONTAL_CENTER
            NewlineBefore = 256,    // OPTIONS_NEWLINE_BEFORE
            NewlineAfter = 512,     // OPTIONS_NEWLINE_AFTER
        }

        /// <summary>
        /// Written as the first JSON property whenever Texts is non-null; as a byte it stays within
        /// 0 to 255.
        /// </summary>
        public byte Intensity { get; set; } = 255;

        public TicketDefinition()
        {
        }

        /// <summary>
        /// Stays null until the first Add call or an explicit assignment; while null, ToJson
        /// returns an empty object.
        /// </summary>
        public List<TextField> Texts { get; set; }

        /// <summary>
        /// A null font or layout is left out of the row's JSON, and inverse is written only when
        /// true.
        /// </summary>
        public TicketDefinition AddText(string text, TextFont? font = null, TextLayout? layout = null, bool inverse = false)
        {
            if (Texts == null)
                Texts = new List<TextField>();
            Texts.Add(new TextField { Text = text, Font = font, Layout = layout, Inverse = inverse });
            return this;
        }

        /// <summary>
        /// Sets a scale but no height, so barcode_height is never written for QR rows.
        /// </summary>
        public TicketDefinition AddQR(string text, int scale = 1, TextLayout? layout = TextLayout.Left | TextLayout.Right | TextLayout.NewlineAfter)
        {
            if (Texts == null)
                Texts = new List<TextField>();
            Texts.Add(new TextField { Text = text, Layout = layout, Escape = EscapeType.QR, BarcodeScale = scale });
            return this;
        }

        /// <summary>
        /// Height and scale default to 1; for QR the height is cleared to null so it is omitted,
        /// matching AddQR.
        /// </summary>
        public TicketDefinition AddBarcodeCode(string text, BarcodeSymbology symbology, int? height = 1, int? scale = 1, TextLayout? layout = TextLayout.Left|TextLayout.Right|TextLayout.NewlineAfter)
        {
            if (Texts == null)
                Texts = new List<TextField>();

            TicketDefinition.EscapeType e;
            switch (symbology)
            {
                case BarcodeSymbology.QR:
                    e = EscapeType.QR;
                    height = null;
                    break;
                case BarcodeSymbology.EAN13:
                    e = EscapeType.EAN13;
                    break;
                case BarcodeSymbology.CODE128:
                    e = EscapeType.CODE128;
                    break;
                case BarcodeSymbology.CODE39:
                    e = EscapeType.CODE39;
                    break;
                default:
                    // Reached only for a value cast to BarcodeSymbology that names no member; no
                    // row is added then.
                    throw new Exception("Unknown symbology");
            }

            Texts.Add(new TextField { Text = text, Layout = layout, Escape = e, BarcodeScale = scale, BarcodeHeight = height });
            return this;
        }

        /// <summary>
        /// The text is sent as the row's txt value with escape 5 and no font.
        /// </summary>
        public TicketDefinition AddImage(string text, TextLayout? layout = TextLayout.Left | TextLayout.Right | TextLayout.NewlineAfter)
        {
            if (Texts == null)
                Texts = new List<TextField>();
            Texts.Add(new TextField { Text = text, Layout = layout, Escape = EscapeType.EmbeddedImage });
            return this;
        }

        /// <summary>
        /// The line count travels as text: the default gives txt "10" with escape 4.
        /// </summary>
        public TicketDefinition AddEndOfTicket(int lines = 10)
        {
            if (Texts == null)
                Texts = new List<TextField>();
            Texts.Add(new TextField { Text = lines.ToString(), Escape = EscapeType.EndOfTicket });
            return this;
        }

        /// <summary>
        /// Same text-encoded count as AddEndOfTicket, but with escape 0.
        /// </summary>
        public TicketDefinition AddSpacer(int lines = 1)
        {
            if (Texts == null)
                Texts = new List<TextField>();
            Texts.Add(new TextField { Text = lines.ToString(), Escape = EscapeType.Spacer });
            return this;
        }

        public string ToJson()
        {
            // Returns {} when no row list exists, so intensity is not written either; an assigned
            // empty list instead gives {"intensity":255,"texts":[]}.
            if (Texts == null)
                return "{}";

            StringBuilder b = new StringBuilder();
            b.Append("{");
            b.AppendFormat("\"intensity\":{0}", Intensity);
            if (Texts != null)
            {
                b.Append(",\"texts\":[");
                foreach (var t in Texts)
                {
                    // Every row is followed by a comma and the last one is trimmed below, so two
                    // rows give [{...},{...}].
                    b.Append(t.ToJson()+",");
                }
                if (Texts.Count > 0)
                    if (b[b.Length-1] == ',')
                            b.Remove(b.Length-1, 1);
                b.Append("]");
            }
            b.Append("}");

            return b.ToString();
        }

        public class TextField
        {
            public string Text { get; set; }
            //   Possible text fonts:
            //   font NORMAL_SIZE_10PT           // 124
            //   font NORMAL_SIZE_10PT_BOLD      // 125
            //   font NORMAL_SIZE_12PT           // 127
            //   font NORMAL_SIZE_12PT_BOLD      // 128
            //   font NORMAL_SIZE_13PT           // 129
            //   font NORMAL_SIZE_13PT_BOLD      // 130
            //   font NORMAL_SIZE_14PT           // 131
            //   font NORMAL_SIZE_14PT_BOLD      // 132
            public TextFont? Font { get; set; }


            //   // Possible text alignment
            //   align LAYOUT_HORIZONTAL_LEFT
            //   align LAYOUT_HORIZONTAL_RIGHT
            //   align LAYOUT_HORIZONTAL_CENTER
            public TextLayout? Layout { get; set; }
            //   align inverse
            public bool Inverse { get; set; } = false;
            //   // Possible escape modifiers
            //   escape LOGO_ROW // 0
            //   escape QR_ROW // 2
            //   escape CODE128_ROW // 3
            //   escape END_OF_TICKET_ROW // 4
            //   escape LOGO_ROW // 5
            //   escape CODE39_ROW // 8
            //   escape EAN13ROW // 9
            public EscapeType? Escape { get; set; }
            /// <summary>
            /// Written only when non-null; AddQR and AddBarcodeCode set the scale, and
            /// AddBarcodeCode also sets the height unless the symbology is QR.
            /// </summary>
            public int? BarcodeScale { get; set; }
            public int? BarcodeHeight { get; set; }

            private static string EscapeJson(string s)
            {
                StringBuilder e = new StringBuilder(s.Length);
                foreach (char c in s)
                {
                    switch (c)
                    {
                        case '"': e.Append("\\\""); break;
                        case '\\': e.Append("\\\\"); break;
                        case '\n': e.Append("\\n"); break;
                        case '\r': e.Append("\\r"); break;
                        case '\t': e.Append("\\t"); break;
                        default:
                            if (c < ' ')
                                e.AppendFormat("\\u{0:x4}", (int)c);
                            else
                                e.Append(c);
                            break;
                    }
                }
                return e.ToString();
            }


            /// <summary>
            /// Each set property is appended with a trailing comma that is removed at the end; if
            /// nothing is set the builder holds only the opening brace, giving {}. For example
            /// AddText("Hi", TextFont.Normal) yields {"txt":"Hi","font":129}.
            /// </summary>
            internal string ToJson()
            {
                StringBuilder b=new StringBuilder();
                b.Append("{");
                if (Text != null)
                    b.AppendFormat("\"txt\":\"{0}\",", EscapeJson(Text));
                if (Font != null)
                    b.AppendFormat("\"font\":{0},", (int)Font);
                if (Layout != null)
                    b.AppendFormat("\"layout\":{0},", (int)Layout);
                if (Inverse)
                    b.AppendFormat("\"inverse\":true,");
                if (Escape != null)
                    b.AppendFormat("\"escape\":{0},", (int)Escape);
                if  (BarcodeScale!= null)
                    b.AppendFormat("\"barcode_scale\":{0},", BarcodeScale);
                if (BarcodeHeight != null)
                    b.AppendFormat("\"barcode_height\":{0},", BarcodeHeight);
                if (b[b.Length - 1] == ',')
                    b.Remove(b.Length - 1, 1);
                b.Append("}");
                return b.ToString();
            }
        }
    }
}
