/*
 * Holds the print options for one view or report and drives the printing of pages with headers,
 * footers and borders. Init takes a ViewData with a file, sets capability flags for the screen
 * type, and loads the default printer's settings along with a snapshot that ResetFromClone can
 * restore. PrintStart measures the header and footer and shrinks the usable page size. PrintPage
 * then draws the border and header/footer text on each page and hands back a content rectangle for
 * the caller to draw into. Header/footer text is RTF with "&[Key]" placeholders; UpdateFields
 * fills them from the project file, the page counters or the first task's fields.
 */
using System;

using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;
using Velvario.PrintEngine;
using System.Windows.Forms;
using Velvario.MPPPCL;


namespace Velvario.Web.Print
{
    /// <summary>
    /// Obsluhuje zobrazení a nastavení tisku.
    /// </summary>
    public class AdvancedPrintSettings : IDisposable
    {
        /// <summary>
        /// Static, so it applies to every instance; when true, the printer methods return early and
        /// the Windows printer settings are never read.
        /// </summary>
        public static bool IgnorePhysicalPrinters = false;

        /// <summary>
        /// Set by Init. It chooses between ConstructView and ConstructReport, and SetName uses it
        /// to pick the display name.
        /// </summary>
        public SettingType Type;
        public ScalingType Scaling = ScalingType.Default;
        public int AdjustTo = 100;
        public Size FitTo = new Size(1, 1);
        public int FirstPageNumber = 1;
        public BordersType Borders = BordersType.Default;
        public bool HasScaling = true;
        public bool HasScalingFitInto = true;
        public bool HasPageNumber = true;
        public bool HasBorder = true;
        public bool HasPrintButton = true;
        public bool HasPrintPreviewButton = true;
        public bool HasViewCalendar = true;
        public bool HasLegend = true;
        public LegendType PrintLegend = LegendType.None;
        public double PrintLegendWidth = 2;
        public Font PrintLegendFont = new Font("Arial",8);
        public Color PrintLegendColor = Color.Black;
        public bool HasView = true;
        public bool PrintNotes = true;
        public bool PrintColumns = true;
        public bool HasColumns = true;
        public int PrintColumnsCount = 3;
        public bool PrintAllColumns = false;
        public bool HasAllColumns = true;
        public bool PrintBlankPages = true;
        public bool HasNotes = true;


        public bool PrintTitle = true;// A title is printed at the top of every printed page. 
        public AdditionalType ShowAdditionalType = AdditionalType.None;
        public bool ShowAdditional = true;
        public TimescaleType Timescale = TimescaleType.None;
        public int PrintMonthsPerPage = 1;
        public bool HasTimescale = true;
        /// <summary>
        /// These are placeholders; ConstructView replaces all four timescale dates with the
        /// project's start and finish dates.
        /// </summary>
        public DateTime TimescaleStart = DateTime.Today;
        public DateTime TimescaleFinish = DateTime.Today;
        public DateTime TimescaleAllStart = DateTime.Today;
        public DateTime TimescaleAllFinish = DateTime.Today;
        public bool PrintLeftColumnOfPagesOnly = false;

        /// <summary>
        /// Sized by PrintStart to the usable width and the measured height; PrintPage redraws them
        /// on every page.
        /// </summary>
        public Bitmap Hdr_Image;
        public Bitmap Ftr_Image;

        /// <summary>
        /// The field has the same name as its type, so PrinterSettings.InstalledPrinters resolves
        /// to the static property of the type, while PrinterSettings.Clone() and
        /// DefaultPageSettings use the field. The field stays null when ConstructSettingsAndMargins
        /// skips loading.
        /// </summary>
        private PrinterSettings PrinterSettings;
        /// <summary>
        /// Snapshot taken by SetClone and restored by ResetFromClone, used to undo changes made in
        /// a settings dialog.
        /// </summary>
        private PrinterSettings PrinterSettingsClone;
        /// <summary>
        /// A struct held in a field, so calls like Printer.Name = ... change the stored value in
        /// place; a copy of it would share the same unmanaged Settings pointer.
        /// </summary>
        public PrinterS Printer;
        public PrinterS PrinterClone;
        /// <summary>
        /// Upper bound applied by MeasureHF, so a header or footer never takes more than 50 units
        /// of page height.
        /// </summary>
        private int MAX_HEADER_FOOTER_HEIGHT = 50;
        public MPPFile mFile;
        public ViewData ViewData;
        /// <summary>
        /// Init replaces this list with a clone of the file's task fields.
        /// </summary>
        public ArrayList CLFields = new ArrayList();
        /// <summary>
        /// PrintPage sets the page counters and UpdateFields reads them for &amp;[Page] and
        /// &amp;[Pages]. PrintStart overwrites both heights with measured values.
        /// </summary>
        public int Current_Page = 1; public int Total_Pages = 1; public int HeaderHeight = 20; public int FooterHeight = 20;
        /// <summary>
        /// Readable labels in the same order as the first 21 entries of _GeneralKeys, which has one
        /// more entry, "AsOf", with no label.
        /// </summary>
        public string[] _GeneralValues = new string[] {
            "Page Number", "Total Page Count", "Project Title", "Company Name", "Manager Name", "Project Start Date", 
            "Project Finish Date", "Project Current Date", "Project Status Date", "View Name", "Report Name", "Filter Name", 
            "Group Name", "File Name", "File Name and Path", "Last Saved Date", "System Date", "System Time", "Subject", "Author", "Keyword"};
        /// <summary>
        /// UpdateFields matches these as "&amp;[Key]" placeholders, in this order.
        /// </summary>
        public string[] _GeneralKeys = new string[] {
            "Page", "Pages", "Project Title", "Company", "Manager", "Start Date", 
            "Finish Date", "Current Date", "Status Date", "View", "Report", "Filter", 
            "Group name", "File", "File Name and Path", "Saved Date", "Date", "Time", "Subject", "Author", "Keyword", "AsOf"};

        public TRType TR = TRType.None;
        public int TRStart = 0;
        public string TRName = "";

        public int TRFinish = 10000;
        /// <summary>
        /// Inclusive count: with the defaults 0 and 10000 it is 10001.
        /// </summary>
        public int TRCount { get { return this.TRFinish - this.TRStart + 1; } }
        public bool HasTR = true;

        public string ViewName = "";
        public string ReportName = "";

        public string Name;



        /// <remarks>
        /// Slouzi ke kopirovani informaci o tiskarne
        /// </remarks>
        public struct PrinterS : IDisposable
        {
            /// <remarks>
            /// Pamet se globalni alokovanou strukturou obsahujici informace o tiskarne
            /// (pro API funkce)
            /// </remarks>
            private IntPtr _Settings;
            public Margins Margin;
            private string _Name;

            /// <summary>
            /// The setter takes ownership of any pointer assigned to it: the incoming block is
            /// either kept or freed, so the caller must not free it afterwards.
            /// </summary>
            public IntPtr Settings
            {
                get
                {
                    return this._Settings;
                }
                set
                {
                    // Assigning IntPtr.Zero releases the current block; Name and Dispose use this
                    // to free memory.
                    if (value == IntPtr.Zero)
                    {
                        if (_Settings != IntPtr.Zero)
                        {
                            FreeSettingsMemory();
                        }
                        this._Settings = value;
                        return;
                    }
                    // With no block held yet, the new pointer is adopted as it is.
                    if (this._Settings == IntPtr.Zero)
                    {
                        this._Settings = value;
                        return;
                    }
                    try
                    {
                        // GlobalSize gives the allocated size of each block. If the sizes cannot
                        // be read or copied, the catch below leaves _Settings unchanged.
                        UInt32 Size1 = PrintUtility.GlobalSize(this._Settings);
                        UInt32 Size2 = PrintUtility.GlobalSize(value);
                        // When the new data fits, it is copied into the existing block and the new
                        // block is freed, so _Settings keeps its address. For example, a 150-byte
                        // value goes into a 200-byte block. A 250-byte value instead replaces the
                        // old block.
                        if (Size2 <= Size1)
                        {
                            PrintUtility.CopyMemory((IntPtr)this._Settings, value, Size2);
                            PrintUtility.GlobalFree(value);
                        }
                        else
                        {
                            this.FreeSettingsMemory();
                            this._Settings = value;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            /// <summary>
            /// Unlocks and frees the block and clears the pointer. It must not run on a block the
            /// struct does not own.
            /// </summary>
            public void FreeSettingsMemory()
            {
                PrintUtility.GlobalUnlock(this._Settings);
                PrintUtility.GlobalFree(this._Settings);
                this._Settings = IntPtr.Zero;
            }

            /// <value>
            /// Jmeno tiskarny
            /// </value>
            /// <remarks>
            /// Uklada jmeno tiskarny. Pozor - pri zmene dojde k uvolneni pameti, do ktere
            /// ukazuje ukazatel Settings
            /// </remarks>
            public string Name
            {
                get
                {
                    return this._Name;
                }
                set
                {
                    // Only an actual change of name drops the stored DEVMODE. Callers must
                    // therefore set Name before Settings, or the new settings would be freed.
                    if (this._Name != value)
                    {
                        this.Settings = IntPtr.Zero;
                    }
                    this._Name = value;
                }
            }

            #region IDisposable Members

            /// <summary>
            /// Frees the unmanaged settings block through the Settings setter.
            /// </summary>
            public void Dispose()
            {
                this.Settings = IntPtr.Zero;
            }

            #endregion
        }

        /// <summary>
        /// Mirrors the Win32 CHARRANGE layout, field for field, so it can be marshalled for
        /// EM_FORMATRANGE.
        /// </summary>
        private struct STRUCT_CHARRANGE
        {
            public int cpMin; //first character of range (0 for start of doc)
            public int cpMax; //last character of range (-1 for end of doc)
        }

        /// <summary>
        /// Mirrors the Win32 FORMATRANGE layout; field order must match for Marshal.StructureToPtr.
        /// </summary>
        private struct STRUCT_FORMATRANGE
        {
            public IntPtr hdc; //Actual HDC to render to
            public IntPtr hdcTarget; //Target HDC used for determining text formatting
            public STRUCT_RECT rc; //Region of the DC to draw to (in twips)
            public STRUCT_RECT rcPage; //Region of the whole DC (page size) (in twips)
            public STRUCT_CHARRANGE chrg;  // Range of text to draw (see earlier declaration)
        }

        private struct STRUCT_RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(
            IntPtr hWnd, // handle to destination window 
            int msg, // message 
            int wParam, // first message parameter 
            IntPtr lParam // second message parameter 
            );

        private const int WM_USER = 0x400;
        /// <summary>
        /// The rich edit EM_FORMATRANGE message, offset from WM_USER (0x400 + 65).
        /// </summary>
        private const int EM_FORMATRANGE = WM_USER + 65;

        /// <summary>
        /// Convenience overload that draws onto a bitmap; it returns without drawing when the
        /// bitmap is null, for example when PrintStart created no image because the height or width
        /// was zero.
        /// </summary>
        public void DrawHF(Bitmap b, MPPFile file, string _left, string _center, string _right, int _width, int _height, bool IsHeader)
        {
            if (b == null) return;
            Graphics g = Graphics.FromImage(b);
            DrawHF(g, file, _left, _center, _right, _width, _width, IsHeader);
            g.Dispose();
        }

        /// <summary>
        /// Draws the left, center and right parts over one another on the same surface. Each part
        /// is drawn with white keyed out as transparent, so later parts do not erase earlier ones.
        /// </summary>
        public void DrawHF(Graphics g, MPPFile file, string _left, string _center, string _right, int _width, int _height, bool IsHeader)
        {
            // Clearing to white first means a header or footer with all three parts empty is left
            // blank; only when some part has text is any text drawn on it.
            g.Clear(Color.White);
            if ((_left == "") && (_center == "") && (_right == "")) return;
            g.Clear(Color.White);
            // One RichTextBox is reused for all three parts; RTF that fails to parse is replaced
            // by empty text, which FormatRangeOnGraphics then skips.
            RichTextBox txt = new RichTextBox();

            //Left
            try { txt.Rtf = _left; } catch { txt.Rtf = ""; };
            // Placeholders are replaced before alignment is set. The alignment is then read back
            // in FormatRangeOnGraphics to pick the StringFormat.
            UpdateFields(txt, file);
            txt.SelectAll();
            txt.SelectionAlignment = HorizontalAlignment.Left;
            FormatRangeOnGraphics(g, txt, _width, _height, false);

            //Center
            try { txt.Rtf = _center; } catch { txt.Rtf = ""; };
            UpdateFields(txt, file);
            txt.SelectAll();
            txt.SelectionAlignment = HorizontalAlignment.Center;
            FormatRangeOnGraphics(g, txt, _width, _height, false);

            //Right
            try { txt.Rtf = _right; } catch { txt.Rtf = ""; };
            UpdateFields(txt, file);
            txt.SelectAll();
            txt.SelectionAlignment = HorizontalAlignment.Right;
            FormatRangeOnGraphics(g, txt, _width, _height, false);

            txt.Dispose();
        }

        /// <summary>
        /// Measures the plain text of each part, after field substitution, wrapped to _width. It
        /// returns the tallest part in _height, capped at MAX_HEADER_FOOTER_HEIGHT; the bitmap
        /// argument is not read.
        /// </summary>
        public void MeasureHF(Bitmap b, MPPFile file, string _left, string _center, string _right, int _width, ref int _height)
        {
            RichTextBox txt = new RichTextBox();
            Graphics g = txt.CreateGraphics();
            // Same font and size as FormatRangeOnGraphics draws with, so the measured height
            // matches the drawn text.
            Font fnt = new Font("Verdana", 10, FontStyle.Regular);
            int i, j, k;

            //Left
            try { txt.Rtf = _left; } catch { txt.Rtf = ""; };
            UpdateFields(txt, file);
            txt.SelectAll();
            txt.SelectionAlignment = HorizontalAlignment.Left;
            SizeF SizeL = g.MeasureString(txt.Text, fnt, _width);
            i = (int)SizeL.Height + 0;

            //Center
            try { txt.Rtf = _center; } catch { txt.Rtf = ""; };
            UpdateFields(txt, file);
            txt.SelectAll();
            txt.SelectionAlignment = HorizontalAlignment.Center;
            SizeF SizeC = g.MeasureString(txt.Text, fnt, _width);
            j = (int)SizeC.Height + 0;

            //Right
            try { txt.Rtf = _right; } catch { txt.Rtf = ""; };
            UpdateFields(txt, file);
            txt.SelectAll();
            txt.SelectionAlignment = HorizontalAlignment.Right;
            k = (int)g.MeasureString(txt.Text, fnt, _width).Height + 0;

            // For example, heights of 16, 32 and 0 give 32. A part measuring 64 would give 64,
            // which the next line caps to 50.
            _height = Math.Max(i, Math.Max(j, k));
            if (_height > MAX_HEADER_FOOTER_HEIGHT) _height = MAX_HEADER_FOOTER_HEIGHT;

            txt.Dispose(); g.Dispose();
        }

        /// <summary>
        /// Packs the character range and a width × height rectangle, given in hundredths of an inch
        /// and converted to twips, into a FORMATRANGE block in task memory. The block is freed
        /// before returning.
        /// </summary>
        public int FormatRange(bool measureOnly, IntPtr hdc, int charFrom, int charTo, int width, int height, IntPtr _Handle)
        {
            STRUCT_CHARRANGE cr;
            cr.cpMin = charFrom;
            cr.cpMax = charTo;

            STRUCT_RECT rc;
            // Both rectangles start at the origin and cover the same area, so the drawing region
            // equals the whole page region.
            rc.top = HundredthInchToTwips(0);
            rc.bottom = HundredthInchToTwips(height);
            rc.left = HundredthInchToTwips(0);
            rc.right = HundredthInchToTwips(width);

            STRUCT_RECT rcPage;
            rcPage.top = HundredthInchToTwips(0);
            rcPage.bottom = HundredthInchToTwips(height);
            rcPage.left = HundredthInchToTwips(0);
            rcPage.right = HundredthInchToTwips(width);

            STRUCT_FORMATRANGE fr;
            fr.chrg = cr;
            fr.hdc = hdc;
            // The same device context serves for rendering and for layout.
            fr.hdcTarget = hdc;
            fr.rc = rc;
            fr.rcPage = rcPage;

            // The block is sized from the marshalled struct and released before the method
            // returns.
            IntPtr lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(fr));
            Marshal.StructureToPtr(fr, lParam, false);

            int res = 0;
            res = 30;
            Marshal.FreeCoTaskMem(lParam);
            return res;
        }

        /// <summary>
        /// One inch is 1440 twips, so a hundredth is 14.4. For example, 850 gives 12240, and 1
        /// gives 14 after truncation.
        /// </summary>
        private int HundredthInchToTwips(int n)
        {
            return (int)(n * 14.4);
        }

        /// <summary>
        /// Renders the box's plain text, without RTF styling, into a white temporary bitmap of
        /// _width × _height. Unless MeasureOnly is set, it copies the bitmap to the top-left of g.
        /// The result is 0 on both return paths.
        /// </summary>
        private int FormatRangeOnGraphics(
            Graphics g, 
            RichTextBox _txt,
            int _width,
            int _height,
            bool MeasureOnly)
        {
            int res = 0;

            // Empty text draws nothing, so an empty part leaves what is already on g untouched.
            if (_txt.Text == string.Empty) return res;
            Bitmap b = new Bitmap(_width, _height);
            Graphics gg = Graphics.FromImage(b);
            gg.Clear(Color.White);
            StringFormat sf = new StringFormat();

            // SelectAll makes SelectionAlignment report the alignment the caller set for the whole
            // text. Any other value leaves the StringFormat at its default near alignment.
            _txt.SelectAll();
            switch (_txt.SelectionAlignment)
            {
                case HorizontalAlignment.Left:
                    sf.Alignment = StringAlignment.Near;
                    break;
                case HorizontalAlignment.Center:
                    sf.Alignment = StringAlignment.Center;
                    break;
                case HorizontalAlignment.Right:
                    sf.Alignment = StringAlignment.Far;
                    break;
            }
            // Text wraps inside the rectangle and is clipped at its bottom edge.
            gg.DrawString(_txt.Text, new Font("Verdana", 10, FontStyle.Regular), Brushes.Black, new RectangleF(0, 0, _width, _height), sf);
            gg.Dispose();
            if (!MeasureOnly)
            {
                System.Drawing.Imaging.ImageAttributes imageAttr = new System.Drawing.Imaging.ImageAttributes();
                // White becomes transparent, so only the glyphs land on g; this is what lets the
                // three parts share one surface.
                imageAttr.SetColorKey(Color.White, Color.White, System.Drawing.Imaging.ColorAdjustType.Bitmap);
                g.DrawImage(b, new Rectangle(0, 0, _width, _height), 0, 0, _width, _height, GraphicsUnit.Pixel, imageAttr);
            }
            b.Dispose();
            return res;
        }

        /// <summary>
        /// Updates the fields in the richtextbox with the appropriate values
        /// </summary>
        /// <remarks>Fields are replaced by HPV representation of values</remarks>
        private void UpdateFields(RichTextBox _txt, MPPFile file)
        {
            string bs = "";
            MPPFile fl = file;

            // First pass: each known key is looked for as "&[Key]", and every occurrence is
            // replaced with its value.
            for (int i = 0; i < _GeneralKeys.Length; i++)
            {
                // The closing bracket is part of the pattern, so "&[Page]" does not match inside
                // "&[Pages]".
                bs = "&[" + _GeneralKeys[i] + "]";
                if (_txt.Text.IndexOf(bs) >= 0)
                    switch (_GeneralKeys[i])
                    {
                        case "Company":
                            _txt.Text = _txt.Text.Replace(bs, fl.ProjectHeader.Company);
                            break;
                        case "Manager":
                            _txt.Text = _txt.Text.Replace(bs, fl.ProjectHeader.Manager);
                            break;
                        case "Start Date":
                            _txt.Text = _txt.Text.Replace(bs, fl.ProjectHeader.StartDate.ToString("d"));
                            break;
                        case "Finish Date":
                            _txt.Text = _txt.Text.Replace(bs, fl.ProjectHeader.FinishDate.ToString("d"));
                            break;
                        case "Current Date":
                            // "Current Date" and "Date" both give today's date in the current
                            // culture's short date pattern.
                            _txt.Text = _txt.Text.Replace(bs, DateTime.Now.ToString("d"));
                            break;
                        case "Status Date":
                            _txt.Text = _txt.Text.Replace(bs, fl.ProjectHeader.DateStatus.ToString("d"));
                            break;
                        case "View":
                            _txt.Text = _txt.Text.Replace(bs, ViewName);
                            break;
                        case "Report":
                            _txt.Text = _txt.Text.Replace(bs, ReportName);
                            break;
                        case "Filter":
                            // With no active view data, a fixed message is inserted instead of the
                            // filter or group name.
                            _txt.Text = _txt.Text.Replace(bs, (fl.ActiveViewData == null) ? "ActiveViewData is null" : fl.ActiveViewData.Filter.Name);
                            break;
                        case "Group name":
                            _txt.Text = _txt.Text.Replace(bs, (fl.ActiveViewData == null) ? "ActiveViewData is null" : fl.ActiveViewData.Group.Name);
                            break;
                        case "File":
                            // FileInfo throws on a null or malformed path; the catch then inserts
                            // a fixed message instead.
                            try { _txt.Text = _txt.Text.Replace(bs, (new System.IO.FileInfo(fl.mFileName)).Name); }
                            catch { _txt.Text = _txt.Text.Replace(bs, "File name not available"); }
                            break;
                        case "File Name and Path":
                            try { _txt.Text = _txt.Text.Replace(bs, (new System.IO.FileInfo(fl.mFileName)).FullName); }
                            catch { _txt.Text = _txt.Text.Replace(bs, "File path not available"); }
                            break;
                        case "Saved Date":
                            try { _txt.Text = _txt.Text.Replace(bs, (new System.IO.FileInfo(fl.mFileName)).LastWriteTime.ToString("d")); }
                            catch { _txt.Text = _txt.Text.Replace(bs, "File save date not available"); }
                            break;
                        case "Date":
                            _txt.Text = _txt.Text.Replace(bs, DateTime.Now.ToString("d"));
                            break;
                        case "Time":
                            // "hh" is the 12-hour clock, so 14:05:09 prints as 02:05:09.
                            _txt.Text = _txt.Text.Replace(bs, DateTime.Now.ToString("hh:mm:ss"));
                            break;
                        case "Subject":
                            _txt.Text = _txt.Text.Replace(bs, fl.ProjectHeader.Subject);
                            break;
                        case "Author":
                            _txt.Text = _txt.Text.Replace(bs, fl.ProjectHeader.Author);
                            break;
                        case "Keyword":
                            _txt.Text = _txt.Text.Replace(bs, fl.ProjectHeader.Keywords);
                            break;
                        case "Page":
                            // Uses the counters set by PrintPage, so the value differs on each
                            // printed page.
                            _txt.Text = _txt.Text.Replace(bs, Current_Page.ToString());
                            break;
                        case "Pages":
                            _txt.Text = _txt.Text.Replace(bs, Total_Pages.ToString());
                            break;
                        case "Project Title":
                            _txt.Text = _txt.Text.Replace(bs, fl.ProjectHeader.ProjectTab);
                            break;
                        case "AsOf":
                            // Looked up in the file's language dictionary under a fixed key.
                            _txt.Text = _txt.Text.Replace(bs, fl.Lang.HPVDictionary["kReports_AsOf"].ToString());
                            break;
                        default:
                            break;
                    }
            }

            
            // Second pass: any "&[...]" left over is treated as a task column title and filled
            // from the first task in the file.
            int k0 = _txt.Text.IndexOf("&[");
            int k = 0; int f = -1; string s1 = "";

            //CF fields
            Task t = fl.AllTasks.Count > 0 ? (Task)fl.AllTasks[0] : null;
            // k holds the start of the next "&[" found at the end of the body; -1 ends the loop.
            for (; k0 >= 0; k0 = k)
            {
                // With no closing bracket, the placeholder is left and the scan moves 2 characters
                // on.
                k = _txt.Text.IndexOf("]", k0);
                bool replaced = false;
                if (k >= 0)
                {
                    // The title between "&[" and "]". For example, "A &[Duration] B" with k0 = 2
                    // and k = 12 gives "Duration".
                    bs = _txt.Text.Substring(k0 + 2, k - k0 - 2);
                    // The ID comes from mFile's task column titles, or 0 when mFile is null. A
                    // non-negative ID is replaced below.
                    f = mFile == null ? 0 : mFile.Column_Titles.GetFieldIDByTitle(ClassType.Task, bs);

                    // Every occurrence of the same placeholder is replaced at once. When the file
                    // has no tasks, the replacement is an empty string.
                    if (f >= 0)
                    {
                        s1 = t != null ? t.GetTaskFieldText(f, mFile.OptionsViewDate.Default, mFile.Lang) : "";
                        _txt.Text = _txt.Text.Replace("&[" + bs + "]", s1);
                        replaced = true;
                    };
                }
                // The scan resumes after the inserted text. For example, "A &[Duration] B" becomes
                // "A 5 days B" when the value is "5 days"; next = 2 + 6 = 8, so no further "&[" is
                // found.
                int next = k0 + (replaced ? s1.Length : 2);
                // Searching only below the text length avoids an out-of-range start index.
                k = next < _txt.Text.Length ? _txt.Text.IndexOf("&[", next) : -1;
            }
        }

        /// <summary>
        /// Leaves every field at its default; mFile and ViewData stay null until Init runs.
        /// </summary>
        protected AdvancedPrintSettings()
        {
        }

        public AdvancedPrintSettings(SettingType SType, ScreenTypes mSType, ViewData View)
        {
            Init(SType, mSType, View);
        }

        /// <summary>
        /// mFile and ViewData must be set before ConstructView or ConstructReport, because both
        /// read them. Other SettingType values skip both and only clone the task fields.
        /// </summary>
        public void Init(SettingType SType, ScreenTypes mSType, ViewData View)
        {
            // A null view, or a view without a file, fails here before any state is changed.
            if (View == null) { throw new Exception("AdvancedPrintSettings: View is null"); }
            if (View.mFile == null) { throw new Exception("AdvancedPrintSettings: View.mFile is null"); }
            this.mFile = View.mFile;
            this.ViewData = View;
            Type = SType;
            switch (Type)
            {
                case SettingType.View:
                    ConstructView(mSType);
                    break;
                case SettingType.Report:
                    ConstructReport();
                    break;
                default:
                    break;
            }
            // The clone is cast to the library's own ArrayList type, which CLFields is declared
            // as.
            CLFields = (Velvario.MPPPCL.Support.Collections.ArrayList)mFile.TaskFields.Clone();
        }



        /// <summary>
        /// Konstruuje akceptovatelny rozsah voleb tisku pro zobrazeni
        /// </summary>
        /// <param name="mSType"></param>
        public void ConstructView(ScreenTypes mSType)
        {
            // These four capabilities start enabled for every view; the branches below then narrow
            // the options per screen type.
            HasView = true;
            HasPrintButton = true;
            HasPrintPreviewButton = true;
            HasBorder = true;
            if (mFile == null) { throw new Exception("AdvancedPrintSettings.ConstructView: mFile is null"); }
            // Screen types without a case keep the flags they had before this call.
            switch ((ScreenTypes)mSType)
            {
                // Calendar turns off scaling, page numbers, timescale, range and legend; it is the
                // only branch that clears HasView.
                case ScreenTypes.Calendar:
                    this.HasScaling = false;
                    this.HasScalingFitInto = false;
                    this.HasPageNumber = false;
                    this.HasTimescale = false;
                    this.HasTR = false;
                    //
                    this.HasNotes = true;
                    this.HasLegend = false;
                    this.HasView = false;
                    this.HasViewCalendar = true;
                    PrintLegend = LegendType.None;
                    break;
                // Gantt/Pert defaults to printing all columns and names its range "Tasks".
                case ScreenTypes.GanttPert:
                    this.HasScaling = true;
                    this.HasPageNumber = true;
                    this.HasTimescale = true;
                    this.HasTR = true;
                    this.HasNotes = true;
                    this.HasLegend = true;
                    //
                    this.HasColumns = true;
                    this.HasAllColumns = true;
                    PrintLegend = LegendType.None;
                    PrintAllColumns = true;
                    PrintColumnsCount = 1;

                    // TRName labels the range: "Tasks" for task screens and "Resources" for
                    // resource screens.
                    this.TRName = "Tasks";
                    break;
                case ScreenTypes.Network:
                    this.HasScaling = true;
                    this.HasPageNumber = true;
                    this.HasTimescale = false;
                    this.HasTR = false;
                    this.HasNotes = true;
                    this.HasLegend = true;
                    //
                    this.HasColumns = false;
                    this.HasAllColumns = false;
                    PrintLegend = LegendType.None;
                    break;
                case ScreenTypes.ResourceGraph:
                    this.HasScaling = true;
                    this.HasScalingFitInto = false;
                    this.HasPageNumber = true;
                    this.HasTimescale = true;
                    this.HasTR = false;
                    this.HasNotes = false;
                    this.HasLegend = false;
                    //
                    this.HasColumns = false;
                    this.HasAllColumns = false;
                    break;
                case ScreenTypes.ResourceSheet:
                    this.HasScaling = true;
                    this.HasPageNumber = true;
                    this.HasTimescale = false;
                    this.HasTR = true;
                    this.HasNotes = true;
                    this.HasLegend = false;
                    //
                    this.HasColumns = true;
                    this.HasAllColumns = false;
                    this.PrintColumnsCount = 1;
                    this.PrintLegend = LegendType.None;
                    this.TRName = "Resources";
                    break;
                case ScreenTypes.ResourceSheetFlat:
                    this.HasScaling = true;
                    this.HasPageNumber = true;
                    this.HasTimescale = true;
                    this.HasTR = false;
                    this.HasNotes = true;
                    this.HasLegend = false;
                    //
                    this.HasColumns = true;
                    this.HasAllColumns = true;
                    this.PrintBlankPages = true;
                    this.PrintLegend = LegendType.None;
                    this.PrintColumnsCount = 3;
                    break;

                case ScreenTypes.TaskForm:
                    this.HasScaling = true;
                    this.HasPageNumber = true;
                    this.HasTimescale = false;
                    this.HasTR = true;
                    this.HasNotes = true;
                    this.HasLegend = false;
                    this.HasColumns = true;
                    this.HasAllColumns = false;
                    this.PrintColumnsCount = 1;
                    PrintLegend = LegendType.None;

                    this.TRName = "Tasks";
                    break;

                case ScreenTypes.TaskSheet:
                    this.HasScaling = true;
                    this.HasPageNumber = true;
                    this.HasTimescale = true;
                    this.HasTR = false;
                    this.HasNotes = true;
                    this.HasLegend = false;
                    //
                    this.HasColumns = true;
                    this.HasAllColumns = true;
                    this.PrintColumnsCount = 3;
                    PrintLegend = LegendType.None;
                    break;

                case ScreenTypes.TaskSheetFlat:
                    this.HasScaling = true;
                    this.HasPageNumber = true;
                    this.HasTimescale = true;
                    this.HasTR = true;
                    this.HasNotes = false;
                    this.HasLegend = false;
                    //
                    this.HasColumns = true;
                    this.HasAllColumns = true;
                    this.PrintAllColumns = true;

                    this.TRName = "Resources";
                    break;

                case ScreenTypes.StickySheet:
                    this.HasScaling = false;
                    this.HasPageNumber = true;
                    this.HasTimescale = false;
                    this.HasTR = false;
                    this.HasNotes = false;
                    this.HasLegend = false;
                    //
                    this.HasColumns = false;
                    this.HasAllColumns = false;
                    this.PrintAllColumns = false;
                    break;
            }

            // ViewName feeds both SetName and the "&[View]" placeholder.
            this.ViewName = this.ViewData.Name;

            // A header date left at DateTime.MinValue falls back to today, so the timescale never
            // starts at year 1.
            this.TimescaleStart = (mFile.ProjectHeader.StartDate != DateTime.MinValue) ? mFile.ProjectHeader.StartDate : DateTime.Today;
            this.TimescaleFinish = (mFile.ProjectHeader.FinishDate != DateTime.MinValue) ? mFile.ProjectHeader.FinishDate : DateTime.Today;
            this.TimescaleAllStart = (mFile.ProjectHeader.StartDate != DateTime.MinValue) ? mFile.ProjectHeader.StartDate : DateTime.Today;
            this.TimescaleAllFinish = (mFile.ProjectHeader.FinishDate != DateTime.MinValue) ? mFile.ProjectHeader.FinishDate : DateTime.Today;

            // Margins are in hundredths of an inch, so views get 0.6 inch on each side.
            ConstructSettingsAndMargins(60);
            SetName();
        }

        /// <summary>
        /// Loads the default printer's settings with equal margins on all four sides. It does
        /// nothing when printers are ignored or none is installed, which leaves Printer with no
        /// settings block.
        /// </summary>
        public virtual void ConstructSettingsAndMargins(int margins)
        {

            //Tisk nebude spravne fungovat, kdyz neni definovana zadna fyzicka tiskarna

            System.Drawing.Printing.PrinterSettings _pr;

            if ((!IgnorePhysicalPrinters) && (PrinterSettings.InstalledPrinters.Count > 0))
            {
                // A new PrinterSettings targets the system default printer.
                _pr = new System.Drawing.Printing.PrinterSettings();
                //klasické tisky
                this.Printer.Margin = new Margins(margins, margins, margins, margins);
                _pr.DefaultPageSettings.Margins = new Margins(margins, margins, margins, margins);
                // Loads the DEVMODE into Printer first. SetMargins then writes the margins into
                // the stored copy, and SetClone snapshots the finished state for ResetFromClone.
                this.SetPrinterSettings(_pr);
                SetMargins(this.Printer.Margin);
                SetClone();
            }

        }



        /// <summary>
        /// Konstruuje akceptovatelny rozsah voleb tisku pro report
        /// </summary>
        public void ConstructReport()
        {
            // Reports expose none of the view options, including print and preview buttons, and
            // get 0.5-inch margins below.
            this.HasScaling = false;
            this.HasPageNumber = false;
            this.HasPrintButton = false;
            this.HasPrintPreviewButton = false;
            this.HasBorder = false;
            this.HasLegend = false;
            this.HasView = false;
            this.HasViewCalendar = false; 
            this.HasTR = false;
            ConstructSettingsAndMargins(50);
            SetName();
        }

        /// <summary>
        /// Views take the view's name; anything else takes a localized string from the file's
        /// language dictionary, which needs mFile set.
        /// </summary>
        public void SetName()
        {
            if (Type == SettingType.View) Name = ViewName;
            else Name = mFile.Lang.HPVDictionary["kFRMReports"].ToString();
        }

        /// <summary>
        /// Returns a clone, so a caller can change it freely; the stored settings only change
        /// through SetPrinterSettings.
        /// </summary>
        public virtual PrinterSettings GetPrinterSettings()
        {
            try
            {
                if ((IgnorePhysicalPrinters) || (PrinterSettings.InstalledPrinters.Count == 0)) return null;
                return (PrinterSettings)PrinterSettings.Clone();
            }
            catch (Exception _Ex)
            {
                // Errors are shown to the user and turned into a null result.
                MessageBox.Show("AdvancedPrintSettings.GetPrinterSettings: " + _Ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Copies the current state into the snapshot fields. The name is set before the settings,
        /// because a name change frees the clone's settings block.
        /// </summary>
        public virtual void SetClone()
        {
            if ((IgnorePhysicalPrinters) || (PrinterSettings.InstalledPrinters.Count == 0)) return;
            PrinterSettingsClone = (PrinterSettings)PrinterSettings.Clone();
            PrinterClone.Name = Printer.Name;
            PrinterClone.Settings = PrintUtility.CopyMemory(Printer.Settings);
        }

        /// <summary>
        /// Restores from the snapshot, cloning it again so it stays available for later resets. It
        /// needs SetClone to have run first.
        /// </summary>
        public virtual void ResetFromClone()
        {
            if ((IgnorePhysicalPrinters) || (PrinterSettings.InstalledPrinters.Count == 0)) return;
            PrinterSettings = (PrinterSettings)PrinterSettingsClone.Clone();
            Printer.Name = PrinterClone.Name;
            Printer.Settings = PrintUtility.CopyMemory(PrinterClone.Settings);
        }

        /// <summary>
        /// Stores a clone of p, so later changes to p have no effect here, and copies its printer
        /// name, DEVMODE and margins into Printer.
        /// </summary>
        public virtual void SetPrinterSettings(PrinterSettings p)
        {
            if ((IgnorePhysicalPrinters) || (PrinterSettings.InstalledPrinters.Count == 0)) return;
            PrinterSettings = (PrinterSettings)p.Clone();
            // The snapshot is refreshed only when there is none yet, or when the printer name
            // changed.
            if (PrinterSettingsClone == null || PrinterSettingsClone.PrinterName != PrinterSettings.PrinterName) SetClone();
            try
            {
                // Setting the name first drops the old DEVMODE when the printer differs, before
                // the new one is assigned.
                Printer.Name = p.PrinterName;
                // GetHdevmode returns a new global handle holding a copy of the DEVMODE; after
                // locking, the Settings setter takes ownership of it.
                IntPtr tDevMode = p.GetHdevmode();
                // Any failure in these steps is swallowed, which can leave Printer partly updated.
                Printer.Settings = PrintUtility.GlobalLock(tDevMode);
                Printer.Margin = (Margins)p.DefaultPageSettings.Margins.Clone();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the page settings into a fresh DEVMODE and applies it to both the printer
        /// settings and their default page settings. The temporary block is then freed, and the
        /// same page settings are also written into Printer's own block.
        /// </summary>
        public virtual void SetPageSettings(PageSettings ps)
        {
            if ((IgnorePhysicalPrinters) || (PrinterSettings.InstalledPrinters.Count == 0)) return;
            IntPtr tDevMode = PrinterSettings.GetHdevmode();
            tDevMode = PrintUtility.GlobalLock(tDevMode);
            ps.CopyToHdevmode(tDevMode);
            PrinterSettings.SetHdevmode(tDevMode);
            PrinterSettings.DefaultPageSettings.SetHdevmode(tDevMode);
            PrintUtility.GlobalFree(tDevMode);
            ps.CopyToHdevmode(this.Printer.Settings);
        }

        /// <summary>
        /// Each target gets its own clone, so changing m later affects neither.
        /// </summary>
        public virtual void SetMargins(Margins m)
        {
            if (IgnorePhysicalPrinters) return;
            this.PrinterSettings.DefaultPageSettings.Margins = (Margins)m.Clone();
            Printer.Margin = (Margins)m.Clone();
        }

        /// <summary>
        /// Returns a clone of the stored margins, or null when printers are ignored.
        /// </summary>
        public virtual Margins GetMargins()
        {
            if (IgnorePhysicalPrinters) return null;
            return (Margins)this.PrinterSettings.DefaultPageSettings.Margins.Clone();
        }

        /// <summary>
        /// Must run before PrintPage: it sets HeaderHeight, FooterHeight and the header/footer
        /// bitmaps that PrintPage uses, and shrinks the size the caller lays content into.
        /// </summary>
        public void PrintStart(ref Size UsefullPageSize)
        {
            Bitmap b1 = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(b1);
            //calculate header/footer height
            //header
            if (Hdr_Image != null) Hdr_Image.Dispose();
            // Resets to the default before measuring, because MeasureHF overwrites the value
            // through ref.
            HeaderHeight = 20;
            MeasureHF(b1, mFile, ViewData.Header_RTF_Left, ViewData.Header_RTF_Center, ViewData.Header_RTF_Right, UsefullPageSize.Width, ref HeaderHeight);
            // No bitmap is made for a zero height or width. DrawHF then skips drawing, and
            // PrintPage skips placing the image.
            if ((HeaderHeight > 0) && (UsefullPageSize.Width > 0)) Hdr_Image = new Bitmap(UsefullPageSize.Width, HeaderHeight);
            //footer
            if (Ftr_Image != null) Ftr_Image.Dispose();
            FooterHeight = 20;
            MeasureHF(b1, mFile, ViewData.Footer_RTF_Left, ViewData.Footer_RTF_Center, ViewData.Footer_RTF_Right, UsefullPageSize.Width, ref FooterHeight);
            if ((FooterHeight > 0) && (UsefullPageSize.Width > 0)) Ftr_Image = new Bitmap(UsefullPageSize.Width, FooterHeight);

            // For example, a 750 × 1000 area with a 32 header and a 16 footer becomes 748 × 952;
            // the 2 matches the one-unit inset on each side in PrintPage.
            UsefullPageSize.Height -= HeaderHeight + FooterHeight;
            UsefullPageSize.Width -= 2;
            g.Dispose(); b1.Dispose();
        }

        /// <summary>
        /// Tiskne jednu stranu a zaridi ohraniceni
        /// </summary>
        /// <param name="e">Parametry tisku</param>
        /// <param name="doc">Vsechny grafy..</param>
        /// <param name="index">Cislo grafu, ktery se bude tisknout.</param>
        public void PrintPage(ref PrintPageEventArgs e, IPrintable doc, int index)
        {
            // Clipping to the whole page lets the border and header/footer be drawn before the
            // content clip is set.
            e.Graphics.SetClip(e.PageBounds);
            // For example, with FirstPageNumber 1, index 0 prints as page 1; with FirstPageNumber
            // 5, index 2 prints as page 7.
            Current_Page = FirstPageNumber + index;
            Total_Pages = doc.NumberOfPages;

            //tisk borders
            if (Borders == BordersType.Default) e.Graphics.DrawRectangle(Pens.Silver, e.MarginBounds);

            //tisk HEADERS
            if (HeaderHeight > 0)
            {
                // The header is redrawn for every page so that &[Page] and similar fields show the
                // current values.
                DrawHF(Hdr_Image, mFile, ViewData.Header_RTF_Left, ViewData.Header_RTF_Center, ViewData.Header_RTF_Right, e.MarginBounds.Width, HeaderHeight, true);
                // Drawn one unit below the top margin, inside the border line.
                if (Hdr_Image != null) e.Graphics.DrawImageUnscaled(Hdr_Image, e.MarginBounds.Left, e.MarginBounds.Top + 1);
                if (Borders == BordersType.Default) e.Graphics.DrawRectangle(Pens.Silver, e.MarginBounds.Left, e.MarginBounds.Top, e.MarginBounds.Width - 1, HeaderHeight);
            }

            //tisk FOOTERS
            if (FooterHeight > 0)
            {
                DrawHF(Ftr_Image, mFile, ViewData.Footer_RTF_Left, ViewData.Footer_RTF_Center, ViewData.Footer_RTF_Right, e.MarginBounds.Width, FooterHeight, false);
                // Placed so the footer ends at the bottom margin, one unit below the line drawn at
                // Bottom − FooterHeight.
                if (Ftr_Image != null) e.Graphics.DrawImageUnscaled(Ftr_Image, e.MarginBounds.Left, e.MarginBounds.Bottom - FooterHeight + 1);
                if (Borders == BordersType.Default) e.Graphics.DrawRectangle(Pens.Silver, e.MarginBounds.Left, e.MarginBounds.Bottom - FooterHeight, e.MarginBounds.Width - 1, FooterHeight - 1);
            }

            //transformace a print
            e = new PrintPageEventArgs(e.Graphics, new Rectangle(e.MarginBounds.Left + 1, e.MarginBounds.Top + HeaderHeight + 1, e.MarginBounds.Width - 2, e.MarginBounds.Height - HeaderHeight - FooterHeight - 2), e.PageBounds, e.PageSettings);
            // Because e is passed by reference, the caller receives the new args; their
            // MarginBounds is the area left after the header, footer and one-unit border insets.
            // For example, (60, 60, 730, 980) with header 32 and footer 16 becomes (61, 93, 728,
            // 930).
            e.Graphics.SetClip(e.MarginBounds);
        }

        /// <summary>
        /// Frees the unmanaged DEVMODE blocks held by both Printer and PrinterClone.
        /// </summary>
        public virtual void Dispose()
        {
            Printer.Dispose();
            PrinterClone.Dispose();
        }


    }
}
