/*
 * Shows one of three 32x32 images from an embedded image list to signal whether a connection is
 * unknown, available or not available.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Albeno.Pos.Configurator.UI.Controls {
	/// <summary>
	/// This control represents the availability of a component
	/// </summary>
	public class ConnectionAvailabilityIndicator : UserControl {
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label;
		private System.Windows.Forms.ImageList imageList;

		/// <summary>
		/// Constructor
		/// </summary>
		public ConnectionAvailabilityIndicator()
		{
			InitializeComponent();
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionAvailabilityIndicator));
			this.label = new System.Windows.Forms.Label();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			this.label.ImageIndex = 0;
			this.label.ImageList = this.imageList;
			this.label.Location = new System.Drawing.Point(0, 0);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(32, 32);
			this.label.TabIndex = 0;
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "databaseNone.png");
			this.imageList.Images.SetKeyName(1, "databaseAvailable.png");
			this.imageList.Images.SetKeyName(2, "databaseNotAvailable.png");
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label);
			this.Name = "ConnectionAvailabilityIndicator";
			this.Size = new System.Drawing.Size(32, 32);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Changes the indicator
		/// </summary>
		public ConnectionAvailabilityType Availability {
			set {
				// The enum value is used directly as the image index, so its members must keep the
				// values 0, 1 and 2 in the order of the image keys set in InitializeComponent.
				this.label.ImageIndex = (int) value;
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
