using System;
using Albeno.Pos.Configurator.UI.Forms;

namespace Albeno.Pos.Configurator.UI.Controls
{
    /// <summary>
    /// One database the configurator can use: its name, connection, whether it answered, and whether
    /// it is the one chosen (SelectedChanged tells its item to repaint).
    /// </summary>
    internal class DatabaseInfo
    {
        private bool selected;

        public DatabaseInfo(string name, string connectionString, DatabaseConnectionType connectionType)
        {
            Name = name;
            ConnectionString = connectionString;
            ConnectionType = connectionType;
        }

        public event EventHandler SelectedChanged;

        public string Name { get; private set; }
        public string ConnectionString { get; private set; }
        public DatabaseConnectionType ConnectionType { get; private set; }
        public bool Connected { get; set; }

        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                if (SelectedChanged != null)
                    SelectedChanged(this, EventArgs.Empty);
            }
        }
    }
}
