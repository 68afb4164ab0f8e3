using System;
using System.Windows.Forms;
using Albeno.Pos.Configurator.UI.Controls;

namespace Albeno.Pos.Configurator.UI.Forms
{
    /// <summary>
    /// Lets the user pick the local database: the default instance or SQL Express. Both are tried on
    /// show; one that answers can be selected, and OK closes with it.
    /// </summary>
    internal class DatabaseChoice : Form
    {
        private DatabaseList list;
        private Button buttonOk;
        private Button buttonCancel;

        public DatabaseChoice()
        {
            InitializeComponent();

            list.Add(new DatabaseItem(new DatabaseInfo("(local)", "data source=(local);initial catalog=galromex_pos;user id=<db-user>;password=<db-password>", DatabaseConnectionType.Local)));
            list.Add(new DatabaseItem(new DatabaseInfo(".\\sqlexpress", "data source=.\\sqlexpress;initial catalog=galromex_pos;user id=<db-user>;password=<db-password>", DatabaseConnectionType.Express)));

            Shown += delegate { list.AutomaticDatabaseDiscovery(); };
        }

        public DatabaseInfo Selected
        {
            get { return list.Selected; }
        }

        private void InitializeComponent()
        {
            this.list = new DatabaseList();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.list.Location = new System.Drawing.Point(8, 8);
            this.list.Size = new System.Drawing.Size(402, 67);
            this.buttonOk.Location = new System.Drawing.Point(254, 84);
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(335, 84);
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(418, 115);
            this.Controls.Add(this.list);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Database";
            this.ResumeLayout(false);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // OK holds only with a database that answered and is selected.
            if (Selected != null)
                DialogResult = DialogResult.OK;
        }
    }
}
