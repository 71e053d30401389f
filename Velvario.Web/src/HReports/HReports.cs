using System;
using System.Web.UI;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;
using Velvario.Web.Print;

namespace Velvario.Web.HReports
{
    /// <summary>The reports the site prints, by number and by their name in the user's language.</summary>
    public static class HReports
    {
        public static Hashtable GetReportNames(Lang lang)
        {
            Hashtable names = new Hashtable();
            names.Add(0, lang.ValueForKey("kFRMRep_ProjectSummary"));
            names.Add(1, lang.ValueForKey("kFRMRep_WhoDoesWhatWhen"));
            names.Add(2, lang.ValueForKey("kFRMRep_WorkingDays"));
            return names;
        }

        /// <summary>
        /// The report of that name on the file, with a PrinterSettingsWeb for it in
        /// Session["PrinterSettingsWeb"]. The same report of the same file is taken again from the
        /// session, keeping its page setup; readPageSetup false keeps its settings as well.
        /// </summary>
        public static ReportBase GetReport(Page page, MPPFile mpp, string reportName, bool readPageSetup = true)
        {
            PrinterSettingsWeb settings = page.Session["PrinterSettingsWeb"] as PrinterSettingsWeb;
            ReportBase report = settings != null && settings.isReport && settings.rb.Name == reportName && settings.rb.ParentFile == mpp ? settings.rb : null;
            if (report != null && !readPageSetup) return report;
            settings = new PrinterSettingsWeb(page, mpp, null);
            if (report == null)
            {
                Hashtable names = GetReportNames(mpp.Lang);
                string company = mpp.ProjectHeader.Company;
                if (reportName == (string)names[0])
                    report = new SummaryReport(mpp, settings, new SummaryReport.rpDefinition { Name = reportName, Company = company }, ClassType.Task);
                else if (reportName == (string)names[1])
                    report = new WhoDoesWhatWhenReport(mpp, settings, new WhoDoesWhatWhenReport.rpDefinition { Name = reportName, Company = company }, ClassType.Resource);
                else if (reportName == (string)names[2])
                    report = new WorkingDays(mpp, settings, new WorkingDays.rpDefinition { Name = reportName, Company = company }, ClassType.Task);
                else
                    throw new Exception("Unknown report: " + reportName);
            }
            settings.rb = report;
            page.Session["PrinterSettingsWeb"] = settings;
            return report;
        }
    }
}
