/*
 * Draws a paged list of search results as a custom-painted WinForms control, while an
 * IResultCollectionNavigator holds the list, the selection and the first index shown on the page.
 * The constructor and OnSizeChanged both call Sizes, which sets the navigator's rows per page and
 * the per-row pixel height. OnPaint uses that height to stack rows between a 40-pixel band at the
 * top and one at the bottom. OnPaint picks one of two layouts from resultExtendedPreviewModel: one
 * highlights the selected row, the other frames the last item of the whole list. Setting List
 * repaints at once, while Select and a change of layout take effect at the next paint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.UI.Graphics;

namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Pens = Albeno.Pos.UI.Graphics.Pens;

    internal class ResultsDisplay : Control
    {
        /// <summary>
        /// Row pitch in pixels, set by Sizes. OnPaint's locals of the same name shadow it with a
        /// value one pixel smaller, so each row leaves a one-pixel gap before the next.
        /// </summary>
        private float height;
        private IResultCollectionNavigator navigator;
        /// <summary>
        /// Fixed rows per page. When it is zero or less, Sizes derives the count from the control
        /// height instead.
        /// </summary>
        private int maxRows;
        private ResultExtendedPreviewModel resultExtendedPreviewModel = ResultExtendedPreviewModel.VoucherList;

        public ResultsDisplay()
        {
            navigator = new ResultCollectionNavigator();

            // Painting happens in a single double-buffered WM_PAINT pass, which matters because
            // OnPaint first clears the whole surface.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            
            maxRows = 7;

            // Runs with the height the control has at construction. OnSizeChanged repeats it once
            // a real size is set.
            Sizes();
        }

        private void Sizes()
        {
            Logger.Log.DebugFormat("Calculating rows and height, Height = {0}.", Height);

            // The 83 pixels are the two 40-pixel bands plus the frame lines, since rows start at
            // 42 and the bottom band starts at Height - 41. With maxRows at 0 and Height 500,
            // integer division gives (500 - 83) / 42 = 9 rows.
            navigator.MaxRowsOnPage = maxRows > 0 ? maxRows : ((Height - 83) / 42);
            // Zero rows would divide by zero, so height becomes 0 instead. With 7 rows and Height
            // 377, the height is 294 / 7 = 42.
            height = navigator.MaxRowsOnPage == 0 ? 0 : ((float)(Height - 83)) / navigator.MaxRowsOnPage;

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("Calculated rows = {0}, height = {1}", navigator.MaxRowsOnPage, height);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Colors.Gray);

            try
            {
                if (resultExtendedPreviewModel == ResultExtendedPreviewModel.VoucherList)
                {
                    if (navigator.List != null && navigator.List.Count > 0)
                    {
                        // Shadows the field so each filled row is one pixel shorter than the step
                        // between rows.
                        float height = this.height - 1;
                        // Clamps to the items left from FirstIndexOnPage. For example, 10 items
                        // with 7 per page and a first index of 7 gives 3 rows.
                        int rows = Math.Min(navigator.MaxRowsOnPage, navigator.List.Count - navigator.FirstIndexOnPage);
                        float w = Width - 2;

                        // The top band is green when earlier pages exist and light green on the
                        // first page.
                        e.Graphics.FillRectangle(navigator.FirstIndexOnPage > 0 ? Brushes.Green : Brushes.GreenLight, 1, 1, w, 40);

                        for (int r = 0; r < rows; r++)
                        {
                            int index = navigator.FirstIndexOnPage + r;
                            Search.Result result = navigator.List[index];

                            // Rows begin just below the top band and step by the full field
                            // height, not the reduced local.
                            float top = 42 + this.height * r;

                            Brush textBrush = Brushes.Black;
                            if (!result.Enabled)
                            {
                                textBrush = Brushes.GrayLight;
                            }

                            // The selected row gets a yellow fill and an inset frame; other rows
                            // are khaki.
                            e.Graphics.FillRectangle(navigator.SelectedIndex == index ? Brushes.Yellow : Brushes.Khaki, 1, top, w, height);
                            if (navigator.SelectedIndex == index)
                            {
                                e.Graphics.DrawRectangle(Pens.DimGray3, 3, top + 2, w - 5, height - 5);
                            }

                            // Unselected rows always use GrayDark, so the Enabled-dependent
                            // textBrush only shows on the selected row.
                            e.Graphics.DrawString(
                                result.Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                navigator.SelectedIndex == index ? Fonts.Bold8 : Fonts.Regular8,
                                navigator.SelectedIndex == index ? textBrush : Brushes.GrayDark,
                                new RectangleF(25, top + 5, 80, height - 10),
                                Graphics.Formats.LeftEllipsisWrap);

                            // The selected name uses a larger bold font, and its box starts 20
                            // pixels further left than for other rows.
                            e.Graphics.DrawString(
                                result.Name,
                                navigator.SelectedIndex == index ? Fonts.Bold24 : Fonts.Regular18,
                                navigator.SelectedIndex == index ? textBrush : Brushes.GrayDark,
                                new RectangleF(w / 2 - 20 + (navigator.SelectedIndex == index ? 0 : 20), top + 5, w - 200, height - 10),
                                Graphics.Formats.LeftEllipsisWrap);

                            if (result.Tag != null)
                            {
                                e.Graphics.DrawString(
                                    result.Tag,
                                    Fonts.Regular8,
                                    Brushes.GrayDark,
                                    new RectangleF(w - 190, top, 110, height - 10),
                                    Graphics.Formats.Right);
                            }

                            // Only the first element of Tags is drawn, and it is skipped when its
                            // string form is empty.
                            if (result.Tags != null && result.Tags.Length > 0 && !string.IsNullOrEmpty(result.Tags[0].ToString()))
                            {
                                e.Graphics.DrawString(
                                    result.Tags[0].ToString(),
                                    navigator.SelectedIndex == index ? Fonts.Bold10 : Fonts.Regular8,
                                    Brushes.Black,
                                    new RectangleF(w - 190, top + 15, 110, height - 10),
                                    Graphics.Formats.Right);
                            }
                        }

                        // The bottom band is green when items remain past this page. For example,
                        // first index 0, 7 per page and 10 items gives green.
                        e.Graphics.FillRectangle(navigator.FirstIndexOnPage + navigator.MaxRowsOnPage < navigator.List.Count ? Brushes.Green : Brushes.GreenLight, 1, Height - 41, w, 40);
                    }
                }
                else if (resultExtendedPreviewModel == ResultExtendedPreviewModel.VoucherListReleased)
                {
                    if (navigator.List != null && navigator.List.Count > 0)
                    {
                        float height = this.height - 1;
                        int rows = Math.Min(navigator.MaxRowsOnPage, navigator.List.Count - navigator.FirstIndexOnPage);
                        float w = Width - 2;
                        // Marks the final item of the whole list, not of the page. In this layout
                        // the frame and the Enabled-dependent brush follow it rather than the
                        // selection.
                        bool iSLast = false;

                        e.Graphics.FillRectangle(navigator.FirstIndexOnPage > 0 ? Brushes.Green : Brushes.GreenLight, 1, 1, w, 40);

                        for (int r = 0; r < rows; r++)
                        {
                            int index = navigator.FirstIndexOnPage + r;
                            Search.Result result = navigator.List[index];

                            float top = 42 + this.height * r;

                            Brush textBrush = Brushes.Black;
                            if (!result.Enabled)
                            {
                                textBrush = Brushes.GrayLight;
                            }

                            iSLast = index == navigator.List.Count - 1;

                            // Every row gets the same fill, so the selection is not shown in this
                            // layout.
                            e.Graphics.FillRectangle(Brushes.LightGreen, 1, top, w, height);
                            if (iSLast)
                            {
                                e.Graphics.DrawRectangle(Pens.DimGray3, 3, top + 2, w - 5, height - 5);
                            }

                            e.Graphics.DrawString(
                                result.Id.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                Fonts.Bold8,
                                iSLast ? textBrush : Brushes.GrayDark,
                                new RectangleF(15, top + 5, 55, height - 10),
                                Graphics.Formats.LeftEllipsisWrap);

                            e.Graphics.DrawString(
                                result.Name,
                                Fonts.Bold14,
                                iSLast ? textBrush : Brushes.GrayDark,
                                new RectangleF(w / 2 - 20, top + 5, w - 100, height - 10),
                                Graphics.Formats.LeftEllipsisWrap);
                        }

                        e.Graphics.FillRectangle(navigator.FirstIndexOnPage + navigator.MaxRowsOnPage < navigator.List.Count ? Brushes.Green : Brushes.GreenLight, 1, Height - 41, w, 40);
                    }
                }

                // The outer border is drawn whatever the layout, even when the list is null or
                // empty.
                e.Graphics.DrawRectangle(Pens.GrayDark, 0, 0, Width - 1, Height - 1);
            }
            catch (Exception exception)
            {
                // The error is logged, and throw rethrows the same exception with its original
                // stack trace.
                Logger.Log.Error("Exception has been caught during the repaint.", exception);
                throw;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            Logger.Log.Info("********************************");
            Logger.Log.Info("OnSizeChanged() has been invoked");

            try
            {
                // Выполняем перевычисление внутренних размеров
                Sizes();

                // The first index on the page is recalculated from the current selection, since
                // the rows per page may have just changed.
                navigator.CalculateFirstIndexOnPage(navigator.SelectedIndex);

                Logger.Log.Debug("Invalidating form.");
                Invalidate();

                Logger.Log.Debug("Calling base.OnSizeChanged(EventArgs e)");
                // The base call raises SizeChanged only after rows, height and paging have been
                // updated.
                base.OnSizeChanged(e);
            }
            catch (Exception exception)
            {
                Logger.Log.Error("Exception has been caught during the resize.", exception);
                throw;
            }
        }

        [Browsable(false)]
        [DefaultValue(-1)]
        public int Current
        {
            get { return navigator.SelectedIndex; }
        }

        [Browsable(false)]
        [DefaultValue(null)]
        public Search.ResultCollection List
        {
            get { return navigator.List; }

            set
            {
                // Assigning a list repaints at once. Other navigator changes rely on some other
                // call to invalidate.
                navigator.List = value;
                Invalidate();
            }
        }

        public void Select(int index)
        {
            // Neither call invalidates the control, so a new selection appears only at the next
            // repaint.
            navigator.Select(index);
            navigator.ToSelectedItemPage();
        }

        /// <summary>
        /// Property za preview nacin prikaza prilikom plasmana kupona na ekran kiosk uredjaja
        /// </summary>
        [Browsable(false)]
        public ResultExtendedPreviewModel ResultExtendedPreviewModel
        {
            get { return resultExtendedPreviewModel; }
            // The setter does not invalidate, so the chosen layout is used from the next paint.
            set { resultExtendedPreviewModel = value; }
        }

        /// <summary>
        /// Property koja vraca velicinu reda u ResultDisplay controlu
        /// </summary>
        public float GetHeightNavigator
        {
            get
            {
                // Returns the full row pitch from Sizes, not the one-pixel-smaller height used for
                // filling rows.
                return height;
            }
        }
    }
}
