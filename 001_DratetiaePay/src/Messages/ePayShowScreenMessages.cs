/*
 * Describes screens for the terminal display and turns them into the JSON text that goes with a
 * screen request. ScreenDefinition holds the shared settings and buttons. Its four subclasses add
 * a title with texts, an input field, a menu, or values for a named layout, and each builds its
 * JSON by hand in ToJson from the parts' own ToJson methods. Builder methods such as WithText,
 * WithItem and WithButton create their list on first use and return the same instance, so calls
 * can be chained. Dump writes a readable text form for logs, and ShowScreenResponse carries what
 * the user did on a shown screen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dratetia.ePay.Messages
{


    /// <summary>
    /// Holds values only; nothing in these classes reads or writes them.
    /// </summary>
    public class ShowScreenResponse
    {
        public ScreenDisplayResult Result { get; set; }

        public ButtonType ButtonPressed { get; set; }

        public string AdditionalInfo { get; set; }

        public string EnteredValue { get; set; }

        public int SelectedItemIndex { get; set; }
    }

    /// <summary>
    /// The screen constructors that create a Title set it to the Small font and the
    /// HorizontalCenter layout.
    /// </summary>
    public class Title
    {
        public string Text { get; set; }

        public TextFont? Font { get; set; }

        public TextLayout? Layout { get; set; }

        /// <summary>
        /// Builds JSON by hand, escaping backslashes and quotes in Text. Only fields that are set
        /// are emitted. Each field is written with a trailing comma,
        /// and the last comma is stripped before the closing brace.
        /// </summary>
        internal string ToJson()
        {
            var sb = new StringBuilder();
            sb.Append("{");

            if (Text != null)
                sb.AppendFormat("\"txt\":\"{0}\",", Text.Replace("\\", "\\\\").Replace("\"", "\\\""));

            if (Font.HasValue)
                sb.AppendFormat("\"font\":{0},", (int)Font.Value);

            if (Layout.HasValue)
                sb.AppendFormat("\"layout\":{0},", (int)Layout.Value);

            // When no field is set, the last character is the opening brace and nothing is
            // removed, so the result is {}.
            if (sb[sb.Length - 1] == ',')
                sb.Remove(sb.Length - 1, 1);

            sb.Append("}");
            return sb.ToString();
        }
    }

    /// <summary>
    /// A line of text on a custom screen. WithText always sets Font and Layout, while Inverse stays
    /// unset unless it is assigned directly.
    /// </summary>
    public class TextField
    {
        public string Text { get; set; }

        public TextFont? Font { get; set; }

        public TextLayout? Layout { get; set; }

        public bool? Inverse { get; set; }

        /// <summary>
        /// Uses the same optional-field pattern as Title. Text is embedded with backslashes and
        /// quotes escaped, and Inverse is written as a JSON boolean only when set.
        /// </summary>
        internal string ToJson()
        {
            var sb = new StringBuilder();
            sb.Append("{");

            if (Text != null)
                sb.AppendFormat("\"txt\":\"{0}\",", Text.Replace("\\", "\\\\").Replace("\"", "\\\""));

            if (Font.HasValue)
                sb.AppendFormat("\"font\":{0},", (int)Font.Value);

            if (Layout.HasValue)
                sb.AppendFormat("\"layout\":{0},", (int)Layout.Value);

            if (Inverse.HasValue)
                sb.AppendFormat("\"inverse\":{0},", Inverse.Value ? "true" : "false");

            if (sb[sb.Length - 1] == ',')
                sb.Remove(sb.Length - 1, 1);

            sb.Append("}");
            return sb.ToString();
        }
    }

    public class Command
    {
        public ButtonType Button { get; set; }

        public string ButtonText { get; set; }

        public bool AttachOnly { get; set; }

        /// <summary>
        /// The button is always written as its integer value, so the object is never empty. The txt
        /// key appears only when ButtonText is set, and noAdd:true appears only for AttachOnly;
        /// false is left out rather than written.
        /// </summary>
        internal string ToJson()
        {
            var sb = new StringBuilder();
            sb.Append("{");

            sb.AppendFormat("\"button\":{0},", (int)Button);

            if (ButtonText != null)
                sb.AppendFormat("\"txt\":\"{0}\",", ButtonText);

            if (AttachOnly)
                sb.Append("\"noAdd\":true,");

            if (sb[sb.Length - 1] == ',')
                sb.Remove(sb.Length - 1, 1);

            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Values of 11 and above are cast to int and printed with their text in quotes, as in "X
        /// ('Retry')", while lower values print only the enum name.
        /// </summary>
        internal string Dump()
        {
            if (!((int)Button < 11))
                return string.Format("{0} ('{1}')", Button, ButtonText);
            else
                return Button.ToString();
        }
    }

    public class FieldValue
    {
        public int FieldId { get; set; }

        public string Value { get; set; }
        /// <summary>
        /// Value is written even when null, which gives "txt":"" because a null value is written
        /// as empty.
        /// </summary>
        internal string ToJson()
        {
            var sb = new StringBuilder();
            sb.Append("{");

            sb.AppendFormat("\"id\":{0},", FieldId);
            sb.AppendFormat("\"txt\":\"{0}\",", (Value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\""));

            if (sb[sb.Length - 1] == ',')
                sb.Remove(sb.Length - 1, 1);

            sb.Append("}");
            return sb.ToString();
        }
    }

    public class MenuItem
    {
        public string Text { get; set; }

        public bool? Selectable { get; set; }

        public string SelectedColor { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Text is always written, with null becoming an empty string, while Selectable and
        /// SelectedColor appear only when set. Tag stays in memory and never reaches the JSON.
        /// </summary>
        internal string ToJson()
        {
            var sb = new StringBuilder();
            sb.Append("{");

            sb.AppendFormat("\"txt\":\"{0}\",", (Text ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\""));

            if (Selectable.HasValue)
                sb.AppendFormat("\"selectable\":{0},", Selectable.Value ? "true" : "false");

            // A color without a leading # gets one, so "FF0000" and "#FF0000" both give "#FF0000".
            // An empty string is left out, like null.
            if (!string.IsNullOrEmpty(SelectedColor))
                sb.AppendFormat("\"selected_color\":\"{0}\",", SelectedColor.StartsWith("#") ? SelectedColor : "#" + SelectedColor);

            if (sb[sb.Length - 1] == ',')
                sb.Remove(sb.Length - 1, 1);

            sb.Append("}");
            return sb.ToString();
        }
    }

    /// <summary>
    /// Each subclass must supply ToJson and writes these shared fields under the keys timeout,
    /// keybeep, backlight_lcd, backlight_key and commands.
    /// </summary>
    public abstract class ScreenDefinition
    {
        #region ****************************************** properties ******************************************

        public bool? KeyBeep { get; set; }

        public byte? BacklightLcd { get; set; }

        public byte? BacklightKeyboard { get; set; }

        public int? Timeout { get; set; }

        public List<Command> Commands { get; set; }

        #endregion *************************************** properties ******************************************

        /// <summary>
        /// New screens beep on keys and set both backlights to 255, the highest byte value. Set
        /// these to null to leave them out of the JSON.
        /// </summary>
        public ScreenDefinition()
        {
            KeyBeep = true;
            BacklightKeyboard = 255;
            BacklightLcd = 255;
        }

        internal abstract string ToJson();

        /// <summary>
        /// Any exception raised while dumping, such as one from a null entry in a list, is caught
        /// and gives an empty string, so logging a screen does not throw.
        /// </summary>
        public string Dump()
        {
            try
            {
                var sb = new StringBuilder();
                DumpToString(sb);
                return sb.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Every subclass writes its own header lines first and then calls this, so Timeout and
        /// Commands always come last in a dump.
        /// </summary>
        protected virtual void DumpToString(StringBuilder sb)
        {
            sb.AppendLine(string.Format("Timeout   : {0}",
                                                    Timeout.HasValue ? Timeout.ToString() : "NULL"));

            if (Commands != null)
                sb.AppendLine(string.Format("Commands  : {0}", string.Join(", ", Commands.Select(x => x.Dump()))));
        }
    }

    /// <summary>
    /// Shows a free layout: a title, lines of text and buttons.
    /// </summary>
    public class CustomScreenDefinition : ScreenDefinition
    {
        #region ****************************************** properties ******************************************

        public Title Title { get; set; }

        public List<TextField> Texts { get; set; }

        #endregion *************************************** properties ******************************************

        #region ****************************************** public  methods ******************************************

        public CustomScreenDefinition()
            : this(null, null)
        {
        }

        public CustomScreenDefinition(string title)
            : this(title, null)
        {
        }

        /// <summary>
        /// A Title object is created even when title is null. Its JSON then holds only font and
        /// layout, so the title key is still sent.
        /// </summary>
        public CustomScreenDefinition(string title, int? timeout)
        {
            this.Title = new Title();
            this.Title.Text = title;
            this.Title.Layout = TextLayout.HorizontalCenter;
            this.Title.Font = TextFont.Small;
            Timeout = timeout;
        }

        /// <summary>
        /// The default layout combines several TextLayout flags, which ToJson writes as one
        /// integer. Each call appends a new text line after the earlier ones.
        /// </summary>
        public CustomScreenDefinition WithText(string text, TextFont font = TextFont.Normal, TextLayout layout = TextLayout.Left | TextLayout.Right | TextLayout.Top | TextLayout.Bottom | TextLayout.NewlineAfter)
        {
            if (Texts == null)
                Texts = new List<TextField>();

            Texts.Add(new TextField { Text = text, Font = font , Layout = layout});
            return this;
        }

        /// <summary>
        /// A null array leaves Commands unchanged. An empty array still creates the empty list,
        /// which is then written as "commands":[].
        /// </summary>
        public CustomScreenDefinition WithButtons(ButtonType[] buttons)
        {
            if (buttons == null)
                return this;

            if (Commands == null)
                Commands = new List<Command>();

            foreach (var btn in buttons)
                Commands.Add(new Command { Button = btn });

            return this;
        }

        /// <summary>
        /// Buttons keep the order of these calls, and the same button type can be added more than
        /// once.
        /// </summary>
        public CustomScreenDefinition WithButton(ButtonType btn, string text = null)
        {
            if (Commands == null)
                Commands = new List<Command>();

            Commands.Add(new Command { Button = btn, ButtonText = text });
            return this;
        }
        #endregion *************************************** public  methods ******************************************

        #region ****************************************** internal methods ******************************************

        /// <summary>
        /// Keys are written in a fixed order: title, timeout, keybeep, the two backlights, texts,
        /// then commands. Each list element is followed by a comma and the last comma is removed.
        /// For an empty list the last character is '[', so nothing is removed and the list is
        /// written as [].
        /// </summary>
        internal override string ToJson()
        {
            var sb = new StringBuilder();
            sb.Append("{");

            // The title is written as a nested object, not as the plain string used by designed
            // screens.
            if (Title != null)
                sb.AppendFormat("\"title\":{0},", Title.ToJson());

            if (Timeout.HasValue)
                sb.AppendFormat("\"timeout\":{0},", Timeout.Value);

            if (KeyBeep.HasValue)
                sb.AppendFormat("\"keybeep\":{0},", KeyBeep.Value ? "true" : "false");

            if (BacklightLcd.HasValue)
                sb.AppendFormat("\"backlight_lcd\":{0},", BacklightLcd.Value);

            if (BacklightKeyboard.HasValue)
                sb.AppendFormat("\"backlight_key\":{0},", BacklightKeyboard.Value);

            // Texts set to null leaves the key out, while an empty list gives "texts":[].
            if (Texts != null)
            {
                sb.Append("\"texts\":[");
                foreach (var t in Texts)
                {
                    sb.AppendFormat("{0},", t.ToJson());
                }

                if (sb[sb.Length - 1] == ',')
                    sb.Remove(sb.Length - 1, 1);

                sb.Append("],");
            }

            if (Commands != null)
            {
                sb.Append("\"commands\":[");
                foreach (var c in Commands)
                {
                    sb.AppendFormat("{0},", c.ToJson());
                }

                if (sb[sb.Length - 1] == ',')
                    sb.Remove(sb.Length - 1, 1);

                sb.Append("],");
            }

            // This strips the comma after the last key. Because the defaults always fill keybeep
            // and both backlights, a new screen without texts ends with
            // "keybeep":true,"backlight_lcd":255,"backlight_key":255}.
            if (sb[sb.Length - 1] == ',')
                sb.Remove(sb.Length - 1, 1);

            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// The title line is written only when it has text, followed by one line per text field;
        /// timeout and buttons come from the base class.
        /// </summary>
        protected override void DumpToString(StringBuilder sb)
        {
            sb.AppendLine(string.Format("CustomScreen:"));

            if (Title != null && !string.IsNullOrEmpty(Title.Text))
                sb.AppendLine(string.Format("Title     : '{0}'", Title.Text));

            if (Texts != null)
                Texts.ForEach(x => sb.AppendLine(string.Format("Text      : '{0}'", x.Text)));
            base.DumpToString(sb);
        }

        #endregion *************************************** internal methods ******************************************
    }

    /// <summary>
    /// Asks the user for a value. Type is sent as an integer under type, and Name is sent under
    /// name.
    /// </summary>
    public class InputScreenDefinition : ScreenDefinition
    {
        #region ****************************************** properties ******************************************

        public Title Title { get; set; }

        public string Name { get; set; }

        public InputScreenType Type { get; set; }

        public string DefaultValue { get; set; }

        public string Language { get; set; }

        #endregion *************************************** properties ******************************************

        #region ****************************************** public  methods ******************************************

        public override string ToString()
        {
            return string.Format("{0} ({1})", Name, Type);
        }

        /// <summary>
        /// The shorter constructors pass null for language, title and timeout, so those keys are
        /// left out of the JSON.
        /// </summary>
        public InputScreenDefinition(string name, InputScreenType type)
            : this(name, type, null, null, null)
        {
        }

        public InputScreenDefinition(string name, InputScreenType type, string lng)
            : this(name, type, lng, null, null)
        {
        }

        public InputScreenDefinition(string name, InputScreenType type, string lng, string title)
            : this(name, type, lng, title, null)
        {

        }

        /// <summary>
        /// Unlike the custom and menu screens, a Title is created only for a non-null title, so a
        /// screen without one has no title key.
        /// </summary>
        public InputScreenDefinition(string name, InputScreenType type, string lng, string title, int? timeout)
        {
            Name = name;
            Type = type;
            Language = lng;

            if (title != null)
            {
                this.Title = new Title();
                this.Title.Text = title;
                this.Title.Layout = TextLayout.HorizontalCenter;
                this.Title.Font = TextFont.Small;
            }

            Timeout = timeout;
        }

        public InputScreenDefinition WithButtons(ButtonType[] buttons)
        {
            if (buttons == null)
                return this;

            if (Commands == null)
                Commands = new List<Command>();

            foreach (var btn in buttons)
                Commands.Add(new Command { Button = btn });

            return this;
        }

        public InputScreenDefinition WithButton(ButtonType btn, string text = null)
        {
            if (Commands == null)
                Commands = new List<Command>();

            Commands.Add(new Command { Button = btn, ButtonText = text });
            return this;
        }
        #endregion *************************************** public  methods ******************************************

        #region ****************************************** internal methods ******************************************

        internal override string ToJson()
        {
            var sb = new StringBuilder();
            sb.Append("{");

            if (Title != null)
                sb.AppendFormat("\"title\":{0},", Title.ToJson());

            // type and name are written every time, and a null Name gives "name":"" because string
            // formatting writes null as an empty string.
            sb.AppendFormat("\"type\":{0},", (int)Type);
            sb.AppendFormat("\"name\":\"{0}\",", Name);

            // DefaultValue and Language are written only when not null; an empty string still
            // produces a key with an empty value.
            if (DefaultValue != null)
                sb.AppendFormat("\"default_value\":\"{0}\",", DefaultValue);

            if (Language != null)
                sb.AppendFormat("\"language\":\"{0}\",", Language);

            if (Timeout.HasValue)
                sb.AppendFormat("\"timeout\":{0},", Timeout.Value);

            if (KeyBeep.HasValue)
                sb.AppendFormat("\"keybeep\":{0},", KeyBeep.Value ? "true" : "false");

            if (BacklightLcd.HasValue)
                sb.AppendFormat("\"backlight_lcd\":{0},", BacklightLcd.Value);

            if (BacklightKeyboard.HasValue)
                sb.AppendFormat("\"backlight_key\":{0},", BacklightKeyboard.Value);

            // commands is the last key of an input screen and follows the same empty-list rule as
            // the other screens.
            if (Commands != null)
            {
                sb.Append("\"commands\":[");
                foreach (var c in Commands)
                {
                    sb.AppendFormat("{0},", c.ToJson());
                }

                if (sb[sb.Length - 1] == ',')
                    sb.Remove(sb.Length - 1, 1);

                sb.Append("],");
            }

            if (sb[sb.Length - 1] == ',')
                sb.Remove(sb.Length - 1, 1);

            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Language falls back to no_lng when it is null or empty, so a screen named pin gives
        /// "Name      : pin (no_lng)".
        /// </summary>
        protected override void DumpToString(StringBuilder sb)
        {
            sb.AppendLine(string.Format("InputScreen:"));
            sb.AppendLine(string.Format("Name      : {0} ({1})", Name, string.IsNullOrEmpty(Language) ? "no_lng" : Language));
            sb.AppendLine(string.Format("Type      : {0}", Type));

            if (!string.IsNullOrEmpty(DefaultValue))
                sb.AppendLine(string.Format("DefaultVal: {0}", DefaultValue));

            if (Title != null && !string.IsNullOrEmpty(Title.Text))
                sb.AppendLine(string.Format("Title     : '{0}'", Title.Text));

            base.DumpToString(sb);
        }
        #endregion *************************************** internal methods ******************************************
    }

    /// <summary>
    /// Shows a list of items to pick from. SelectedIndex and Font apply to the whole menu, not to
    /// single items.
    /// </summary>
    public class MenuScreenDefinition : ScreenDefinition
    {
        #region ****************************************** properties ******************************************

        public Title Title { get; set; }

        public int? SelectedIndex { get; set; }

        public TextFont? Font { get; set; }

        public List<MenuItem> Items { get; set; }

        #endregion *************************************** properties ******************************************

        #region ****************************************** public  methods ******************************************

        /// <summary>
        /// As with the custom screen, the parameterless constructor still creates a Title with null
        /// text.
        /// </summary>
        public MenuScreenDefinition()
            : this(null, null)
        {
        }

        public MenuScreenDefinition(string title)
            : this(title, null)
        {
        }

        public MenuScreenDefinition(string title, int? timeout)
        {
            this.Title = new Title();
            this.Title.Text = title;
            this.Title.Font = TextFont.Small;
            this.Title.Layout = TextLayout.HorizontalCenter;
            Timeout = timeout;
        }

        /// <summary>
        /// A null selectable leaves the flag out of the JSON, while WithInactiveItem always sends
        /// false.
        /// </summary>
        public MenuScreenDefinition WithItem(string text, string color = null, bool? selectable = null)
        {
            if (Items == null)
                Items = new List<MenuItem>();

            Items.Add(new MenuItem { Text = text, SelectedColor = color, Selectable = selectable });
            return this;
        }

        public MenuScreenDefinition WithInactiveItem(string text)
        {
            if (Items == null)
                Items = new List<MenuItem>();

            Items.Add(new MenuItem { Text = text, Selectable = false });
            return this;
        }

        /// <summary>
        /// These button builders are internal, so code outside the assembly cannot chain them; the
        /// Commands property itself is still public.
        /// </summary>
        internal MenuScreenDefinition WithButtons(ButtonType[] buttons)
        {
            if (buttons == null)
                return this;

            if (Commands == null)
                Commands = new List<Command>();

            foreach (var btn in buttons)
                Commands.Add(new Command { Button = btn });

            return this;
        }

        internal MenuScreenDefinition WithButton(ButtonType btn, string text = null)
        {
            if (Commands == null)
                Commands = new List<Command>();

            Commands.Add(new Command { Button = btn, ButtonText = text });
            return this;
        }
        #endregion *************************************** public  methods ******************************************

        #region ****************************************** internal methods ******************************************

        /// <summary>
        /// items comes before selected_index and font, and commands comes last. selected_index is
        /// written as given, with no comparison against the number of items.
        /// </summary>
        internal override string ToJson()
        {
            var sb = new StringBuilder();
            sb.Append("{");

            if (Title != null)
                sb.AppendFormat("\"title\":{0},", Title.ToJson());

            if (Timeout.HasValue)
                sb.AppendFormat("\"timeout\":{0},", Timeout.Value);

            if (KeyBeep.HasValue)
                sb.AppendFormat("\"keybeep\":{0},", KeyBeep.Value ? "true" : "false");

            if (BacklightLcd.HasValue)
                sb.AppendFormat("\"backlight_lcd\":{0},", BacklightLcd.Value);

            if (BacklightKeyboard.HasValue)
                sb.AppendFormat("\"backlight_key\":{0},", BacklightKeyboard.Value);

            if (Items != null)
            {
                sb.Append("\"items\":[");
                foreach (var i in Items)
                {
                    sb.AppendFormat("{0},", i.ToJson());
                }

                if (sb[sb.Length - 1] == ',')
                    sb.Remove(sb.Length - 1, 1);

                sb.Append("],");
            }

            if (SelectedIndex.HasValue)
                sb.AppendFormat("\"selected_index\":{0},", SelectedIndex.Value);

            if (Font.HasValue)
                sb.AppendFormat("\"font\":{0},", (int)Font.Value);

            if (Commands != null)
            {
                sb.Append("\"commands\":[");
                foreach (var c in Commands)
                {
                    sb.AppendFormat("{0},", c.ToJson());
                }

                if (sb[sb.Length - 1] == ',')
                    sb.Remove(sb.Length - 1, 1);

                sb.Append("],");
            }

            if (sb[sb.Length - 1] == ',')
                sb.Remove(sb.Length - 1, 1);

            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Each item text goes on its own line after the title; timeout and buttons follow from the
        /// base class.
        /// </summary>
        protected override void DumpToString(StringBuilder sb)
        {
            sb.AppendLine(string.Format("MenuScreen:"));
            if (Title != null && !string.IsNullOrEmpty(Title.Text))
                sb.AppendLine(string.Format("Title     : '{0}'", Title.Text));

            if (Items != null)
                Items.ForEach(x => sb.AppendLine(string.Format("Item      : '{0}'", x.Text)));
            base.DumpToString(sb);
        }
        #endregion *************************************** internal methods ******************************************
    }

    /// <summary>
    /// Names a screen layout through Name and sends values for its numbered fields. Here the title
    /// is a plain string, not a Title object.
    /// </summary>
    public class DesignedScreenDefinition : ScreenDefinition
    {
        #region ****************************************** properties ******************************************

        public string Title { get; set; }

        public string TitlePageNumber { get; set; }

        public string Name { get; set; }

        public string Language { get; set; }

        public List<FieldValue> FieldValues { get; set; }

        #endregion *************************************** properties ******************************************

        #region ****************************************** public  methods ******************************************

        /// <summary>
        /// Language and title default to null and are then left out of the JSON.
        /// </summary>
        public DesignedScreenDefinition(string name, string lng = null, string title = null)
        {
            Title = title;
            Language = lng;
            Name = name;
        }

        public DesignedScreenDefinition WithValue(int fieldId, string value)
        {
            if (FieldValues == null)
                FieldValues = new List<FieldValue>();

            FieldValues.Add(new FieldValue { FieldId = fieldId, Value = value });
            return this;
        }

        public DesignedScreenDefinition WithButtons(ButtonType[] buttons)
        {
            if (buttons == null)
                return this;

            if (Commands == null)
                Commands = new List<Command>();

            foreach (var btn in buttons)
                Commands.Add(new Command { Button = btn });

            return this;
        }

        public DesignedScreenDefinition WithButton(ButtonType btn, string text = null)
        {
            if (Commands == null)
                Commands = new List<Command>();

            Commands.Add(new Command { Button = btn, ButtonText = text });
            return this;
        }

        /// <summary>
        /// Sets AttachOnly, so the button's JSON carries noAdd:true, which WithButton never sets.
        /// </summary>
        public DesignedScreenDefinition WithExistingButton(ButtonType btn)
        {
            if (Commands == null)
                Commands = new List<Command>();

            Commands.Add(new Command { Button = btn, AttachOnly = true });
            return this;
        }

        /// <summary>
        /// The value is written under title_pageNum as given; setting null removes the key again.
        /// </summary>
        public DesignedScreenDefinition OverwritePageNumber(string pageNumber)
        {
            TitlePageNumber = pageNumber;
            return this;
        }

        #endregion *************************************** public  methods ******************************************

        #region ****************************************** internal methods ******************************************

        /// <summary>
        /// Title and TitlePageNumber are written as quoted strings, and field values follow the
        /// commands under updatables.
        /// </summary>
        internal override string ToJson()
        {
            var sb = new StringBuilder();
            sb.Append("{");

            if (Title != null)
                sb.AppendFormat("\"title\":\"{0}\",", Title);

            if (TitlePageNumber != null)
                sb.AppendFormat("\"title_pageNum\":\"{0}\",", TitlePageNumber);

            // Name is written under the key type here, while the input screen writes Name under
            // name and its enum under type.
            if (Name != null)
                sb.AppendFormat("\"type\":\"{0}\",", Name);

            if (Language != null)
                sb.AppendFormat("\"language\":\"{0}\",", Language);


            if (Timeout.HasValue)
                sb.AppendFormat("\"timeout\":{0},", Timeout.Value);

            if (KeyBeep.HasValue)
                sb.AppendFormat("\"keybeep\":{0},", KeyBeep.Value ? "true" : "false");

            if (BacklightLcd.HasValue)
                sb.AppendFormat("\"backlight_lcd\":{0},", BacklightLcd.Value);

            if (BacklightKeyboard.HasValue)
                sb.AppendFormat("\"backlight_key\":{0},", BacklightKeyboard.Value);

            if (Commands != null)
            {
                sb.Append("\"commands\":[");
                foreach (var c in Commands)
                {
                    sb.AppendFormat("{0},", c.ToJson());
                }

                if (sb[sb.Length - 1] == ',')
                    sb.Remove(sb.Length - 1, 1);

                sb.Append("],");
            }

            // Values keep the order of the WithValue calls, and duplicate field ids are all sent.
            if (FieldValues != null)
            {
                sb.Append("\"updatables\":[");
                foreach (var item in FieldValues)
                {
                    sb.AppendFormat("{0},", item.ToJson());
                }

                if (sb[sb.Length - 1] == ',')
                    sb.Remove(sb.Length - 1, 1);

                sb.Append("],");
            }
            // With name "x" and only the defaults set, the result is
            // {"type":"x","keybeep":true,"backlight_lcd":255,"backlight_key":255}.
            if (sb[sb.Length - 1] == ',')
                sb.Remove(sb.Length - 1, 1);

            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Field lines take the form Field(3): 'text' and come after the name and title lines.
        /// </summary>
        protected override void DumpToString(StringBuilder sb)
        {
            sb.AppendLine(string.Format("DesignedScreen:"));
            sb.AppendLine(string.Format("Name      : {0} ({1})", Name, string.IsNullOrEmpty(Language) ? "no_lng" : Language));

            if (!string.IsNullOrEmpty(Title))
                sb.AppendLine(string.Format("Title     : '{0}'", Title));

            if (FieldValues != null)
                FieldValues.ForEach(x => sb.AppendLine(string.Format("Field({0}): '{1}'", x.FieldId, x.Value)));
            base.DumpToString(sb);
        }
        #endregion *************************************** internal methods ******************************************
    }
}
