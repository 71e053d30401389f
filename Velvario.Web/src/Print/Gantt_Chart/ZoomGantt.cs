/*
 * Runs a modal zoom dialog that rescales a Gantt timescale so that a chosen span of days fills the
 * chart width. The constructor stores the timescale, date pattern, task list, project dates and
 * width. It enables Selected tasks when the list holds a usable task, and it preloads the Custom
 * number and unit from the timescale's current bottom-tier unit. On OK, buttonOK_Click turns the
 * checked option into a day count, divides it by the number of 40-pixel columns, and picks bottom
 * and middle tier units from that days-per-column ratio. It then asks GanttUnit for a step to
 * compute the new column Size, sets unitsOffset for Selected tasks, resets the tier labels from
 * the date pattern, and closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.ComponentModel;

using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.Print.Gantt_Chart {
    /// <summary>
    /// Cancel closes with DialogResult.Cancel and writes nothing to the timescale, because only
    /// buttonOK_Click changes it.
    /// </summary>
    public class ZoomGantt : System.Windows.Forms.Form {
        private MPPFile mFile;
        private ViewData mView;
        /// <summary>
        /// Code for the bottom-tier unit at opening: 1 for minutes or hours, 2 for half days, 3 for
        /// days, 4 for weeks, months, quarters or half years, and 5 for two weeks. buttonOK_Click
        /// compares it with the presets from 1 week to 3 months.
        /// </summary>
        private int InitialState;
        /// <summary>
        /// Supplies the default label IDs, tier 1 for the bottom tier and tier 2 for the middle
        /// tier, once new units are chosen.
        /// </summary>
        private MPPDatePattern DatePattern;
        /// <summary>
        /// Output read after OK. It counts bottom-tier units from the aligned project start to the
        /// aligned earliest selected task start, and it is written only when Selected tasks is
        /// checked.
        /// </summary>
        public int unitsOffset = 0;
        /// <summary>
        /// Entries may be of any type. Only non-null Task objects whose IsNull is false are
        /// counted, both here and in buttonOK_Click.
        /// </summary>
        private ArrayList mSelTasks;
        /// <summary>
        /// The project start is the span start for Entire project and the anchor from which
        /// unitsOffset is counted.
        /// </summary>
        private System.DateTime mPStart;
        private System.DateTime mPFinish;
        /// <summary>
        /// The timescale this dialog edits. Its BottomTier units pick the initial Custom values,
        /// and OK writes new tier units, counts, labels and Size to it.
        /// </summary>
        private Timescale mNTimescale;
        /// <summary>
        /// Chart width in pixels. It sets the number of 40-pixel columns and the target width for
        /// the new Size.
        /// </summary>
        private int mTotalWidth;
        /// <summary>
        /// Passed to GanttUnit.GetStep as 50 when true and as -1 otherwise.
        /// </summary>
        public bool mUsageView = false;

        private System.ComponentModel.Container components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonCancel;
        internal System.Windows.Forms.RadioButton radioButtonCustom;
        private System.Windows.Forms.ComboBox comboBoxCustom;
        private System.Windows.Forms.RadioButton radioButtonSelectedTask;
        internal System.Windows.Forms.RadioButton radioButton1month;
        internal System.Windows.Forms.RadioButton radioButton1week;
        internal System.Windows.Forms.RadioButton radioButton2weeks;
        internal System.Windows.Forms.RadioButton radioButton3months;
        internal System.Windows.Forms.RadioButton radioButtonEntireProject;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label labelZoomTo;
        private System.Windows.Forms.TextBox textBoxCustom;

        private string ErrMsg = "This value is not valid.\n\nThe custom zoom number is not valid. Try the following:\n\n• Type only positive, whole numbers.\n\n• Type a duration between 1 Day and 65 Years.";

        public ZoomGantt(Timescale mTimescale, MPPDatePattern mDatePattern, ArrayList mTasks, System.DateTime mProjectStart, System.DateTime mProjectFinish, int mWidth, bool mUsageView) {
            // Opens an MPP file through Utils, with empty strings for the first two arguments and
            // the loaded language. It then looks up the view whose name is the localized
            // kView_Timeline string.
            this.mFile = Utils.OpenMppFile(String.Empty, String.Empty, Utils.LoadLanguage());
            this.mView = this.mFile.Views[Utils.LangValue(this.mFile.Lang, "kView_Timeline")];


            InitializeComponent();

            this.mSelTasks = mTasks;
            this.mPStart = mProjectStart;
            this.mPFinish = mProjectFinish;
            this.mTotalWidth = mWidth;
            this.mUsageView = mUsageView;
            this.DatePattern = mDatePattern;
            this.mNTimescale = mTimescale;

            // The Selected tasks option is enabled only if at least one entry is a Task that is
            // not null and not IsNull.
            if (mTasks.Count == 0) {
                this.radioButtonSelectedTask.Enabled = false;
            } else {
                this.radioButtonSelectedTask.Enabled = false;
                foreach (object obj in mSelTasks) {
                    if (obj != null && obj is Task) {
                        Task task = obj as Task;
                        if (!task.IsNull) {
                            this.radioButtonSelectedTask.Enabled = true;
                            break;
                        }
                    }
                }
            }

            // Setting SelectedIndex and Text here fires the combo box and text box handlers, which
            // check the Custom radio button. So the dialog opens with Custom selected. Units not
            // listed leave the combo box unselected and the text box empty.
            switch(this.mNTimescale.BottomTier.Units) {
                // Minutes and hours both map to state 1 and the number 1, but they pick different
                // unit entries.
                case UnitsTypes.MINUTES: {
                    this.InitialState = 1;
                    this.comboBoxCustom.SelectedIndex = 0;
                    this.textBoxCustom.Text = "1";
                    break;
                }

                case UnitsTypes.HOURS: {
                    this.InitialState = 1;
                    this.comboBoxCustom.SelectedIndex = 1;
                    this.textBoxCustom.Text = "1";
                    break;
                }

                case UnitsTypes.HALF_DAYS: {
                    this.InitialState = 2;
                    this.comboBoxCustom.SelectedIndex = 1;
                    this.textBoxCustom.Text = "2";
                    break;
                }

                case UnitsTypes.DAYS: {
                    this.InitialState = 3;
                    this.comboBoxCustom.SelectedIndex = 2;
                    this.textBoxCustom.Text = "1";
                    break;
                }

                case UnitsTypes.WEEKS: {
                    this.InitialState = 4;
                    this.comboBoxCustom.SelectedIndex = 4;
                    this.textBoxCustom.Text = "1";
                    break;
                }

                // State 5 matches none of the preset checks in buttonOK_Click, so from two weeks
                // every preset recomputes the scale.
                case UnitsTypes.TWO_WEEKS: {
                    this.InitialState = 5;
                    this.comboBoxCustom.SelectedIndex = 5;
                    this.textBoxCustom.Text = "1";
                    break;
                }
                    
                // Months, quarters and half years reuse state 4, as weeks do. So choosing 3 months
                // from any of these four counts as unchanged.
                case UnitsTypes.MONTHS: {
                    this.InitialState = 4;
                    this.comboBoxCustom.SelectedIndex = 4;
                    this.textBoxCustom.Text = "3";
                    break;
                }
                    
                case UnitsTypes.QUARTERS: {
                    this.InitialState = 4;
                    this.comboBoxCustom.SelectedIndex = 5;
                    this.textBoxCustom.Text = "3";
                    break;
                }
                    
                case UnitsTypes.HALF_YEARS: {
                    this.InitialState = 4;
                    this.comboBoxCustom.SelectedIndex = 5;
                    this.textBoxCustom.Text = "6";
                    break;
                }
            }
        }

        /// <summary>
        /// Disposes the designer container when disposing is true, then lets the base Form release
        /// its own resources.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds seven radio buttons, all placed directly on the form so they form one group,
        /// along with the Custom number box, the unit list, and OK and Cancel buttons bound to
        /// Enter and Escape. buttonOK_Click maps the unit list indices 0 to 6 to day counts, so
        /// reordering the items changes the zoom.
        /// </summary>
        private void InitializeComponent() {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBoxCustom = new System.Windows.Forms.ComboBox();
            this.radioButtonSelectedTask = new System.Windows.Forms.RadioButton();
            this.radioButton1month = new System.Windows.Forms.RadioButton();
            this.radioButton1week = new System.Windows.Forms.RadioButton();
            this.radioButtonCustom = new System.Windows.Forms.RadioButton();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelZoomTo = new System.Windows.Forms.Label();
            this.radioButton2weeks = new System.Windows.Forms.RadioButton();
            this.radioButton3months = new System.Windows.Forms.RadioButton();
            this.radioButtonEntireProject = new System.Windows.Forms.RadioButton();
            this.textBoxCustom = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.groupBox1.Location = new System.Drawing.Point(56, 16);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(224, 3);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;

            this.comboBoxCustom.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCustom.Items.AddRange(new object[] {
            "Day(s)",
            "Week(s)",
            "Thirds of Month(s)",
            "Month(s)",
            "Quarter(s)",
            "Half Year(s)",
            "Year(s)"});

            this.comboBoxCustom.Location = new System.Drawing.Point(176, 176);
            this.comboBoxCustom.Name = "comboBoxCustom";
            this.comboBoxCustom.Size = new System.Drawing.Size(100, 21);
            this.comboBoxCustom.TabIndex = 8;
            this.comboBoxCustom.SelectedIndexChanged += new System.EventHandler(this.comboBoxCustom_SelectedIndexChanged);

            this.radioButtonSelectedTask.Location = new System.Drawing.Point(24, 128);
            this.radioButtonSelectedTask.Name = "radioButtonSelectedTask";
            this.radioButtonSelectedTask.Size = new System.Drawing.Size(248, 20);
            this.radioButtonSelectedTask.TabIndex = 4;
            this.radioButtonSelectedTask.Text = "Selected tasks";

            this.radioButton1month.Location = new System.Drawing.Point(24, 80);
            this.radioButton1month.Name = "radioButton1month";
            this.radioButton1month.Size = new System.Drawing.Size(248, 20);
            this.radioButton1month.TabIndex = 2;
            this.radioButton1month.Text = "1 month";

            this.radioButton1week.Location = new System.Drawing.Point(24, 32);
            this.radioButton1week.Name = "radioButton1week";
            this.radioButton1week.Size = new System.Drawing.Size(248, 20);
            this.radioButton1week.TabIndex = 0;
            this.radioButton1week.Text = "1 week";

            this.radioButtonCustom.Location = new System.Drawing.Point(24, 176);
            this.radioButtonCustom.Name = "radioButtonCustom";
            this.radioButtonCustom.Size = new System.Drawing.Size(104, 20);
            this.radioButtonCustom.TabIndex = 6;
            this.radioButtonCustom.Text = "Custom";

            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(160, 216);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 20);
            this.buttonCancel.TabIndex = 10;
            this.buttonCancel.Text = "Cancel";

            this.labelZoomTo.Location = new System.Drawing.Point(8, 8);
            this.labelZoomTo.Name = "labelZoomTo";
            this.labelZoomTo.Size = new System.Drawing.Size(56, 20);
            this.labelZoomTo.TabIndex = 3;
            this.labelZoomTo.Text = "Zoom to";
            this.labelZoomTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

            this.radioButton2weeks.Location = new System.Drawing.Point(24, 56);
            this.radioButton2weeks.Name = "radioButton2weeks";
            this.radioButton2weeks.Size = new System.Drawing.Size(248, 20);
            this.radioButton2weeks.TabIndex = 1;
            this.radioButton2weeks.Text = "2 weeks";

            this.radioButton3months.Location = new System.Drawing.Point(24, 104);
            this.radioButton3months.Name = "radioButton3months";
            this.radioButton3months.Size = new System.Drawing.Size(248, 20);
            this.radioButton3months.TabIndex = 3;
            this.radioButton3months.Text = "3 months";

            this.radioButtonEntireProject.Location = new System.Drawing.Point(24, 152);
            this.radioButtonEntireProject.Name = "radioButtonEntireProject";
            this.radioButtonEntireProject.Size = new System.Drawing.Size(248, 20);
            this.radioButtonEntireProject.TabIndex = 5;
            this.radioButtonEntireProject.Text = "Entire project";

            this.textBoxCustom.Location = new System.Drawing.Point(128, 176);
            this.textBoxCustom.Name = "textBoxCustom";
            this.textBoxCustom.Size = new System.Drawing.Size(40, 20);
            this.textBoxCustom.TabIndex = 7;
            this.textBoxCustom.Text = "";
            this.textBoxCustom.TextChanged += new System.EventHandler(this.textBoxCustom_TextChanged);

            this.buttonOK.Location = new System.Drawing.Point(64, 216);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 20);
            this.buttonOK.TabIndex = 9;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);

            this.AcceptButton = this.buttonOK;
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(290, 247);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxCustom);
            this.Controls.Add(this.radioButtonEntireProject);
            this.Controls.Add(this.radioButton3months);
            this.Controls.Add(this.radioButton2weeks);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.labelZoomTo);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.radioButtonSelectedTask);
            this.Controls.Add(this.radioButton1month);
            this.Controls.Add(this.radioButton1week);
            this.Controls.Add(this.radioButtonCustom);
            this.Controls.Add(this.comboBoxCustom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ZoomGantt";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.DoubleBuffered = true;
            this.Text = "Zoom";
            this.ResumeLayout(false);
        }

        private void comboBoxCustom_SelectedIndexChanged(object sender, System.EventArgs e) {
            // Choosing a unit selects Custom and highlights the number, so typing replaces it.
            this.radioButtonCustom.Checked = true;
            this.textBoxCustom.Select();
            this.textBoxCustom.SelectAll();
        }

        private void textBoxCustom_TextChanged(object sender, System.EventArgs e) {
            // Any edit to the number switches the choice to Custom.
            this.radioButtonCustom.Checked = true;
        }

        internal void buttonOK_Click(object sender, System.EventArgs e) {
            // ts stays 1 day if no option is checked, which can happen when the opening unit is
            // not one of those listed in the constructor.
            double ts = 1;
            double ratio = 1;
            int DefLayout;
            // nCustom stays 1 unless Custom is checked and the text parses.
            int nCustom = 1;
            // These sentinels are replaced by the first task that is not null. The Selected tasks
            // option is enabled only if such a task exists.
            DateTime minStart = DateTime.MaxValue;
            DateTime maxFinish = DateTime.MinValue;
            // Text that does not parse as an Int32 leaves the dialog open with nothing changed.
            if(this.radioButtonCustom.Checked == true) {
                try {
                    nCustom = Convert.ToInt32(this.textBoxCustom.Text);
                } catch {
                    return;
                }
            }
            // Setting DialogResult on a modally shown form closes it. So this path accepts the
            // dialog without changing the timescale.
            if((this.radioButton1week.Checked == true && this.InitialState == 1) ||
               (this.radioButton2weeks.Checked == true && this.InitialState == 2) ||
               (this.radioButton1month.Checked == true && this.InitialState == 3) ||
               (this.radioButton3months.Checked == true && this.InitialState == 4)) {
                this.DialogResult = DialogResult.OK;
                return;
            }
            // This gives the number of 40-pixel columns in the chart width.
            DefLayout = this.mTotalWidth / 40;
            if (this.radioButton1week.Checked == true) ts = 7;
            if (this.radioButton2weeks.Checked == true) ts = 14;
            if (this.radioButton1month.Checked == true) ts = 30;
            if (this.radioButton3months.Checked == true) ts = 91;
            if (this.radioButtonEntireProject.Checked == true) {
                // The whole project is measured in fractional days, so the span includes time of
                // day.
                TimeSpan tspan = this.mPFinish.Subtract(this.mPStart);
                ts = tspan.TotalDays;
            }
            if (this.radioButtonSelectedTask.Checked == true) {
                foreach (object obj in mSelTasks) {
                    if (obj != null && obj is Task) {
                        Task task = (Task)obj;
                        if (!task.IsNull) {
                            // The comparison uses the full timestamp, but only the date part is
                            // stored. A task that starts and finishes on the same day therefore
                            // gives a span of 0.
                            if (task.Start.Ticks < minStart.Ticks) {
                                minStart = task.Start.Date;
                            }
                            if (task.Finish.Ticks > maxFinish.Ticks) {
                                maxFinish = task.Finish.Date;
                            }
                        }
                    }
                }
                // The span runs from the earliest start date to the latest finish date. A span of
                // 0 gives a ratio of 0, which selects hours.
                ts = maxFinish.Subtract(minStart).TotalDays;
            }
            if (this.radioButtonCustom.Checked == true) {
                // Index 0 is Day(s) and index 1 is Week(s), in the order the items are added in
                // InitializeComponent.
                if (this.comboBoxCustom.SelectedIndex == 0) ts = nCustom;
                if (this.comboBoxCustom.SelectedIndex == 1) ts = nCustom * 7;
                // A third of a month counts as 10 days, a quarter as 91, a half year as 182 and a
                // year as 365. For example, 2 Week(s) gives 14.
                if (this.comboBoxCustom.SelectedIndex == 2) ts = nCustom * 10;
                if (this.comboBoxCustom.SelectedIndex == 3) ts = nCustom * 30;
                if (this.comboBoxCustom.SelectedIndex == 4) ts = nCustom * 91;
                if (this.comboBoxCustom.SelectedIndex == 5) ts = nCustom * 182;
                if (this.comboBoxCustom.SelectedIndex == 6) ts = nCustom * 365;
            }
            // This is the number of days that fall in one 40-pixel column. For example, a width of
            // 800 gives DefLayout 20, and 1 month (30 days) gives a ratio of 1.5, which selects
            // days under weeks.
            ratio = ts / DefLayout;
            // For example, a custom 3 Day(s) at a width of 800 gives 3 / 20 = 0.15, so hours go
            // under half days.
            if (ratio < 0.25) {
                this.mNTimescale.BottomTier.Units = UnitsTypes.HOURS;
                this.mNTimescale.MiddleTier.Units = UnitsTypes.HALF_DAYS;
                this.mNTimescale.BottomTier.Count = 1;
                this.mNTimescale.MiddleTier.Count = 1;
            }
            // For example, 10 Day(s) at a width of 800 gives 10 / 20 = 0.5, so half days go under
            // days.
            if (ratio >= 0.25 && ratio < 5) {
                this.mNTimescale.BottomTier.Units = UnitsTypes.HALF_DAYS;
                this.mNTimescale.MiddleTier.Units = UnitsTypes.DAYS;
                this.mNTimescale.BottomTier.Count = 1;
                this.mNTimescale.MiddleTier.Count = 1;
            }
            // This range overlaps the one above for ratios from 1 up to 5, and this later
            // assignment wins. Half days are therefore kept only for ratios from 0.25 up to 1.
            if (ratio >= 1 && ratio < 8) {
                this.mNTimescale.BottomTier.Units = UnitsTypes.DAYS;
                this.mNTimescale.MiddleTier.Units = UnitsTypes.WEEKS;
                this.mNTimescale.BottomTier.Count = 1;
                this.mNTimescale.MiddleTier.Count = 1;
            }
            // Each candidate divides the ratio by a unit length in days, and the one closest to 1
            // wins. The comparison is strict, so on a tie the earlier index wins. For example, a
            // ratio of 40 gives 40/30 = 1.33 and 40/90 = 0.44, so index 2 is selected.
            if (ratio >= 8) {
                // Only row 0 of the array is filled and read, with one candidate for each of the
                // six unit pairs below.
                double[,] rat = new double[3, 6];
                double sel = 0;
                rat[0, 0] = ratio / 7;
                rat[0, 1] = ratio / 10;
                rat[0, 2] = ratio / 30;
                rat[0, 3] = ratio / 90;
                rat[0, 4] = ratio / 182;
                rat[0, 5] = ratio / 365;
                double dif = double.MaxValue;
                for (int i = 0; i < 6; i++) {
                    if (Math.Abs(rat[0, i] - 1) < dif) {
                        dif = Math.Abs(rat[0, i] - 1);
                        sel = i;
                    }
                }
                // Index 0 gives the same days-under-weeks pair as the block for ratios from 1 up
                // to 8.
                if (sel == 0) {
                    this.mNTimescale.BottomTier.Units = UnitsTypes.DAYS;
                    this.mNTimescale.MiddleTier.Units = UnitsTypes.WEEKS;
                    this.mNTimescale.BottomTier.Count = 1;
                    this.mNTimescale.MiddleTier.Count = 1;
                }
                if (sel == 1) {
                    this.mNTimescale.BottomTier.Units = UnitsTypes.WEEKS;
                    this.mNTimescale.MiddleTier.Units = UnitsTypes.TWO_WEEKS;
                    this.mNTimescale.BottomTier.Count = 1;
                    this.mNTimescale.MiddleTier.Count = 1;
                }
                if (sel == 2) {
                    this.mNTimescale.BottomTier.Units = UnitsTypes.TWO_WEEKS;
                    this.mNTimescale.MiddleTier.Units = UnitsTypes.MONTHS;
                    this.mNTimescale.BottomTier.Count = 1;
                    this.mNTimescale.MiddleTier.Count = 1;
                }
                if (sel == 3) {
                    this.mNTimescale.BottomTier.Units = UnitsTypes.MONTHS;
                    this.mNTimescale.MiddleTier.Units = UnitsTypes.QUARTERS;
                    this.mNTimescale.BottomTier.Count = 1;
                    this.mNTimescale.MiddleTier.Count = 1;
                }
                if (sel == 4) {
                    this.mNTimescale.BottomTier.Units = UnitsTypes.QUARTERS;
                    this.mNTimescale.MiddleTier.Units = UnitsTypes.HALF_YEARS;
                    this.mNTimescale.BottomTier.Count = 1;
                    this.mNTimescale.MiddleTier.Count = 1;
                }
                // Half years are the largest unit here, so both tiers use them.
                if (sel == 5) {
                    this.mNTimescale.BottomTier.Units = UnitsTypes.HALF_YEARS;
                    this.mNTimescale.MiddleTier.Units = UnitsTypes.HALF_YEARS;
                    this.mNTimescale.BottomTier.Count = 1;
                    this.mNTimescale.MiddleTier.Count = 1;
                }
            }
            // PrStart is the project start aligned by GanttUnit.SetStart to the new bottom unit,
            // using the year start month and the week start. It has to run after the units are
            // chosen.
            DateTime PrStart = GanttUnit.SetStart(this.mPStart, this.mNTimescale.BottomTier.Units, this.mNTimescale.BottomYearStartMonth, this.mNTimescale.WeekStart);
            // Region is passed to GanttUnit.GetStep and is true only when both tiers have the same
            // units and count.
            bool Region = false;
            // Both tiers are identical only when the half-year branch above was taken.
            if (this.mNTimescale.BottomTier.Units == this.mNTimescale.MiddleTier.Units && this.mNTimescale.BottomTier.Count == this.mNTimescale.MiddleTier.Count) {
                Region = true;
            }
            // The step depends on the new bottom unit, Region and the usage flag. Multiplied by
            // ts, it becomes the divisor of the total width below.
            double DivUnits = GanttUnit.GetStep(this.mNTimescale.BottomTier.Units, 100, 1, Region, 100, this.mUsageView ? 50 : -1);
            DivUnits = DivUnits * ts;
            // This scales the current column size so that ts days fill the total width. The result
            // is then clamped to 25–1000 pixels.
            int NewSize = (int) (this.mTotalWidth / DivUnits * this.mNTimescale.Size);
            // For example, a width of 800, a DivUnits of 40 and a Size of 60 give 800 / 40 * 60 =
            // 1200, which is clamped to 1000. The cast drops any fraction before clamping.
            if (NewSize < 25) NewSize = 25;
            if (NewSize > 1000) NewSize = 1000;
            this.mNTimescale.Size = NewSize;
            // The offset is counted in bottom-tier units, from the aligned project start to the
            // aligned earliest task start.
            if (this.radioButtonSelectedTask.Checked == true) {
                minStart = GanttUnit.SetStart(minStart, this.mNTimescale.BottomTier.Units, this.mNTimescale.BottomYearStartMonth, this.mNTimescale.WeekStart);
                this.unitsOffset = GanttUnit.UnitsDif(PrStart, minStart, this.mNTimescale.BottomTier.Units);
            }
            // The labels are reset to the defaults for the new units, so they match the tiers
            // chosen above.
            this.mNTimescale.BottomTier.Label = this.DatePattern.GetTimescaleDefaultID(1, this.mNTimescale.BottomTier.Units);
            this.mNTimescale.MiddleTier.Label = this.DatePattern.GetTimescaleDefaultID(2, this.mNTimescale.MiddleTier.Units);

            // On a modal form, setting DialogResult before Close makes ShowDialog return OK, after
            // the timescale, labels and unitsOffset are all written.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
