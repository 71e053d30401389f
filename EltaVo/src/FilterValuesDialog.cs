/*
 * Asks the user, one filter row at a time, for the values a filter requests when it is run, and
 * writes the answers back into those values. ShowDialog builds the base form once and calls
 * ShowForm per row. ShowForm adds a label and an input control for each requested value, chosen by
 * the row's field type, and sizes and shows the form. It then reads the controls back and removes
 * them so the next row starts with only the two buttons. FilterListValues finds a named filter,
 * asks for its values and applies it to a list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;

namespace EltaVo {

	public class FilterValuesDialog : Form {
		private Button buttonOK;
		private Button buttonCancel;

		private System.ComponentModel.Container components = null;
		private Filter mFilter = null;
		private MPPFile mFile = null;
		private FilterValues filterValues = null;

		/// <summary>
		/// InitializeComponent is not called here; ShowDialog calls it only when the filter
		/// actually requests values.
		/// </summary>
		public FilterValuesDialog(FilterValues fv) {
			filterValues = fv;
			mFile = fv.file;
			mFilter = fv.filter;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			//
			// buttonOK
			//
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Location = new Point(248, 16);
			buttonOK.Name = "buttonOK";
			buttonOK.Size = new Size(75, 20);
			buttonOK.TabIndex = 1;
			buttonOK.Text = "OK";
			//
			// buttonCancel
			//
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new Point(248, 40);
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Size = new Size(75, 20);
			buttonCancel.TabIndex = 2;
			buttonCancel.Text = "Cancel";
			//
			// FilterValues
			//
			AcceptButton = buttonOK;
			AutoScaleBaseSize = new Size(5, 13);
			CancelButton = buttonCancel;
			ClientSize = new Size(330, 79);
			Controls.Add(buttonCancel);
			Controls.Add(buttonOK);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "FilterValues";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "FilterValues";
			ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Hides Form.ShowDialog, so it is used only through a FilterValuesDialog reference. With
		/// no requested values it returns OK without building the form. It stops at the first row
		/// that is cancelled and returns the last row's result, or OK when there are no rows.
		/// </summary>
		public new DialogResult ShowDialog() {
			if (!mFilter.RequestValues) { return DialogResult.OK; }

			InitializeComponent();

			string sFormText = mFilter.Name;
			// A trailing ellipsis is dropped from the title, e.g. "Late tasks..." becomes "Late
			// tasks". Names of three characters or fewer are kept as they are.
			if (sFormText.Length > 3) {
				if (sFormText.Substring(sFormText.Length - 3) == "...") {
					sFormText = sFormText.Substring(0, sFormText.Length - 3);
				}
			}
			Text = sFormText;
			DialogResult result = DialogResult.OK;
			foreach (Filter.Row mRow in mFilter.Rows) {
				result = ShowForm(mRow);
				if (result == DialogResult.Cancel) break;
			}
			return result;
		}

		private DialogResult ShowForm(Filter.Row mRow) {
			DialogResult result = DialogResult.OK;

			//initialise
			ArrayList FilterValueList = new ArrayList();
			foreach (FilterValue fvalue in mRow.Values) {
				if (fvalue.ValueType == FilterValue.ValueTypes.REQUEST) { FilterValueList.Add(fvalue); }
			}

			// A row with no requested values returns OK without showing the form.
			if (FilterValueList.Count == 0) { return result; }

			Graphics g = Graphics.FromHwnd(Handle);
			ArrayList LabelList = new ArrayList();
			ArrayList ControlList = new ArrayList();
			Control firstCtrl = null;
			int w = 0; int h = 0;
			int iIndex = 0;

			//Create labels and controls
			foreach (FilterValue fvalue in FilterValueList)   //Create labels
			{
				Label label = new Label();
				SizeF sizef = g.MeasureString(fvalue.Text, this.Font);
				int wlabels = (int)(sizef.Width);
				w = System.Math.Max(w, wlabels);
				label.Text = fvalue.Text;
				// Each value takes a 40-pixel band: the label at 10 + 40·i and its control at 25 +
				// 40·i (the date picker at 30). For i = 2 that gives 90 and 105.
				label.Location = new Point(10, 10 + iIndex * 40);
				label.Size = new Size(wlabels + 10, 20);
				LabelList.Add(label);
				Controls.Add(label);
				// The field type picks the control. Text lists and booleans get a combo box filled
				// from GetList, dates get a picker using the file's date pattern, and every other
				// type gets a text box.
				Type mType = MPPFields.GetType(mRow.FieldID, mFilter.Type);
				switch (mType.Name) {
					case "MPPTextList": {
						ComboBox cb = new ComboBox();
						cb.Location = new Point(10, 25 + iIndex * 40);
						cb.Size = new Size(200, 20);
						ControlList.Add(cb);

						///read all text fields
						ArrayList sItems = filterValues.GetList(mType, mRow.FieldID, mFilter.Type);
						foreach (string sItem in sItems) {
							cb.Items.Add(sItem);
						}
						Controls.Add(cb);
						if (firstCtrl == null) firstCtrl = cb;
						cb.BringToFront();
						break;
					}

					case "MPPBool": {
						ComboBox cb = new ComboBox();
						cb.Location = new Point(10, 25 + iIndex * 40);
						cb.Size = new Size(200, 20);
						ControlList.Add(cb);

						//read all text fields
						ArrayList sItems = filterValues.GetList(mType, mRow.FieldID, mFilter.Type);
						foreach (string sItem in sItems) {
							cb.Items.Add(sItem);
						}
						Controls.Add(cb);
						if (firstCtrl == null) firstCtrl = cb;
						cb.BringToFront();
						break;
					}

					case "MPPDate": {
						DateTimePicker picker = new DateTimePicker();
						picker.Location = new Point(10, 30 + iIndex * 40);
						picker.Size = new Size(200, 20);
						picker.Format = DateTimePickerFormat.Custom;
						picker.CustomFormat = mFile.OptionsViewDate.GetPattern();
						ControlList.Add(picker);
						Controls.Add(picker);
						if (firstCtrl == null) firstCtrl = picker;
						picker.BringToFront();
						break;
					}

					default: {
						TextBox tb = new TextBox();
						tb.Location = new Point(10, 25 + iIndex * 40);
						tb.Size = new Size(200, 20);
						ControlList.Add(tb);
						Controls.Add(tb);
						if (firstCtrl == null) firstCtrl = tb;
						tb.BringToFront();
						break;
					}
				}
				iIndex++;
			}

			// Width is the widest label plus 100 but at least 300, and height is 40 per value plus
			// 40 but at least 100. For 3 values with a widest label of 250 this gives 350 by 160.
			w = System.Math.Max(w + 100, 300);
			h = System.Math.Max((FilterValueList.Count * 40) + 40, 100);
			Width = w;
			Height = h;
			buttonOK.Location = new Point(Width - buttonOK.Width - 10, buttonOK.Location.Y);
			buttonCancel.Location = new Point(Width - buttonCancel.Width - 10, buttonCancel.Location.Y);

			if (firstCtrl != null) {
				firstCtrl.TabIndex = 0;
				firstCtrl.Select();
				firstCtrl.Focus();
			}

			result = base.ShowDialog();

			//read data
			iIndex = 0;
			foreach (FilterValue fvalue in FilterValueList) {
				// Both lists were filled in the same order, so the index pairs each value with its
				// own control.
				Control ctrl = (Control)ControlList[iIndex];
				iIndex++;
				try {
					// The type depends only on the row, so every value in a row takes the same
					// branch, and each cast matches the control built for that type above. Any
					// other failure is swallowed and leaves that value unchanged.
					Type mType = MPPFields.GetType(mRow.FieldID, mFilter.Type);
					switch (mType.Name) {
						case "MPPTextList": {
							string sVal = "";
							sVal = ((ComboBox)ctrl).Text;
							fvalue.Value = sVal;
							break;
						}

						case "MPPBool": {
							var cb = (ComboBox)ctrl;
							// Combo index 0 stores 1 and index 1 stores 0; no selection (-1)
							// stores 2.
							fvalue.Value = 1 - cb.SelectedIndex;
							break;
						}

						case "MPPCost": {
							var tb = (TextBox)ctrl;
							double dVal = 0;
							try {
								dVal = Convert.ToDouble(tb.Text);
							} catch { }
							// Costs are stored in hundredths and rounded half to even: "12.345"
							// gives 1234.5 and then 1234. Text that does not parse gives 0.
							fvalue.Value = Math.Round(dVal * 100);
							break;
						}

						case "MPPDuration": {
							var tb = (TextBox)ctrl;
							var iVal = 0;
							try {
								// Text that is not a whole number, such as "1.5", stores 0.
								iVal = Convert.ToInt32(tb.Text);
							} catch { }
							fvalue.Value = iVal;
							break;
						}

						case "MPPPercent": {
							var tb = (TextBox)ctrl;
							var iVal = 0;
							try {
								iVal = Convert.ToInt32(tb.Text);
							} catch { }
							fvalue.Value = iVal;
							break;
						}

						case "MPPDate": {
							var tb = (DateTimePicker)ctrl;
							// Only the date part is kept; the time is dropped.
							fvalue.Value = tb.Value.Date;
							break;
						}

						case "String": {
							var tb = (TextBox)ctrl;
							fvalue.Value = tb.Text;
							break;
						}

						default: {
							var tb = (TextBox)ctrl;
							var iVal = 0;
							try {
								iVal = Convert.ToInt32(tb.Text);
							} catch { }
							fvalue.Value = iVal;
							break;
						}
					}
				} catch { }
			}

			//remove existing controls
			foreach (Control ctrl in LabelList) {
				Controls.Remove(ctrl);
			}
			foreach (Control ctrl in ControlList) {
				Controls.Remove(ctrl);
			}

			return result;
		}

		static public ArrayList FilterListValues(MPPFile mFile, string mFilterName, ArrayList mItems, ClassType mType) {
			// Starts from a shallow copy, so if no filter matches both name and type, or the user
			// cancels, the caller gets the items unfiltered. Only the first matching filter is
			// used.
			ArrayList result = (ArrayList)mItems.Clone();
			foreach (Filter mFilter in mFile.Filters) {
				if ((mFilter.Name == mFilterName) && (mFilter.Type == mType)) {
					FilterValues fvs = new FilterValues(mFilter, mFile);
					var fvdlg = new FilterValuesDialog(fvs);
					if (fvdlg.ShowDialog() != DialogResult.OK) { break; }

					result = mFilter.FilterList(mItems, false, "");
					break;

				}
			}
			return result;
		}



	}
}
