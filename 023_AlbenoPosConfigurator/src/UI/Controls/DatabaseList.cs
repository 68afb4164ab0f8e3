/*
 * Stacks DatabaseItem rows vertically and keeps at most one DatabaseInfo selected among them. Each
 * added item is placed below the existing controls and wired so that a selection click or a
 * successful connection first clears every selection. After a connection, the item is selected
 * automatically only if it is the one connected item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.Configurator.UI.Controls
{
	/// <summary>
	/// List of database connectiosn
	/// </summary>
	internal class DatabaseList : UserControl
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Constructor
		/// </summary>
		public DatabaseList()
		{
			InitializeComponent();

			this.BackColor = Color.FromArgb(184, 181, 169);
		}

		/// <summary>
		/// Adds database item
		/// </summary>
		/// <param name="item"></param>
		public void Add(DatabaseItem item)
		{
			CalculatePosition(item);


			AttachEvents(item);

			Controls.Add(item);
		}

		private void AttachEvents(DatabaseItem item)
		{
			item.ConnectionSuccess += ItemConnectionSuccess;
			item.BeforeSelected += ItemBeforeSelected;
		}

		void ItemBeforeSelected(object sender, EventArgs e)
		{
			DeselectAll();
		}

		// DeSelect all items
		private void DeselectAll()
		{
			foreach (DatabaseInfo item in GetConnections())
			{
				item.Selected = false;
			}
		}

		// Connection succeed
		private void ItemConnectionSuccess(object sender, DatabaseInfo info)
		{
			DeselectAll();

			// Selects automatically only when exactly one item is connected. Once a second one
			// connects, all stay deselected until the user picks one.
			if (GetConnected().Count == 1)
			{
				GetConnected()[0].Selected = true;
			}
		}

		// Gets connected
		private IList<DatabaseInfo> GetConnected()
		{
			List<DatabaseInfo> result = new List<DatabaseInfo>();
			foreach (DatabaseInfo info in GetConnections())
			{
				if (info.Connected)
				{
					result.Add(info);
				}
			}
			return result;
		}

		// Calculate position of item
		private void CalculatePosition(DatabaseItem item)
		{
			// Each existing control adds its height plus a 1-pixel gap: with two 32-pixel rows
			// already present, the third goes at 1 + 33 + 33 = 67.
			int top = 1;
			foreach (Control control in Controls)
			{
				top += control.Height;
				top += 1;
			}

			item.Top = top;
			item.Left = 1;
		}

		/// <summary>
		/// Gets database infos
		/// </summary>
		/// <returns></returns>
		private IList<DatabaseInfo> GetConnections()
		{
			IList<DatabaseInfo> connections = new List<DatabaseInfo>();
			// The foreach casts every child to DatabaseItem, so Controls must hold only
			// DatabaseItem instances.
			foreach (DatabaseItem item in Controls)
			{
				connections.Add(item.DatabaseInfo);
			}
			return connections;
		}

		/// <summary>
		/// Automatic database discovery
		/// </summary>
		public void AutomaticDatabaseDiscovery()
		{
			// Each TryConnect starts its own background attempt and returns, so all items connect
			// at the same time and this method ends before any result arrives.
			foreach (DatabaseItem item in Controls)
			{
				item.TryConnect();
			}
		}

		/// <summary>
		/// Gets selected database info
		/// </summary>
		public DatabaseInfo Selected
		{
			get
			{
				// Returns the first selected info in control order, or null when nothing is
				// selected.
				foreach (DatabaseInfo info in GetConnections())
				{
					if (info.Selected)
						return info;
				}
				return null;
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
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "DatabaseList";
			this.Size = new System.Drawing.Size(402, 67);
			this.ResumeLayout(false);
		}
	}
}
