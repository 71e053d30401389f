/*
 * Carries the values from the options dialog. Apply writes them onto the open MPPFile and into the
 * session and response cookies of the current HTTP request. The file steps return early when
 * MppFile is null, but the user, server and SharePoint steps always run and need
 * HttpContext.Current with a session. NeedsScreenRefresh is only set here, and only to true, when
 * the chosen language differs from the loaded one.
 */
using System;
using Velvario.MPPPCL.Mpp;
using System.Web;

namespace Velvario.Web
{
    public class OptionsDialogSettings
    {
        public string Language;         // localization

        /// <summary>
        /// Position in the file's date format list, which SaveDateFormatOptions turns into an ID
        /// with OptionsViewDate.GetID.
        /// </summary>
        public int DateFormatIndex;     // view options
        
        
        public int CurrencyIndex;
        public int CurrencyPlacementIndex;
        public string CurrencySymbol;
        /// <summary>
        /// Kept as text. A value that does not parse as an integer gives 2 digits.
        /// </summary>
        public string DecimalDigits;

        //General Property
        public string ProjectName;
        public string Manager;
        public string Company;
        public string Comments;
        public string StartDate;
        public string ProjectCalendarIndex;

        // time units
        public int MinutesUnitsIndex;
        public int HoursUnitsIndex;
        public int DaysUnitsIndex;
        public int WeeksUnitsIndex;
        public int MonthsUnitsIndex;
        public int YearsUnitsIndex;
        public bool AddSpaceBeforeLabel;

        // outline
        public bool IndentName;
        public bool ShowOutlineNumber;
        public bool ShowOutlineSymbol;
        public bool ShowSummaryTasks;
        public bool ShowProjectSummaryTask;

        public string Username; // user name
        public string CollaborateUsing; // how we are using MSPC
        public string ProjectServerUrl;

        /// <summary>
        /// 0 is stored as "true" under MSPCWindowsUserAccount, and any other value as "false".
        /// </summary>
        public int UserAccount; // integrated or not

        public string SharepointUrl;

        public MPPFile MppFile;

        public bool NeedsScreenRefresh;

        /// <summary>
        /// Runs every step in this fixed order. Most steps add cookies to the current response, so
        /// Apply must run while the response can still take cookies.
        /// </summary>
        public void Apply()
        {
            SaveDateFormatOptions();
            SaveCurrencyOptions();
            SaveLanguage();
            SetTimeUnitsOptions();
            SetOutlineOptions();
            SetUsername();
            SaveProjectServerOptions();
            SetSharePointOptions();
        }
        private void SaveDateFormatOptions()
        {
            if (MppFile == null)
                return;
            // The mapped ID becomes the file's default. It is also written to the
            // OptionsDateFormat cookie with path "/" and a one-year expiry, so later requests can
            // read it.
            MppFile.OptionsViewDate.Default = MppFile.OptionsViewDate.GetID(DateFormatIndex);
            HttpCookie cookie = new HttpCookie("OptionsDateFormat", MppFile.OptionsViewDate.Default.ToString());
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddYears(1);
            System.Web.HttpContext.Current.Response.Cookies.Add(cookie);
        }
        private void SaveCurrencyOptions()
        {
            if (MppFile == null)
                return;
            int currencyDigits;
            // "3" gives 3, while "" or "two" gives 2.
            MppFile.CurrencySettings.CurrencyDigits = int.TryParse(DecimalDigits, out currencyDigits) ? currencyDigits : 2;
            MppFile.CurrencySettings.CurrencySymbol = CurrencySymbol;
            MppFile.CurrencySettings.SymbolPosition = CurrencyPlacementIndex;
            MppFile.CurrencySettings.CurrencyName = CurrencyIndex;
            // Called last, after all four currency settings have been assigned.
            MppFile.UpdateCurrencyFormat();
        }
        private void SaveLanguage()
        {
            // Only compares against the loaded language; the new Language value is not stored by
            // this method.
            Lang oldLanguage = Utils.LoadLanguage();
            if (oldLanguage.Language != Language)
            {
                NeedsScreenRefresh = true;
            }
        }
        private void SetTimeUnitsOptions()
        {
            if (MppFile == null)
                return;
            // Each index is copied unchanged, with no range check here.
            MppFile.Options.Edit.TimeUnits_Minutes = MinutesUnitsIndex;
            MppFile.Options.Edit.TimeUnits_Hours = HoursUnitsIndex;
            MppFile.Options.Edit.TimeUnits_Days = DaysUnitsIndex;
            MppFile.Options.Edit.TimeUnits_Weeks = WeeksUnitsIndex;
            MppFile.Options.Edit.TimeUnits_Months = MonthsUnitsIndex;
            MppFile.Options.Edit.TimeUnits_Years = YearsUnitsIndex;
            MppFile.Options.Edit.TimeUnits_AddSpaceBeforeLabel = AddSpaceBeforeLabel;
        }
        private void SetOutlineOptions()
        {
            if (MppFile == null)
                return;

            //تنظیم و بروزرسانی تنظیمات هدر پروژه بعد از ویرایش در قسمت آپشن ها
            MppFile.ProjectHeader.IndentName = IndentName;
            MppFile.ProjectHeader.ShowOutlineNumber = ShowOutlineNumber;
            MppFile.ProjectHeader.ShowOutlineSymbol = ShowOutlineSymbol;
            MppFile.ProjectHeader.ShowSummaryTasks = ShowSummaryTasks;
            MppFile.ProjectHeader.ShowProjectSummaryTask = ShowProjectSummaryTask;
        }
        private void SetUsername()
        {
            // Save in session
            HttpContext.Current.Session["MSPCUsername"] = Username;

            // Save in cookie
            HttpCookie cookie = new HttpCookie("MSPCUsername", Username);
            cookie.Path = "/";
            cookie.Expires = DateTime.Now.AddYears(1);
            HttpContext.Current.Response.Cookies.Add(cookie);
        }
        private void SaveProjectServerOptions()
        {
            // Save in session
            HttpContext.Current.Session["MSPCCollaborateUsing"] = CollaborateUsing;

            // Save in cookie
            HttpCookie collaborateUsing = new HttpCookie("MSPCCollaborateUsing", CollaborateUsing);
            collaborateUsing.Path = "/";
            collaborateUsing.Expires = DateTime.Now.AddYears(1);
            HttpContext.Current.Response.Cookies.Add(collaborateUsing);

            // Save in session
            HttpContext.Current.Session["MSPCProjectServerURL"] = ProjectServerUrl;

            // Save in cookie
            HttpCookie projectServerUrl = new HttpCookie("MSPCProjectServerURL", ProjectServerUrl);
            projectServerUrl.Path = "/";
            projectServerUrl.Expires = DateTime.Now.AddYears(1);
            HttpContext.Current.Response.Cookies.Add(projectServerUrl);


            // Save in session
            string windowsUserAccount = (UserAccount == 0) ? "true" : "false";
            HttpContext.Current.Session["MSPCWindowsUserAccount"] = windowsUserAccount;

            // Save in cookie
            HttpCookie cookieUser = new HttpCookie("MSPCWindowsUserAccount", windowsUserAccount);
            cookieUser.Path = "/";
            cookieUser.Expires = DateTime.Now.AddYears(1);
            HttpContext.Current.Response.Cookies.Add(cookieUser);

            // Save in cookie
            var windowsUser = TViews.GetUsername();
            HttpCookie cookieWindowsUsername = new HttpCookie("MSPCWindowsUsername", windowsUser);
            cookieWindowsUsername.Path = "/";
            cookieWindowsUsername.Expires = DateTime.Now.AddYears(1);
            HttpContext.Current.Response.Cookies.Add(cookieWindowsUsername);

            // A new MPPCentral replaces any earlier one in the session each time Apply runs.
            HttpContext.Current.Session["MSPCentral"] = new EltaVo.MPPCentral();
        }

        private void SetSharePointOptions()
        {
            // Save in session
            HttpContext.Current.Session["SharepointURL"] = SharepointUrl;
            // A new SharepointOnline object replaces any earlier one in the session each time
            // Apply runs.
            HttpContext.Current.Session["SharepointAuthorizationState"] = new EltaVo.SharepointOnline();

            // Save in cookie
            HttpCookie projectServerUrl = new HttpCookie("SharepointURL", SharepointUrl);
            projectServerUrl.Path = "/";
            projectServerUrl.Expires = DateTime.Now.AddYears(1);
            HttpContext.Current.Response.Cookies.Add(projectServerUrl);
        }
    }
}
