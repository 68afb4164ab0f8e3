/*
 * Displays one DatabaseInfo as a row with a name, an availability indicator, a progress bar and a
 * connect button, and tests its connection without blocking the UI. A connect request builds a
 * SqlConnection, starts a one-second timer that steps the progress bar, and opens the connection
 * on a BackgroundWorker. Complete then stops the timer and sets the indicator; on success it also
 * marks the info connected and raises ConnectionSuccess. Clicks on the row or the name select the
 * info only once it is connected, raising BeforeSelected first. The highlight follows the info's
 * SelectedChanged event rather than the click itself.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Albeno.Pos.Configurator.UI.Controls
{
	/// <summary>
	/// Database connection representation control
	/// </summary>
	internal class DatabaseItem : UserControl
	{
		private readonly DatabaseInfo databaseInfo;

		SqlException lastException;
		SqlConnection connection;
		Timer timer;
		Color background = Color.FromArgb(184, 181, 169);
		Color notSelected = Color.FromArgb(253, 252, 250);
		Color selected = Color.FromArgb(255, 198, 107);

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Button connect;
		private System.Windows.Forms.ProgressBar progressBar;
		private ConnectionAvailabilityIndicator indicator;

		public event ConnectionSuccessDelegate ConnectionSuccess;
		public event EventHandler BeforeSelected;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="databaseInfo"></param>
		public DatabaseItem(DatabaseInfo databaseInfo)
		{
			this.databaseInfo = databaseInfo;

			InitializeComponent();

			// Subscribing here lets selection changes made elsewhere, such as by the containing
			// list, repaint this row.
			databaseInfo.SelectedChanged += ChangeSelection;

			this.labelName.Text = databaseInfo.Name;
			this.BackColor = notSelected;
		}

		// Changes selection
		private void ChangeSelection(object sender, EventArgs e)
		{
			if (databaseInfo.Selected)
				this.BackColor = selected;
			else
				this.BackColor = notSelected;
		}

		/// <summary>
		/// Gets database info
		/// </summary>
		public DatabaseInfo DatabaseInfo
		{
			get {
				return databaseInfo;
			}
		}

		// Connect
		private void Connect()
		{
			try
			{
				ExecuteConnect();
			}
			catch (SqlException)
			{
				// Failures of Open itself are caught in Work and shown only through the indicator,
				// so this message covers a SqlException thrown while the attempt is being set up.
				MessageBox.Show("Cannot connect", "Connection: " + databaseInfo.Name);
			}
		}

		// Connect
		public void TryConnect()
		{
			// Same as Connect but without the message box.
			try
			{
				ExecuteConnect();
			}
			catch (SqlException)
			{ }
		}

		// Connect
		private void ExecuteConnect()
		{
			indicator.Availability = ConnectionAvailabilityType.None;

			connection = new SqlConnection(databaseInfo.ConnectionString);

			// The bar counts one step per second up to the connection timeout: with a timeout of
			// 15 seconds it runs from 1 to 15 and is full when Open would give up.
			progressBar.Minimum = 1;
			progressBar.Step = 1;

			progressBar.Maximum = connection.ConnectionTimeout;
			progressBar.Value = 1;
			progressBar.Style = ProgressBarStyle.Continuous;

			timer = new Timer();
			timer.Interval = 1000;
			timer.Tick += UpdateProgressBar;
			timer.Enabled = true;
			timer.Start();

			// Cleared before the worker starts because Complete reads a null value as success.
			lastException = null;

			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += Work;
			worker.RunWorkerCompleted += Complete;
			// Returns at once. Complete runs later, on the thread that started the worker.
			worker.RunWorkerAsync();
		}

		// Job Completed
		private void Complete(object sender, RunWorkerCompletedEventArgs e)
		{
			timer.Stop();

			progressBar.Value = progressBar.Maximum;

			// The connection was opened only to show that it works, so it is closed straight away.
			if (lastException == null) {
				connection.Close();

				indicator.Availability = ConnectionAvailabilityType.Available;

				databaseInfo.Connected = true;

				OnConnectionSuccess();
			}
			else {
				indicator.Availability = ConnectionAvailabilityType.NotAvailable;
			}
		}

		// Job Work
		private void Work(object sender, DoWorkEventArgs e)
		{
			try
			{
				connection.Open();
			} 
			catch (SqlException ex)
			{
				lastException = ex;
			}
		}

		// Tick seconds
		private void UpdateProgressBar(object sender, EventArgs e)
		{
			UpdateProgressBar();
		}

		// Progress Bar update delegate
		private delegate void UpdateProgressBarDelegate();

		// Update progress bar
		private void UpdateProgressBar()
		{
			// If called from another thread, the call is re-sent to the UI thread before the bar
			// is stepped.
			if (progressBar.InvokeRequired)
			{
				progressBar.Invoke(new UpdateProgressBarDelegate(this.UpdateProgressBar));
				return;
			}

			// Perform step
			progressBar.PerformStep();
		}

		/// <summary>
		/// Raises connection success event
		/// </summary>
		private void OnConnectionSuccess()
		{
			if (ConnectionSuccess != null)
				ConnectionSuccess(this, databaseInfo);
		}

		/// <summary>
		/// Raises before selected event
		/// </summary>
		private void OnBeforeSelected()
		{
			if (BeforeSelected != null)
				BeforeSelected(this, EventArgs.Empty);
		}

		/// <summary>
		/// Try to select connection
		/// </summary>
		private void SelectItem()
		{
			// Unconnected items cannot be selected. BeforeSelected is raised before Selected is
			// set, so a listener can clear the other selections without clearing this one.
			if (databaseInfo.Connected)
			{
				OnBeforeSelected();

				databaseInfo.Selected = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelName = new System.Windows.Forms.Label();
			this.connect = new System.Windows.Forms.Button();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.indicator = new ConnectionAvailabilityIndicator();
			this.SuspendLayout();
			this.labelName.Location = new System.Drawing.Point(40, 5);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(103, 23);
			this.labelName.TabIndex = 0;
			this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelName.Click += new System.EventHandler(this.labelName_Click);
			this.connect.Location = new System.Drawing.Point(322, 5);
			this.connect.Name = "connect";
			this.connect.Size = new System.Drawing.Size(75, 23);
			this.connect.TabIndex = 1;
			this.connect.Text = "connect";
			this.connect.UseVisualStyleBackColor = true;
			this.connect.Click += new System.EventHandler(this.connect_Click);
			this.progressBar.Location = new System.Drawing.Point(149, 9);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(167, 14);
			this.progressBar.TabIndex = 3;
			this.indicator.Location = new System.Drawing.Point(2, 0);
			this.indicator.Name = "indicator";
			this.indicator.Size = new System.Drawing.Size(32, 32);
			this.indicator.TabIndex = 4;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.indicator);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.connect);
			this.Controls.Add(this.labelName);
			this.Name = "DatabaseItem";
			this.Size = new System.Drawing.Size(400, 32);
			this.Click += new System.EventHandler(this.DatabaseItem_Click);
			this.ResumeLayout(false);
		}

		// Connect button clicked
		private void connect_Click(object sender, EventArgs e)
		{
			Connect();
		}

		// Item clicked
		private void DatabaseItem_Click(object sender, EventArgs e)
		{
			SelectItem();
		}

		// Name label clicked
		private void labelName_Click(object sender, EventArgs e)
		{
			SelectItem();
		}
	}
}
