/*
 * Resolves, per user session, the screen control object that matches the project's active view,
 * and keeps it for reuse. ScreenControls keeps a list in session state and creates it on first
 * use. ScreenControl opens the project and looks for a cached entry whose View equals the active
 * view; if there is none, it builds a new one by screen type and appends it. Either way it stores
 * a fresh PrinterSettingsWeb and the chosen control in session under "PrinterSettingsWeb" and
 * "ScreenControl", and sets the 3D-bar flag from a request cookie. GetState maps a boolean app
 * setting to a string token.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security;
using System.Web;
using System.Web.SessionState;
using System.Windows.Forms;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Mpp.File_Interface.Export;
using Velvario.MPPPCL.Support;
using Velvario.MPPPCL.Support.Collections;
using Velvario.MPPPCL.Support.File_Interface.Convert.ToCalendar;
using Velvario.MPPPCL.Support.Library;
using Velvario.Web.Print;
using Velvario.Web.Print.Calendar;
using Velvario.Web.Print.Gantt_Chart;
using Velvario.Web.Print.Network_Diagram;
using Velvario.Web.Print.Resource_Sheet;
using Velvario.Web.Print.Task_Sheet;

using Velvario.Web.Print.Resource_Graph;
using Velvario.Web.Print.Resource_Usage;
using Velvario.Web.Print.Task_Usage;
using Velvario.Web.Print.Team_Planner;
using Velvario.Web.Print.Timeline;

namespace Velvario.Web
{
    public abstract class AbstractViews : System.Web.UI.Page
    {
        /// <summary>
        /// Returns "0" when the named appSettings value is "false" in any letter case, and
        /// otherwise the literal text "null", not a null reference; for example "False" gives "0"
        /// and "true" gives "null".
        /// </summary>
        protected static string GetState(string _key)
        {
            String key = ConfigurationManager.AppSettings[_key];
            
            if (key.ToLower() == "false")
                return "0";
            else
                return "null";
        }

        public static ArrayList ScreenControls(System.Web.UI.Page page)
        {
            // The list lives in session state, so every page in one session shares the same cached
            // controls; the as-cast leaves values null when nothing has been stored yet.
            ArrayList values = page.Session["ScreenControls"] as ArrayList;
            if (values == null)
            {
                values = new ArrayList();
                page.Session["ScreenControls"] = values;
            }
            return values;
        }


        public static Print.ScreenControl ScreenControl(System.Web.UI.Page page)
        {
            MPPPCL.Mpp.Lang lang = Utils.LoadLanguage();
            MPPFile mpp = Utils.OpenMppFile(string.Empty, string.Empty, lang);
            ArrayList list = ScreenControls(page);

            if (mpp.ActiveViewData == null)
            {
                throw new Exception("mpp.ActiveViewData is null");
            }
            // A cached control is reused only when its View is the project's current active view,
            // and its printer settings object is still rebuilt and stored again on each call.
            foreach (ScreenControl item in list)
            {
                if (item.View == mpp.ActiveViewData)
                {
                    PrinterSettingsWeb printerSettingsWeb = new PrinterSettingsWeb(page, mpp, item);
                    page.Session["PrinterSettingsWeb"] = printerSettingsWeb;
                    page.Session["ScreenControl"] = item;
                    // Timeline controls are never reused: the cached one is dropped from the list
                    // and the loop ends, so the code below builds and caches a new STimeline.
                    if (item.View.ScreenType == ScreenTypes.TIMELINE)
                    {
                        list.Remove(item);
                        break;
                    }
                    // 3D bars default to on when the Options3DBars cookie is absent; otherwise the
                    // cookie text is parsed with bool.Parse, which accepts only "true" or "false"
                    // in any letter case.
                    item.is3D = ( (page.Request.Cookies["Options3DBars"] == null) || bool.Parse(page.Request.Cookies["Options3DBars"].Value) );
                    return item;
                }
            }

            ScreenControl sc = null;
            // The relative path is resolved against the path of the current request, so the page
            // serving the request decides which folder this points to.
            string indicatorsBinaryFile = page.Server.MapPath("..\\Images\\Indicators\\Indicators.binary");
            switch (mpp.ActiveViewData.ScreenType)
            {
                case ScreenTypes.GANTT_CHART:
                    sc = new SGanttChart(mpp, indicatorsBinaryFile);
                    break;
                case ScreenTypes.TASK_SHEET:
                    sc = new STaskSheet(mpp, indicatorsBinaryFile);
                    break;
					
                case ScreenTypes.TASK_USAGE:
                    sc = new STaskUsage(mpp, indicatorsBinaryFile);
                    break;
                case ScreenTypes.RESOURCE_USAGE:
                    sc = new SResourceUsage(mpp, indicatorsBinaryFile);
                    break;
					
                // Calendar, resource graph and network diagram controls are built without the
                // project or the indicators file; their View is assigned below like the others.
                case ScreenTypes.CALENDAR:
                    sc = new SCalendar();
                    break;
                case ScreenTypes.RESOURCE_GRAPH:
                    sc = new SResourceGraph();
                    break;
                case ScreenTypes.NETWORK_DIAGRAM:
                    sc = new SNetworkDiagram();
                    break;
                case ScreenTypes.RESOURCE_SHEET:
                    sc = new SResourceSheet(mpp, indicatorsBinaryFile);
                    break;
                case ScreenTypes.TEAM_PLANNER:
                    sc = new STeamPlanner(mpp, indicatorsBinaryFile);
                    break;
                case ScreenTypes.TIMELINE:
                    sc = new STimeline(mpp);
                    break;
                default:
                    throw new Exception("Print not implemented for " + mpp.ActiveViewData.ScreenType);
            }


            // The view is attached and the control is cached before the settings object is made,
            // so the next call for the same view finds it in the list.
            sc.View = mpp.ActiveViewData;
            list.Add(sc);
            PrinterSettingsWeb printerSettingsWeb2 = new PrinterSettingsWeb(page, mpp,sc);
            page.Session["PrinterSettingsWeb"] = printerSettingsWeb2;
            page.Session["ScreenControl"] = sc;
            sc.is3D = ((page.Request.Cookies["Options3DBars"] == null) || bool.Parse(page.Request.Cookies["Options3DBars"].Value));

            return sc;
        }

    }
}
