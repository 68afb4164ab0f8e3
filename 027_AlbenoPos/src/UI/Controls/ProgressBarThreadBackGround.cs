/*
 * Shows a timed countdown bar. Activate starts a BackgroundWorker that ticks on its own thread,
 * sleeping SleepStep milliseconds per tick, and uses Invoke to hand each step back to the UI
 * thread. On the UI thread, Percentage grows by PercentStep and the fill color and message are
 * chosen. The Percentage setter clamps the value and invalidates only the strip that changed, and
 * OnPaint draws the fill, the message and a remaining/total counter. FinishedOnTime switches a
 * running worker to a new delay and a step of 5 and hides the counter; DeActivate fills the bar
 * and clears the message.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace Albeno.Pos.UI.Controls
{
    public class ProgressBarThreadBackGround : UserControl
    {		

        private IContainer components;

        /// <summary>
        /// Width in pixels of the fill drawn by the previous paint; OnPaint starts its fill loop
        /// from here.
        /// </summary>
        private int iCount = 0;
        
        private System.ComponentModel.BackgroundWorker backgroundWorker1;

        private bool isProcessRunning;

        private Label lProgress;

        /// <summary>
        /// Current fill value, kept within minValue..maxValue by the Percentage setter; with the
        /// defaults it runs from 0 to 30.
        /// </summary>
        protected float precentage;
        protected float minValue;
        protected float maxValue = 30;
        protected string messageProgressBar = String.Empty;


        protected Font fontLabel = new Font("Microsoft Sans Serif", 8.75F, FontStyle.Regular);
        protected Font fontTimer = new Font("Microsoft Sans Serif", 8.75F, FontStyle.Bold);
        protected Point timerTextPosition = new Point(300, 5);
        protected Point labelTextPosition = new Point(37, 5);
        protected Brush colorBrushText = Brushes.DimGray;
        protected Brush colorBrushCounter = Brushes.Black;

        protected Color colorCodeRed = Color.DarkSalmon;

        private int procenatRedZone = 75;

        /// <summary>
        /// Set by FinishedOnTime and cleared by DeActivate. While it is true the bar does not turn
        /// red, the counter is hidden and the other pair of message strings is chosen.
        /// </summary>
        bool finishedOnTime = false;


        /// <summary>
        /// Delay per tick in milliseconds, passed to Thread.Sleep; xPercentStep is the amount added
        /// to Percentage per tick.
        /// </summary>
        int xSleepStep = 1000;
        int xPercentStep = 1;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lProgress = new Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            // 
            // lProgress
            // 
            this.lProgress.BackColor = System.Drawing.Color.Transparent;
            this.lProgress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lProgress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.75F);
            this.lProgress.ForeColor = System.Drawing.Color.Black;
            this.lProgress.Location = new System.Drawing.Point(0, 0);
            this.lProgress.Name = "lProgress";
            this.lProgress.Size = new System.Drawing.Size(263, 25);
            this.lProgress.TabIndex = 0;
            this.lProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // ProgressBarThreadBackGround
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.lProgress);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.Name = "ProgressBarThreadBackGround";
            this.Size = new System.Drawing.Size(263, 25);
            this.SizeChanged += new System.EventHandler(this.EpProgressBar_SizeChanged);
            this.ResumeLayout(false);

        }	
        
        /// <summary>
        /// Settings are reapplied after InitializeComponent; ForeColor is the fill color OnPaint
        /// uses until the worker sets ColorCodeBlue or ColorCodeRed.
        /// </summary>
        public ProgressBarThreadBackGround()
		{
            InitializeComponent();
            lProgress.BackColor = Color.Transparent;
            lProgress.ForeColor = Color.Black;

            this.ForeColor = SystemColors.Highlight;
	
            lProgress.Text = String.Empty;
		}

        [Description("Popunjenost progress bar-a")]
        [Browsable(true)]
        [Category("AlbeNo Properties")]
        public float Percentage
        {
            get { return precentage; }
            set 
            {
                // The previous value, truncated to int, used only to find the width that was
                // already filled.
                int oldValue = (int)precentage;

                if (value < minValue)
                    precentage = minValue;
                else if (value > maxValue)
                    precentage = maxValue;
                else
                    precentage = value;

                Rectangle oldUpdateRect = ClientRectangle;
                Rectangle newUpdateRect = ClientRectangle;

                float percentage;

                // oldUpdateRect gets the pixel width of the new value and newUpdateRect that of
                // the previous one, and the strip between the two widths is invalidated whichever
                // is wider. Example: width 263, range 0..30, going from 10 to 11 gives widths 96
                // and 87, so a strip at X 87, 9 pixels wide, full height, is repainted.
                percentage = (float)(precentage - minValue) / (float)(maxValue - minValue);
                oldUpdateRect.Width = (int)(oldUpdateRect.Width * percentage);
                percentage = (float)(oldValue - minValue) / (float)(maxValue - minValue);

                newUpdateRect.Width = (int)(newUpdateRect.Width * percentage);

                Rectangle updateRect = new Rectangle();

                if (oldUpdateRect.Width > newUpdateRect.Width)
                {
                    updateRect.X = newUpdateRect.Size.Width;
                    updateRect.Width = oldUpdateRect.Width - newUpdateRect.Width;
                }
                else
                {
                    updateRect.X = oldUpdateRect.Size.Width;
                    updateRect.Width = newUpdateRect.Width - oldUpdateRect.Width;
                }
                updateRect.Height = Height;

                Invalidate(updateRect);
                // Exceptions from repainting the label are swallowed so the setter still reaches
                // DoEvents.
                try
                {
                    lProgress.Update();
                    lProgress.Refresh();
                    lProgress.Invalidate();
                }
                catch
                {
                }
                // DoEvents lets pending messages, including the paint just requested, run before
                // the setter returns.
                System.Windows.Forms.Application.DoEvents();
            }

        }

        public float MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                maxValue = value;
            }
        }

        public float MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }
        

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint (e);

	        Brush brushTitleBar = new SolidBrush(this.ForeColor);

            LinearGradientBrush backGround =
            new LinearGradientBrush(
            new Rectangle(0,0,this.Width, this.Height),
            Color.FromArgb(255, Color.Gainsboro),
            Color.FromArgb(50, Color.Gainsboro),
            LinearGradientMode.Vertical);


            // Fill width is Percentage divided by maxValue times the control width; for example,
            // 15 of 30 on a 263-pixel control gives 131 pixels.
            int femalePercent = (int)(((float)(this.Percentage/this.maxValue)) * (this.Width));

            if (femalePercent > 0)
            {
                // Each rectangle starts at X 0, so the last one, with i equal to the fill width,
                // covers the earlier ones. Nothing is filled when the width is zero or smaller
                // than the width drawn last time.
                for (int i = iCount; i <= femalePercent; i++)
                {
                    e.Graphics.FillRectangle(brushTitleBar, 0, 0, i, this.Height);
                }
                iCount = femalePercent;
            }

            e.Graphics.DrawString(messageProgressBar, this.FontLabel, this.colorBrushText, this.labelTextPosition);

            // The counter shows only while the bar is between empty and full and FinishedOnTime
            // has not been called. It draws the remaining units, truncated, in the timer font,
            // then the total 26 pixels to the right; for example, 30 minus 12 shows 18 / 30.
            if (Percentage > 0 && Percentage < maxValue && !finishedOnTime)
            {
                float vremeDo = this.maxValue - this.Percentage ;
                e.Graphics.DrawString(" " + ((int)vremeDo).ToString() + " ", this.FontTimer, this.colorBrushCounter, this.timerTextPosition);
                e.Graphics.DrawString(" / " + ((int)maxValue).ToString() + " ", this.FontLabel, this.colorBrushText, this.timerTextPosition.X + 26, this.timerTextPosition.Y);
            }

			brushTitleBar.Dispose();
            backGround.Dispose();
		}


		/// <summary>
		/// Re-centres the label on each resize, except in the designer.
		/// </summary>
		private void EpProgressBar_SizeChanged(object sender, EventArgs e)
		{
            if (DesignMode)
				return;			
            lProgress.Location = new Point(Width / 2 - 10 - 4, Height / 2 - 7);
		}

        /// <summary>
        /// Write-only; each assignment invalidates the whole control so the new message is drawn.
        /// It is set on the UI thread only, either directly or through Invoke.
        /// </summary>
        protected string MessageProgressBar
        {
            set 
            { 
                messageProgressBar = value;
                this.Invalidate(); 
            }
        }

        [Category("AlbeNo Properties")]
        [Description("Font progress bar-a")]
        [Browsable(true)]
        public Font FontLabel
        {
            get { return fontLabel; }
            set { fontLabel = value; lProgress.Font = value; }
        }

        [Description("Font Timer-a progress bar-a")]
        [Browsable(true)]
        [Category("AlbeNo Properties")]
        public Font FontTimer
        {
            get { return fontTimer; }
            set { fontTimer = value; }
        }

        [Browsable(true)]
        [Category("AlbeNo Properties")]
        [Description("Pozicija Timer-a u progress bar-u")]
        public Point TimerTextPosition
        {
            get { return timerTextPosition; }
            set { timerTextPosition = value; }
        }


        [Description("Pozicija text-a u progress bar-u")]
        [Browsable(true)]
        [Category("AlbeNo Properties")]
        public Point LabelTextPosition
        {
            get { return labelTextPosition; }
            set { labelTextPosition = value; }
        }

        [Description("Boja progress bar-a kada udje u crveno")]
        [Browsable(true)]
        [Category("AlbeNo Properties")]
        public Color ColorCodeRed
        {
            get { return colorCodeRed; }
            set { colorCodeRed = value; }
        }

        [Browsable(true)]
        [Category("AlbeNo Properties")]
        [Description("Boja progress bar-a regularna")]
        public Color ColorCodeBlue { get; set; }

        [Category("AlbeNo Properties")]
        [Browsable(true)]
        [Description("Procenat progress bar-a kada udje u crveno")]
        public Int32 ProcenatRedZone
        {
            get { return procenatRedZone; }
            // Values of zero or below fall back to 75 percent.
            set { 
                procenatRedZone = value;
                if (value <= 0)
                    procenatRedZone = 75;
            }
        }

        public int SleepStep
        {
            get { return xSleepStep; }
            set { xSleepStep = value; }
        }


        public int PercentStep
        {
            get { return xPercentStep; }
            set { xPercentStep = value; }
        }

        /// <summary>
        /// Runs on the worker thread and loops at most MaxValue + 1 times. With the defaults, 30
        /// ticks fill the bar and the last pass writes the end message. Once the bar is full, the
        /// remaining passes skip the sleep. Cancellation is checked at the start of each pass.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender,
            DoWorkEventArgs e)
        {
            // Get the BackgroundWorker that raised this event.
            BackgroundWorker worker = sender as BackgroundWorker;

            for (int i = 0; i <= MaxValue; i++)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                if (Percentage < maxValue)
                {
                    System.Threading.Thread.Sleep(this.SleepStep);

                    // Invoke blocks until the UI thread has run the delegate, so each tick's
                    // color, value and message are applied before the next sleep begins.
                    this.Invoke((MethodInvoker)delegate
                    {

                    // The red threshold is computed in float: MaxValue 30 and zone 75 give 22.5,
                    // so the tick that starts at 23 picks ColorCodeRed. After FinishedOnTime the
                    // color stays ColorCodeBlue.
                    if (Percentage > (maxValue * ProcenatRedZone / 100) && !finishedOnTime)
                        this.ForeColor = ColorCodeRed;
                    else
                        this.ForeColor = ColorCodeBlue;

                    Percentage += this.PercentStep;

                    if (finishedOnTime)
                        MessageProgressBar = Strings.List[573];
                        else
                        MessageProgressBar = Strings.List[572];
                    });
                }
                else  
                { 
                    this.Invoke((MethodInvoker)delegate
                    {
                    if (finishedOnTime)
                        MessageProgressBar = Strings.List[574];
                    else
                        MessageProgressBar = Strings.List[575];
                    });
                }
            }
        }

        private void backgroundWorker1_ProgressChanged(object sender,
            ProgressChangedEventArgs e)
        {
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender,
            RunWorkerCompletedEventArgs e)
        {

            // Runs on the UI thread after DoWork returns. It shows the cancel text or the error
            // message, or otherwise the end message that matches finishedOnTime.
            if (e.Cancelled)
            {
                // The user canceled the operation.
                MessageProgressBar = "Canceled!";
            }
            else if (e.Error != null)
            {
                // There was an error during the operation.
                MessageProgressBar = "Error: " + e.Error.Message;
            }
            else
            {
                // We are ok
                if (finishedOnTime)
                    MessageProgressBar = Strings.List[574];
                else
                    MessageProgressBar = Strings.List[575];

            }
        }

        /// <summary>
        /// Cancellation support is only switched on below, so the first call requests nothing. A
        /// call during a run asks that run to stop at its next pass, and no new run starts because
        /// IsBusy is still true.
        /// </summary>
        public void Activate()
        {
            try
            {
                if (backgroundWorker1.WorkerSupportsCancellation)
                {
                    backgroundWorker1.CancelAsync();
                }
            }
            catch
            {
            }
            backgroundWorker1.WorkerReportsProgress = true;
            backgroundWorker1.WorkerSupportsCancellation = true;
            if (!backgroundWorker1.IsBusy)
                backgroundWorker1.RunWorkerAsync();
        }

        public void DeActivate()
        {
            finishedOnTime = false;
            MessageProgressBar = string.Empty;
            // Going through the setter clamps the value, invalidates the unfilled strip and hides
            // the counter; a worker still running then only writes end messages.
            Percentage = MaxValue;
        }

        /// <summary>
        /// Sec becomes the per-tick delay in milliseconds and the step rises to 5, so a run in
        /// progress reaches the end in fewer ticks.
        /// </summary>
        public void FinishedOnTime(int Sec)
        {
            SleepStep = Sec;
            PercentStep = 5;
            finishedOnTime = true;
        }

	}
}
