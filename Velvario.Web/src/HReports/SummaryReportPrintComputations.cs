/*
 * Works out how a summary report is split into printed pages. It measures the header and detail
 * row heights on a throwaway 1x1 bitmap and scales them by the vertical zoom. It then packs 32 row
 * indexes into groups that fit the page height, and records one PageInfoSimpleReport per group and
 * column in PagesInfo. Compute must run before NumberOfPages, NumberOfRows or NumberOfColumns
 * report anything but zero.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.HReports
{
    public class SummaryReportPrintComputations : IDisposable
    {
        private int m_NumberOfColumns;
        /// <summary>
        /// Holds PageInfoSimpleReport entries in page order; Compute clears and refills it, so
        /// calling Compute again does not duplicate pages.
        /// </summary>
        public ArrayList PagesInfo = new ArrayList();

        public Velvario.Web.Print.AdvancedPrintSettings m_AdvancedPrintSettings;
        public Point Zoom;
        public Size PageSize;
        public SummaryReport SReport;

        /// <summary>
        /// Only stores its inputs; no measuring happens until Compute is called.
        /// </summary>
        public SummaryReportPrintComputations(SummaryReport _Report, Point _Zoom, Velvario.Web.Print.AdvancedPrintSettings _AdvancedPrintSettings, Size _UsefulPageSize)
        {
            PageSize = _UsefulPageSize;
            SReport = _Report;
            Zoom = _Zoom;
            m_AdvancedPrintSettings = _AdvancedPrintSettings;     
        }
        
        public void Compute()
        {
            Bitmap bmTemp = new Bitmap(1, 1);
            Graphics g = Graphics.FromImage(bmTemp);
            StringFormat sf = new StringFormat(StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.LineLimit);
            //compute crosstab dimensions

            //header height
            SizeF sz;
            // The sample text mixes tall and descending letters, so the measured height covers a
            // full line of the header font.
            sz = g.MeasureString("ifgpqyYjJxW", SReport.fHeaderFont, 1000, sf);
            float HeaderHeight;
            // Adds one pixel above and one below the measured text. The result is then scaled by
            // Zoom.Y as a percentage: for example, 14 at zoom 150 gives 21.
            HeaderHeight = sz.Height + 2 * 1;
            HeaderHeight = (HeaderHeight * Zoom.Y) / 100;
            
            //detail height
            float DetailHeight;
            sz = g.MeasureString("ifgpqyYjJxW", SReport.fDetailsFont, 1000, sf);
            DetailHeight = sz.Height + 2 * 1;
            DetailHeight = (DetailHeight * Zoom.Y) / 100;

            Velvario.MPPPCL.Support.Collections.ArrayList GridColumnsIndexes = new Velvario.MPPPCL.Support.Collections.ArrayList();
            Velvario.MPPPCL.Support.Collections.ArrayList GridRowsIndexes = new Velvario.MPPPCL.Support.Collections.ArrayList();
            Velvario.MPPPCL.Support.Collections.ArrayList RowsIndexes;

            //number of columns
            int NumberOfColumns  = 0;

            //number of rows
            int NumberOfRows = 0;

            //calculate the number of columns per page
            Velvario.MPPPCL.Support.Collections.ArrayList ColumnIndexes = new Velvario.MPPPCL.Support.Collections.ArrayList();
            // There is only one column group, holding column indexes 0 and 1, so every page spans
            // the full width and the page count equals the number of row groups.
            ColumnIndexes.Add(0); //header column
            ColumnIndexes.Add(1); //detail column
            NumberOfColumns++;

            GridColumnsIndexes.Add(ColumnIndexes);
            
            //for any row that is there to be written, check if it fits onto the page
            RowsIndexes = new Velvario.MPPPCL.Support.Collections.ArrayList();

            int CurrentRow = (int)HeaderHeight; //first row are headers
            int RowIndex = 0;
            // Walks a fixed set of 32 rows. For example, with page height 100 and header and
            // detail heights of 20, rows 0-3 fill the first page (20, 40, 60, 80, 100). Row 4
            // would reach 120, so it starts the next group.
            for(;RowIndex < 32; RowIndex++)
            {
                //check if there is no room for more rows on this page
                if((CurrentRow + DetailHeight) > PageSize.Height)
                {
                    // A new page repeats the header and already holds the row that overflowed, so
                    // the running height restarts at header plus one detail row. If even row 0
                    // does not fit, the group closed here is empty.
                    CurrentRow = (int)HeaderHeight + (int)DetailHeight; //first row are headers
                    NumberOfRows++;

                    GridRowsIndexes.Add(RowsIndexes);
                    RowsIndexes = new Velvario.MPPPCL.Support.Collections.ArrayList();
                    RowsIndexes.Add(RowIndex); 
                }
                else //there is enough space
                {
                    CurrentRow += (int)DetailHeight;
                    RowsIndexes.Add(RowIndex); 
                }
            }
            // The last open group is always appended after the loop, so there is at least one row
            // group.
            NumberOfRows++;
            GridRowsIndexes.Add(RowsIndexes);

            PagesInfo.Clear();
            int RowOfPageIndex;
            
            // Pages are numbered from 1, row-major: PageIndex = NumberOfColumns * group + column +
            // 1. Here RowIndex is reused as the column counter.
            for(RowOfPageIndex = 0;RowOfPageIndex < NumberOfRows; RowOfPageIndex++)
            {
                RowIndex = 0;
                for(;RowIndex < NumberOfColumns; RowIndex++)
                {
                    PageInfoSimpleReport p;
                    p = new PageInfoSimpleReport();
                    p.PageIndex = NumberOfColumns * RowOfPageIndex + RowIndex + 1;
                    p.ColumnIndex = RowIndex + 1;

                    p.GridColumnsIndexes = (Velvario.MPPPCL.Support.Collections.ArrayList)GridColumnsIndexes[RowIndex];
                    p.GridRowsIndexes = (Velvario.MPPPCL.Support.Collections.ArrayList)GridRowsIndexes[RowOfPageIndex];
                    
                    PagesInfo.Add(p);
                }
            }

            // Saved for the NumberOfRows property, which divides the page count by it.
            m_NumberOfColumns = NumberOfColumns;
            g.Dispose();
            bmTemp.Dispose();
        }
        public int NumberOfPages
        {
            get
            {
                return PagesInfo.Count;
            }
        }

        /// <summary>
        /// Ceiling of pages divided by columns: 8 pages over 1 column gives 8. Before Compute the
        /// column count is 0, and this returns 0 instead of dividing by zero.
        /// </summary>
        public int NumberOfRows
        {
            get
            {
                if (m_NumberOfColumns == 0)
                {
                    return 0;
                }
                return (PagesInfo.Count % m_NumberOfColumns == 0 ? 0 : 1) + PagesInfo.Count / m_NumberOfColumns;
            }
        }

        public int NumberOfColumns
        {
            get
            {
                return m_NumberOfColumns;
            }
        }

        #region Dispose Methods and finalizer
        /// <summary>
        /// Holds nothing to release: Compute disposes its own Graphics and bitmap before returning.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
