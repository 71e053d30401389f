/*
 * Reads one project from a database over ODBC and builds it into the MPPFile passed in: the header
 * options, base and resource calendars, resources, tasks with their custom field values, links,
 * assignments and timephased values, then it tidies the task list. Two connections are open at
 * once: conn drives each outer result set, and conn1 runs the per-row lookups while the outer
 * reader on conn still has rows left. Both connections' session ids are registered through
 * GetProjectsAccess before loading and released through GetProjectsAccessCompleted in the finally
 * block, which then calls reprocessTaskData. The steps must keep their order: calendars come
 * before resources, which look their calendars up in resourceCalendars; resources and tasks come
 * before the links and assignments that find them by unique id; assignments come before timephased
 * rows, which find them in AssignmentsByAssignID. Progress is reported from 1 up to 75 as the
 * stages finish.
 */
using System;
using System.Collections.Generic;

using Velvario.MPPPCL;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.Support.Collections;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Web.Services.Protocols;

#region pinvoke
using System.Diagnostics;
using System.Data.Odbc;
#endregion

namespace EltaVo
{
    public partial class MPPCentral
    {
        /// <summary>
        /// Loads the project stored at index _ProjectID of Projects into file. Most of the work
        /// runs inside one try block. Any exception thrown there is caught and rethrown as a new
        /// Exception whose message is "MSP Central Process: " followed by the original message; the
        /// new exception is created from that text alone. The finally block still closes the
        /// connections, releases both sessions and runs reprocessTaskData, including when a failure
        /// occurs.
        /// </summary>
        private void Process2003(MPPFile file, int _ProjectID)
        {
            // Supplies the project name that GetProjectsAccess and GetProjectsAccessCompleted
            // receive together with each session id.
            Project mConnectedProject;



            // Maps a resource unique id to the MPXCalendar built for that resource in the resource
            // calendar pass. The resource pass reads it to give a resource its own calendar. Its
            // keys are boxed ints, so lookups must also use int values to match.
            SortedList resourceCalendars = new SortedList();
            // Connection, command and reader for the outer queries. cmd and reader are reused for
            // each stage and must be closed before the next ExecuteReader on conn.
            OdbcConnection conn = null;
            OdbcCommand cmd = null;
            OdbcDataReader reader = null;

            // A second connection for lookups made while an outer reader on conn is still being
            // read. Examples are the calendar data for a calendar row, the text fields for a
            // resource, and the number, date, duration, flag, code and text fields for a task.
            OdbcConnection conn1 = null;
            OdbcCommand cmd1 = null;
            OdbcDataReader reader1 = null;
            string sql;
            MPXCalendar calendar = null;
            // Maps a calendar unique id to its base calendar uid. Both calendar passes check it
            // before they build a calendar, so a calendar uid that turns up again in either pass
            // is skipped and not built twice.
            SortedList calendarUidList = new SortedList();
            // Raw column values kept as object so that DBNull.Value can be tested before they are
            // converted.
            object uid = null;
            object baseUid = null;
            object resourceUid = null;
            // Base uid of the current calendar row. A negative value puts the row in the base
            // calendar pass, and zero or more puts it in the resource calendar pass.
            int parentBaseCalendarUid = 0;
            int calendarUid = 0;
            int resourceCalendarUid = 0;
            // Day code read from CD_DAY_OR_EXCEPTION. It is passed as it stands to SetWorkingDay
            // and addCalendarHours.
            int dayOfWeek = 0;
            // Set to true only when CD_WORKING equals 1. Any other value, such as 0 or 2, is
            // treated as a non-working day or exception.
            bool working = false;
            DateTime fromTime;
            DateTime toTime;
            MPXCalendarHours hours;
            MPXCalendarException ex;
            // r and task are reused across stages: r is the resource being filled and later the
            // resource of an assignment, and task is the task being filled and later the task of
            // an assignment or subproject check.
            Resource r = null;
            // Reused for both resource and task rows: first RES_ID/RES_UID, later
            // TASK_ID/TASK_UID.
            object rid = null;
            object runiqueid = null;
            // Becomes true when the resource has its own calendar from resourceCalendars. That
            // calendar is then renamed after the resource once the resource name has been read.
            bool setResourceCalendar = false;
            Task task = null;

            // Per-task duration format codes. Both are overwritten from each task row before the
            // durations that use them are built, so a value from one task never reaches the next.
            int lMPP_DateFormat_TASK_DUR_FMT = 7;
            int lMPP_DateFormat_TASK_BASE_DUR_FMT = 7;

            // The first progress report comes before any connection is opened.
            file.RaiseLoadProgressChanged(1);

            // The connected project is looked up by index and cast to Project. Only its Name is
            // used in this method.
            mConnectedProject = (Project)Projects[_ProjectID];
            // Stores the connection string in the mConnectionString field. It is reused for the
            // second connection below.
            mConnectionString = GetDBConnectionString();
            // The connection is opened before the try block starts. A failure here propagates as
            // it is, without the "MSP Central Process" prefix, and the finally block does not run
            // for it.
            conn = new OdbcConnection(mConnectionString);
            conn.Open();

            // Asks the server for the session id of conn, so this connection can be registered and
            // later released by that id.
            sql = "SELECT @@SPID";
            cmd = new OdbcCommand(sql, conn);
            cmd.CommandType = CommandType.Text;
            // cmd is replaced again at 91 and at 112 before it is disposed in the stage cleanup.
            reader = cmd.ExecuteReader();

            // Stays 0 when the query returns no row. That 0 is then passed to both
            // GetProjectsAccess and GetProjectsAccessCompleted.
            int lSPID_Meat = 0;
            if (reader.HasRows)
            {
                if (reader.Read())
                {
                    // Reads column ordinal 0 directly through OdbcDataReader.GetInt32, not through
                    // the GetInt32 helper that takes a column name.
                    lSPID_Meat = reader.GetInt32(0);
                }
            }
            // The reader must be closed before conn can run another command.
            reader.Close();

            // Registers the first session. The timestamp has the "yyyyMMddHHmmss" format: 14
            // digits of local time running from the year down to the second. The same session id
            // is released at the end of the finally block.
            GetProjectsAccess(0, lSPID_Meat, DateTime.Now.ToString("yyyyMMddHHmmss"), mConnectedProject.Name);


            // The second connection is opened and registered in the same way. Its session is also
            // released in the finally block.
            conn1 = new OdbcConnection(mConnectionString);
            conn1.Open();

            sql = "SELECT @@SPID";
            cmd = new OdbcCommand(sql, conn1);
            cmd.CommandType = CommandType.Text;
            reader = cmd.ExecuteReader();

            // The session id of conn1, which stays 0 if no row comes back.
            int lSPID_Meat1 = 0;
            if (reader.HasRows)
            {
                if (reader.Read())
                {
                    lSPID_Meat1 = reader.GetInt32(0);
                }
            }
            reader.Close();

            // From this point both sessions are registered. The try that follows makes sure both
            // are released, whether loading succeeds or not.
            GetProjectsAccess(0, lSPID_Meat1, DateTime.Now.ToString("yyyyMMddHHmmss"), mConnectedProject.Name);
            // Everything from here to the end of loading is wrapped, so that the cleanup and
            // release in finally run on every path.
            try
            {
                // file.Options starts from an empty byte array. Only its Schedule units are filled
                // in below, from the header row.
                file.RaiseLoadProgressChanged(5);
                file.Options = new Options(new byte[0]);

                // The project view supplies header, default and currency settings. Only the first
                // row is used because this is an if, not a while.
                sql = "SELECT * FROM MSP_PROJECTS_PROJ_READVIEW";
                cmd = new OdbcCommand(sql, conn);
                reader = cmd.ExecuteReader();
                // When no row comes back, none of the header, default, currency or schedule values
                // below are set, and they keep whatever file held before.
                if (reader.Read())
                {
                    // ProjectTab keeps the project title. Later it becomes the Project text of
                    // each resource, and the name of the task with unique id 0.
                    file.ProjectHeader.ProjectTab = GetText(reader, "PROJ_PROP_TITLE");
                    file.ProjectHeader.Calendar = GetText(reader, "PROJ_INFO_CAL_NAME");
                    // The creation, last-saved and status dates are copied straight from the view
                    // through the GetDateTime helper.
                    file.ProjectHeader.DateCreated = GetDateTime(reader, "PROJ_CREATION_DATE");
                    file.ProjectHeader.DateLastUpdated = GetDateTime(reader, "PROJ_LAST_SAVED");
                    file.ProjectHeader.DateStatus = GetDateTime(reader, "PROJ_INFO_STATUS_DATE");

                    // The week start day and fiscal start month are stored as raw integers,
                    // without any conversion.
                    file.ProjectHeader.WeekStartDay = GetInt32(reader, "PROJ_OPT_WEEK_START_DAY");
                    file.ProjectHeader.FiscalYear = GetInt32(reader, "PROJ_OPT_FY_START_MONTH");

                    // tDateTimeSettings and the later settings locals are read from file. Their
                    // properties are then set one by one from the same header row.
                    DateTimeSettings tDateTimeSettings = file.DateTimeSettings;
                    {
                        // The default start and finish times are read as DateTime values from
                        // their own columns.
                        tDateTimeSettings.setDefaultStartTime = GetDateTime(reader, "PROJ_OPT_DEF_START_TIME");
                    }

                    {
                        tDateTimeSettings.setDefaultEndTime = GetDateTime(reader, "PROJ_OPT_DEF_FINISH_TIME");
                    }

                    // Default settings come from the project options columns. The minute values
                    // are converted to hours on the way.
                    DefaultSettings tDefaultSettings = file.DefaultSettings;
                    // The duration entry format code is turned into duration units by
                    // MPPUtility.getDurationUnits. The same column is read again at 150 for
                    // Options.Schedule.
                    tDefaultSettings.setDefaultDurationUnits = MPPUtility.getDurationUnits(GetInt32(reader, "PROJ_OPT_DUR_ENTRY_FMT"));
                    // Minutes are divided by 60 in float arithmetic. For example, 480 minutes per
                    // day gives 8.0 hours, and 450 gives 7.5.
                    tDefaultSettings.setDefaultHoursInDay = ((float)GetInt32(reader, "PROJ_OPT_MINUTES_PER_DAY")) / 60.0f;
                    // The same conversion is done per week. For example, 2400 minutes gives 40.0
                    // hours per week.
                    tDefaultSettings.setDefaultHoursInWeek = ((float)GetInt32(reader, "PROJ_OPT_MINUTES_PER_WEEK")) / 60.0f;
                    // The decimal rate is cast to double before MPXRate is built. Both rates are
                    // built with the second argument 1.
                    tDefaultSettings.setDefaultOvertimeRate = new MPXRate((double)GetDecimal(reader, "PROJ_OPT_DEF_OVT_RATE"), 1);
                    tDefaultSettings.setDefaultStandardRate = new MPXRate((double)GetDecimal(reader, "PROJ_OPT_DEF_STD_RATE"), 1);
                    // The work entry format is stored here as its raw integer. At 151 the same
                    // column goes through getDurationUnits for Options.Schedule.WorkTypeUnits.
                    tDefaultSettings.setDefaultWorkUnits = GetInt32(reader, "PROJ_OPT_WORK_ENTRY_FMT");
                    // The two option flags are read through GetBool from their columns.
                    tDefaultSettings.setSplitInProgressTasks = GetBool(reader, "PROJ_OPT_SPLIT_IN_PROGRESS");
                    tDefaultSettings.setUpdatingTaskStatusUpdatesResourceStatus = GetBool(reader, "PROJ_OPT_TASK_UPDATES_RES");

                    // The currency digits, symbol and symbol position are all set before
                    // UpdateCurrencyFormat runs, so that call sees all three values together.
                    CurrencySettings tCurrencySettings = file.CurrencySettings;
                    tCurrencySettings.CurrencyDigits = GetInt32(reader, "PROJ_OPT_CURRENCY_DIGITS");
                    tCurrencySettings.CurrencySymbol = GetText(reader, "PROJ_OPT_CURRENCY_SYMBOL");
                    tCurrencySettings.SymbolPosition = GetInt32(reader, "PROJ_OPT_CURRENCY_POSITION");
                    // This must come after all three currency values above are assigned.
                    file.UpdateCurrencyFormat();

                    // Options.Schedule gets the duration units and work units converted from the
                    // two entry format columns.
                    file.Options.Schedule.DurationTypeUnits = MPPUtility.getDurationUnits(GetInt32(reader, "PROJ_OPT_DUR_ENTRY_FMT"));
                    file.Options.Schedule.WorkTypeUnits = MPPUtility.getDurationUnits(GetInt32(reader, "PROJ_OPT_WORK_ENTRY_FMT"));
                }
                // The header reader and command are closed and cleared, so conn is free for the
                // calendar query. The null checks let the finally block skip objects that were
                // already cleaned up.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                // The command is disposed and set to null, so finally will not dispose it a second
                // time.
                if (cmd != null)
                {
                    cmd.Dispose();
                    cmd = null;
                }
                // Base calendars are read next. They must exist before resource calendars name
                // them as parents and before tasks look them up by unique id.
                file.RaiseLoadProgressChanged(10);


                // One pass over the project calendar view. This pass builds only the calendars
                // whose base uid is negative.
                sql = "SELECT * FROM MSP_CALENDARS_PROJ_READVIEW";
                cmd = new OdbcCommand(sql, conn);
                reader = cmd.ExecuteReader();
                // For each calendar row, two lookups on conn1 fetch its weekday rows and then its
                // exception rows, while this reader stays open on conn.
                while (reader.Read())
                {
                    // The values are kept as objects so that CAL_BASE_UID can be compared with
                    // DBNull.Value before it is converted.
                    uid = reader["CAL_UID"];
                    baseUid = reader["CAL_BASE_UID"];
                    resourceUid = reader["RES_UID"];

                    // Rows whose CAL_BASE_UID is null are skipped in this pass.
                    if (baseUid != System.DBNull.Value)
                    {
                        // The unboxing cast needs CAL_UID to arrive as a boxed Int32. Any other
                        // boxed type throws InvalidCastException, which the outer catch then
                        // rewraps. Negative uids are skipped.
                        if ((int)uid >= 0)
                        {
                            // A base uid below zero selects the row for this pass, while the
                            // resource pass at 323 takes rows whose base uid is zero or more. So
                            // no row builds a calendar in both passes.
                            parentBaseCalendarUid = Convert.ToInt32(baseUid);
                            if (parentBaseCalendarUid < 0)
                            {
                                // This is the same CAL_UID value, now converted with
                                // Convert.ToInt32.
                                calendarUid = Convert.ToInt32(uid);
                                if (calendarUid >= 0)
                                {
                                    // A uid already present in calendarUidList is skipped, so a
                                    // repeated calendar row does not add a second calendar.
                                    if (!calendarUidList.ContainsKey((int)calendarUid))
                                    {
                                        // The calendar's unique id and name are set before its
                                        // data rows are loaded. The query parameter below reads
                                        // calendar.UniqueID.
                                        calendar = file.addBaseCalendar();
                                        calendar.UniqueID = (int)calendarUid;
                                        // Base calendars take their name from CAL_NAME. Resource
                                        // calendars are first named after the resource uid and
                                        // renamed later.
                                        calendar.Name = GetText(reader, "CAL_NAME");

                                        // Weekday rows are those with CD_DAY_OR_EXCEPTION above 0,
                                        // ordered by that day code. Exception rows, whose code is
                                        // 0, are read by the second query.
                                        sql = "SELECT * FROM MSP_CALENDAR_DATA_PROJ_READVIEW " +
                                                               "WHERE (CAL_UID = ? " +
                                                               "AND CD_DAY_OR_EXCEPTION > 0) ORDER BY CD_DAY_OR_EXCEPTION";
                                        cmd1 = new OdbcCommand(sql, conn1);
                                        // ODBC binds the ? markers by position, not by name. The
                                        // "@CAL_UID" label is not matched against the SQL, so the
                                        // order of the Add calls must follow the order of the
                                        // markers.
                                        cmd1.Parameters.AddWithValue("@CAL_UID", calendar.UniqueID);
                                        reader1 = cmd1.ExecuteReader();
                                        // Each weekday row sets the working flag for its day code
                                        // and adds a calendar hours entry for that day.
                                        while (reader1.Read())
                                        {
                                            // The day code is passed on to SetWorkingDay and
                                            // addCalendarHours without any mapping.
                                            dayOfWeek = GetInt32(reader1, "CD_DAY_OR_EXCEPTION");
                                            working = GetInt32(reader1, "CD_WORKING") == 1;

                                            // A non-working day still gets an hours entry, but no
                                            // interval is set on it.
                                            if (!working)
                                            {
                                                calendar.SetWorkingDay(dayOfWeek, false);
                                                hours = calendar.addCalendarHours(dayOfWeek);
                                            }
                                            else
                                            {
                                                // A working day gets at least the first time range.
                                                // The second range is read only when CD_FROM_TIME2
                                                // is not null, and the third only when the second
                                                // was read.
                                                calendar.SetWorkingDay(dayOfWeek, true);
                                                hours = calendar.addCalendarHours(dayOfWeek);
                                                // The first from/to pair is always read for a
                                                // working day, with no null check on these two
                                                // columns.
                                                fromTime = GetDateTime(reader1, "CD_FROM_TIME1");
                                                toTime = GetDateTime(reader1, "CD_TO_TIME1");
                                                // IntervalType.REGULAR, TWO and THREE label the
                                                // first, second and third ranges of the same day.
                                                hours.SetInterval(fromTime, toTime, IntervalType.REGULAR);
                                                // The ranges are nested. If CD_FROM_TIME2 is null,
                                                // the third range is not read even when
                                                // CD_FROM_TIME3 has a value.
                                                if (reader1["CD_FROM_TIME2"] != System.DBNull.Value)
                                                {
                                                    fromTime = GetDateTime(reader1, "CD_FROM_TIME2");
                                                    toTime = GetDateTime(reader1, "CD_TO_TIME2");
                                                    hours.SetInterval(fromTime, toTime, IntervalType.TWO);
                                                    // The third range is checked only inside the second
                                                    // range's branch.
                                                    if (reader1["CD_FROM_TIME3"] != System.DBNull.Value)
                                                    {
                                                        fromTime = GetDateTime(reader1, "CD_FROM_TIME3");
                                                        toTime = GetDateTime(reader1, "CD_TO_TIME3");
                                                        hours.SetInterval(fromTime, toTime, IntervalType.THREE);
                                                    }
                                                }
                                            }
                                        }
                                        // reader1 and cmd1 are closed before the exception query
                                        // runs on conn1, because a connection can have only one
                                        // active reader here.
                                        if (reader1 != null)
                                        {
                                            reader1.Close();
                                            reader1 = null;
                                        }
                                        // cmd1 is disposed and set to null, so it can be built
                                        // again for the next query.
                                        if (cmd1 != null)
                                        {
                                            cmd1.Dispose();
                                            cmd1 = null;
                                        }


                                        // Exception rows, whose day code is 0, for the same
                                        // calendar, ordered by CD_UID. Each one adds one calendar
                                        // exception.
                                        sql = "SELECT * FROM MSP_CALENDAR_DATA_PROJ_READVIEW " +
                                                               "WHERE (CAL_UID = ? " +
                                                               "AND CD_DAY_OR_EXCEPTION = 0) ORDER BY CD_UID";
                                        cmd1 = new OdbcCommand(sql, conn1);
                                        cmd1.Parameters.AddWithValue("@CAL_UID", calendar.UniqueID);
                                        reader1 = cmd1.ExecuteReader();
                                        // Each exception row yields one MPXCalendarException, with
                                        // dates, a working flag and up to three time ranges.
                                        while (reader1.Read())
                                        {
                                            // The exception is created on the calendar before its
                                            // fields are filled in.
                                            ex = calendar.addCalendarException();
                                            ex.FromDate = GetDateTime(reader1, "CD_FROM_DATE");
                                            ex.ToDate = GetDateTime(reader1, "CD_TO_DATE");
                                            // When the from and to dates are exactly equal, the
                                            // exception is widened to cover that day.
                                            if (ex.FromDate.Ticks == ex.ToDate.Ticks)
                                            {
                                                // Adding one day and then taking away one
                                                // millisecond means that, when both dates are at
                                                // midnight of the same day, ToDate becomes
                                                // 23:59:59.999 of that day.
                                                ex.ToDate = ex.ToDate.AddDays(1);
                                                ex.ToDate = ex.ToDate.AddMilliseconds(-1);
                                            }
                                            // The same rule as for weekdays: the exception is
                                            // working only when CD_WORKING equals 1.
                                            working = GetInt32(reader1, "CD_WORKING") == 1;
                                            if (!working)
                                            {
                                                // A non-working exception gets no time ranges.
                                                ex.IsWorking = false;
                                            }
                                            else
                                            {
                                                // A working exception reads its ranges in the same
                                                // nested way as the weekday rows.
                                                ex.IsWorking = true;
                                                fromTime = GetDateTime(reader1, "CD_FROM_TIME1");
                                                toTime = GetDateTime(reader1, "CD_TO_TIME1");
                                                ex.SetInterval(fromTime, toTime, IntervalType.REGULAR);
                                                // As for weekdays, the third range is looked at only
                                                // if the second one exists.
                                                if (reader1["CD_FROM_TIME2"] != System.DBNull.Value)
                                                {
                                                    fromTime = GetDateTime(reader1, "CD_FROM_TIME2");
                                                    toTime = GetDateTime(reader1, "CD_TO_TIME2");
                                                    ex.SetInterval(fromTime, toTime, IntervalType.TWO);
                                                    if (reader1["CD_FROM_TIME3"] != System.DBNull.Value)
                                                    {
                                                        fromTime = GetDateTime(reader1, "CD_FROM_TIME3");
                                                        toTime = GetDateTime(reader1, "CD_TO_TIME3");
                                                        ex.SetInterval(fromTime, toTime, IntervalType.THREE);
                                                    }
                                                }
                                            }
                                        }
                                        if (reader1 != null)
                                        {
                                            reader1.Close();
                                            reader1 = null;
                                        }
                                        if (cmd1 != null)
                                        {
                                            cmd1.Dispose();
                                            cmd1 = null;
                                        }

                                        // The uid is recorded only after the weekday and exception
                                        // data have loaded, so a failure above leaves it
                                        // unregistered.
                                        calendarUidList.Add(calendarUid, parentBaseCalendarUid);
                                        // The finished calendar is added to file.Calendars. Tasks
                                        // later look base calendars up by unique id through
                                        // getBaseCalendarByUniqueID.
                                        file.Calendars.Add(calendar);
                                    }
                                }
                            }
                        }
                    }
                }
                // The base calendar reader and command are closed and cleared before the resource
                // calendar query.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                if (cmd != null)
                {
                    cmd.Dispose();
                    cmd = null;
                }
                // The second pass reads the resource calendar view. It builds one calendar per
                // resource whose row has a base uid of zero or more.
                sql = "SELECT * FROM MSP_CALENDARS_RES_READVIEW";
                cmd = new OdbcCommand(sql, conn);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    uid = reader["CAL_UID"];
                    baseUid = reader["CAL_BASE_UID"];
                    resourceUid = reader["RES_UID"];
                    // As in the base pass, rows without a base uid are skipped.
                    if (baseUid != System.DBNull.Value)
                    {
                        // The unboxing cast has the same need as in the base pass: CAL_UID must
                        // arrive as a boxed Int32.
                        if ((int)uid >= 0)
                        {
                            parentBaseCalendarUid = Convert.ToInt32(baseUid);
                            // Only calendars that name a parent base calendar, with uid zero or
                            // more, are built here.
                            if (parentBaseCalendarUid >= 0)
                            {
                                calendarUid = Convert.ToInt32(uid);
                                // RES_UID is converted without a DBNull check. Convert.ToInt32
                                // throws InvalidCastException on DBNull.Value, and the outer catch
                                // rewraps that.
                                resourceCalendarUid = Convert.ToInt32(resourceUid);
                                if (calendarUid >= 0)
                                {
                                    // A calendar uid already built in either pass is skipped.
                                    if (!calendarUidList.ContainsKey((int)calendarUid))
                                    {
                                        // Rows with a resource uid of 0 or less build no calendar.
                                        if (resourceCalendarUid > 0)
                                        {
                                            // Only the first calendar found for a resource is
                                            // kept. Later rows for the same resource uid are
                                            // skipped.
                                            if (!resourceCalendars.Contains(resourceCalendarUid))
                                            {
                                                // addResourceCalendar receives the parent base uid.
                                                // The calendar's unique id and resource id are then
                                                // set before its data is loaded.
                                                calendar = file.addResourceCalendar(parentBaseCalendarUid);
                                                calendar.UniqueID = calendarUid;
                                                calendar.ResourceID = resourceCalendarUid;
                                                // The name starts as the resource uid text, for
                                                // example "12". The resource pass replaces it with
                                                // the resource name at 823.
                                                calendar.Name = resourceCalendarUid.ToString();

                                                // The same weekday and exception loading as for base
                                                // calendars follows, but it reads the resource
                                                // calendar data view.
                                                sql = "SELECT * FROM MSP_CALENDAR_DATA_RES_READVIEW " +
                                                                       "WHERE (CAL_UID = ? " +
                                                                       "AND CD_DAY_OR_EXCEPTION > 0) ORDER BY CD_DAY_OR_EXCEPTION";
                                                cmd1 = new OdbcCommand(sql, conn1);
                                                cmd1.Parameters.AddWithValue("@CAL_UID", calendar.UniqueID);
                                                reader1 = cmd1.ExecuteReader();
                                                while (reader1.Read())
                                                {
                                                    // The weekday rows are handled exactly like the base
                                                    // calendar rows above.
                                                    dayOfWeek = GetInt32(reader1, "CD_DAY_OR_EXCEPTION");
                                                    working = GetInt32(reader1, "CD_WORKING") == 1;
                                                    if (!working)
                                                    {
                                                        calendar.SetWorkingDay(dayOfWeek, false);
                                                        hours = calendar.addCalendarHours(dayOfWeek);
                                                    }
                                                    else
                                                    {
                                                        calendar.SetWorkingDay(dayOfWeek, true);
                                                        hours = calendar.addCalendarHours(dayOfWeek);
                                                        fromTime = GetDateTime(reader1, "CD_FROM_TIME1");
                                                        toTime = GetDateTime(reader1, "CD_TO_TIME1");
                                                        hours.SetInterval(fromTime, toTime, IntervalType.REGULAR);
                                                        // Here too the second and third ranges are read only
                                                        // in nested order.
                                                        if (reader1["CD_FROM_TIME2"] != System.DBNull.Value)
                                                        {
                                                            fromTime = GetDateTime(reader1, "CD_FROM_TIME2");
                                                            toTime = GetDateTime(reader1, "CD_TO_TIME2");
                                                            hours.SetInterval(fromTime, toTime, IntervalType.TWO);
                                                            if (reader1["CD_FROM_TIME3"] != System.DBNull.Value)
                                                            {
                                                                fromTime = GetDateTime(reader1, "CD_FROM_TIME3");
                                                                toTime = GetDateTime(reader1, "CD_TO_TIME3");
                                                                hours.SetInterval(fromTime, toTime, IntervalType.THREE);
                                                            }
                                                        }
                                                    }
                                                }
                                                // reader1 and cmd1 are closed before the exception
                                                // query on conn1.
                                                if (reader1 != null)
                                                {
                                                    reader1.Close();
                                                    reader1 = null;
                                                }
                                                if (cmd1 != null)
                                                {
                                                    cmd1.Dispose();
                                                    cmd1 = null;
                                                }

                                                // These are the exception rows of the resource
                                                // calendar, ordered by CD_UID.
                                                sql = "SELECT * FROM MSP_CALENDAR_DATA_RES_READVIEW " +
                                                                       "WHERE (CAL_UID = ? " +
                                                                       "AND CD_DAY_OR_EXCEPTION = 0) ORDER BY CD_UID";
                                                cmd1 = new OdbcCommand(sql, conn1);
                                                cmd1.Parameters.AddWithValue("@CAL_UID", calendar.UniqueID);
                                                reader1 = cmd1.ExecuteReader();
                                                while (reader1.Read())
                                                {
                                                    ex = calendar.addCalendarException();
                                                    ex.FromDate = GetDateTime(reader1, "CD_FROM_DATE");
                                                    ex.ToDate = GetDateTime(reader1, "CD_TO_DATE");
                                                    // The same widening applies: equal from and to dates
                                                    // are stretched to the last millisecond of that day.
                                                    if (ex.FromDate.Ticks == ex.ToDate.Ticks)
                                                    {
                                                        ex.ToDate = ex.ToDate.AddDays(1);
                                                        ex.ToDate = ex.ToDate.AddMilliseconds(-1);
                                                    }
                                                    // An exception is working only when CD_WORKING
                                                    // equals 1.
                                                    working = GetInt32(reader1, "CD_WORKING") == 1;
                                                    if (!working)
                                                    {
                                                        ex.IsWorking = false;
                                                    }
                                                    else
                                                    {
                                                        ex.IsWorking = true;
                                                        fromTime = GetDateTime(reader1, "CD_FROM_TIME1");
                                                        toTime = GetDateTime(reader1, "CD_TO_TIME1");
                                                        ex.SetInterval(fromTime, toTime, IntervalType.REGULAR);
                                                        if (reader1["CD_FROM_TIME2"] != System.DBNull.Value)
                                                        {
                                                            fromTime = GetDateTime(reader1, "CD_FROM_TIME2");
                                                            toTime = GetDateTime(reader1, "CD_TO_TIME2");
                                                            ex.SetInterval(fromTime, toTime, IntervalType.TWO);
                                                            if (reader1["CD_FROM_TIME3"] != System.DBNull.Value)
                                                            {
                                                                fromTime = GetDateTime(reader1, "CD_FROM_TIME3");
                                                                toTime = GetDateTime(reader1, "CD_TO_TIME3");
                                                                ex.SetInterval(fromTime, toTime, IntervalType.THREE);
                                                            }
                                                        }
                                                    }
                                                }
                                                if (reader1 != null)
                                                {
                                                    reader1.Close();
                                                    reader1 = null;
                                                }
                                                if (cmd1 != null)
                                                {
                                                    cmd1.Dispose();
                                                    cmd1 = null;
                                                }

                                                // The calendar is registered in three places.
                                                // calendarUidList blocks duplicates,
                                                // resourceCalendars lets the resource pass find it
                                                // by resource uid, and file.Calendars holds the
                                                // loaded calendars.
                                                calendarUidList.Add(calendarUid, parentBaseCalendarUid);
                                                // The key is the resource uid, not the calendar uid.
                                                // That matches how resources look it up at 479 with
                                                // r.UniqueID.
                                                resourceCalendars.Add(resourceCalendarUid, calendar);
                                                // The calendar object added here is the same object
                                                // that resourceCalendars holds, so renaming it at
                                                // 823 changes it in both.
                                                file.Calendars.Add(calendar);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The resource calendar reader is closed before the resources are read.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                if (cmd != null)
                {
                    cmd.Dispose();
                    cmd = null;
                }

                // Resources are read next. They must exist before assignments, which find them
                // with getResourceByUniqueID.
                file.RaiseLoadProgressChanged(20);
                // Only resources with RES_UID above 0 are selected, so a row with uid 0 is never
                // loaded.
                sql = "SELECT * FROM MSP_RESOURCES_PROJ_READVIEW WHERE (RES_UID > 0)";
                cmd = new OdbcCommand(sql, conn);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // RES_ID and RES_UID are kept as objects so that RES_ID can be tested for
                    // DBNull first.
                    rid = reader["RES_ID"];
                    runiqueid = reader["RES_UID"];
                    // Rows without a RES_ID are skipped.
                    if (rid != System.DBNull.Value)
                    {
                        // The unboxing cast needs RES_UID as a boxed Int32. The check below zero
                        // cannot fail here, because the query already requires uids above 0.
                        if ((int)runiqueid >= 0)
                        {
                            // addResource creates the resource. The fields are then set from the
                            // row, and the columns this method does not read get fixed defaults.
                            r = file.addResource();

                            // A loaded resource is marked as not null. Tasks are marked IsNull
                            // later only when they have no start date.
                            r.IsNull = false;
                            // The unique id must be set before the resourceCalendars lookup below,
                            // which uses r.UniqueID.
                            r.UniqueID = Convert.ToInt32(runiqueid);
                            r.ID = Convert.ToInt32(rid);
                            // This is reset for each resource, so the flag from one resource does
                            // not rename the next one's calendar.
                            setResourceCalendar = false;
                            // A resource with its own calendar uses it. Otherwise it uses the
                            // project calendar from file.GetProjectCalendar.
                            if (resourceCalendars.Contains(r.UniqueID))
                            {
                                // The stored object is cast back to MPXCalendar. It is the same
                                // calendar object that was added to file.Calendars.
                                calendar = (MPXCalendar)resourceCalendars[r.UniqueID];
                                setResourceCalendar = true;
                            }
                            else
                            {
                                // With the project calendar, setResourceCalendar stays false, so
                                // the shared project calendar is not renamed after this resource.
                                calendar = file.GetProjectCalendar();
                            }
                            // Accrual, costs and work come from the resource row. Each MPPWork
                            // also receives r, the resource it belongs to.
                            r.AccrueAt = new MPPAccrueAt(file, GetInt32(reader, "RES_ACCRUE_AT"));
                            r.ActualCost = new MPPCost(file, GetDouble(reader, "RES_ACT_COST"));
                            // The actual start and finish are not read for resources and start as
                            // DateTime.MinValue.
                            r.ActualFinish = new MPPDate(file, DateTime.MinValue);
                            r.ActualOvertimeCost = new MPPCost(file, GetDouble(reader, "RES_ACT_OVT_COST"));
                            r.ActualOvertimeWork = new MPPWork(file, GetDouble(reader, "RES_ACT_OVT_WORK"), r);
                            r.ActualStart = new MPPDate(file, DateTime.MinValue);
                            r.ActualWork = new MPPWork(file, GetDouble(reader, "RES_ACT_WORK"), r);
                            r.ACWP = new MPPCost(file, GetDouble(reader, "RES_ACWP"));
                            // Assignment-level values get fixed defaults on the resource itself.
                            r.AssignmentDelay = new MPPDuration(file, 0, -1);
                            r.Assignment = new MPPBool(file, false);
                            r.AssignmentUnits = new MPPPercent(file, 0);
                            // The availability window comes straight from RES_AVAIL_FROM and
                            // RES_AVAIL_TO.
                            r.AvailableFrom = new MPPDate(file, GetDateTime(reader, "RES_AVAIL_FROM"));
                            r.AvailableTo = new MPPDate(file, GetDateTime(reader, "RES_AVAIL_TO"));
                            // The base calendar name comes from whichever calendar was chosen
                            // above: the resource's own calendar or the project calendar.
                            r.BaseCalendar = calendar.BaseCalendarName;
                            r.BaselineCost = new MPPCost(file, GetDouble(reader, "RES_BASE_COST"));
                            r.BaselineFinish = new MPPDate(file, DateTime.MinValue);
                            r.BaselineStart = new MPPDate(file, DateTime.MinValue);
                            r.BaselineWork = new MPPWork(file, GetDouble(reader, "RES_BASE_WORK"), r);
                            r.BCWP = new MPPCost(file, GetDouble(reader, "RES_BCWP"));
                            r.BCWS = new MPPCost(file, GetDouble(reader, "RES_BCWS"));
                            // Leveling permission is read from the row through GetBool.
                            r.CanLevel = new MPPBool(file, GetBool(reader, "RES_CAN_LEVEL"));
                            // The resource code, confirmation and cost rate table are set to fixed
                            // values and are not read from the view.
                            r.Code = "";
                            r.Confirmed = new MPPBool(file, false);
                            r.Cost = new MPPCost(file, GetDouble(reader, "RES_COST"));
                            r.CostPerUse = new MPPCost(file, GetDouble(reader, "RES_COST_PER_USE"));
                            // The resource starts on CostRateTable0.
                            r.CostRateTable = new MPPCostRateTable(file, MPPCostRateTableEnum.CostRateTable0);
                            // Cost1 to Cost10 are zero for resources. For tasks, the same fields
                            // are filled from the number field lookup.
                            r.Cost1 = new MPPCost(file, 0m);
                            r.Cost2 = new MPPCost(file, 0m);
                            r.Cost3 = new MPPCost(file, 0m);
                            r.Cost4 = new MPPCost(file, 0m);
                            r.Cost5 = new MPPCost(file, 0m);
                            r.Cost6 = new MPPCost(file, 0m);
                            r.Cost7 = new MPPCost(file, 0m);
                            r.Cost8 = new MPPCost(file, 0m);
                            r.Cost9 = new MPPCost(file, 0m);
                            r.Cost10 = new MPPCost(file, 0m);
                            // Cost variance is computed with MPPCost subtraction. It must follow
                            // both the BCWP and ACWP assignments above; for example, a BCWP of 500
                            // and an ACWP of 450 give 50.
                            r.CV = r.BCWP - r.ACWP;
                            // The custom date, duration, enterprise, flag, number, outline code
                            // and text fields below get defaults for resources. The only text
                            // field read for a resource is Group, at 892.
                            r.Date1 = new MPPDate(file, DateTime.MinValue);
                            r.Date2 = new MPPDate(file, DateTime.MinValue);
                            r.Date3 = new MPPDate(file, DateTime.MinValue);
                            r.Date4 = new MPPDate(file, DateTime.MinValue);
                            r.Date5 = new MPPDate(file, DateTime.MinValue);
                            r.Date6 = new MPPDate(file, DateTime.MinValue);
                            r.Date7 = new MPPDate(file, DateTime.MinValue);
                            r.Date8 = new MPPDate(file, DateTime.MinValue);
                            r.Date9 = new MPPDate(file, DateTime.MinValue);
                            r.Date10 = new MPPDate(file, DateTime.MinValue);
                            r.Duration1 = new MPPDuration(file, 0, -1);
                            r.Duration2 = new MPPDuration(file, 0, -1);
                            r.Duration3 = new MPPDuration(file, 0, -1);
                            r.Duration4 = new MPPDuration(file, 0, -1);
                            r.Duration5 = new MPPDuration(file, 0, -1);
                            r.Duration6 = new MPPDuration(file, 0, -1);
                            r.Duration7 = new MPPDuration(file, 0, -1);
                            r.Duration8 = new MPPDuration(file, 0, -1);
                            r.Duration9 = new MPPDuration(file, 0, -1);
                            r.Duration10 = new MPPDuration(file, 0, -1);
                            // The email address is left empty because this view is not read for
                            // it.
                            r.EmailAddress = "";
                            r.EnterpriseBaseCalendar = new MPPBool(file, false);
                            // The enterprise cost fields use the long overload with 0L, while
                            // Cost1 to Cost10 above use decimal 0m.
                            r.EnterpriseCost1 = new MPPCost(file, 0L);
                            r.EnterpriseCost2 = new MPPCost(file, 0L);
                            r.EnterpriseCost3 = new MPPCost(file, 0L);
                            r.EnterpriseCost4 = new MPPCost(file, 0L);
                            r.EnterpriseCost5 = new MPPCost(file, 0L);
                            r.EnterpriseCost6 = new MPPCost(file, 0L);
                            r.EnterpriseCost7 = new MPPCost(file, 0L);
                            r.EnterpriseCost8 = new MPPCost(file, 0L);
                            r.EnterpriseCost9 = new MPPCost(file, 0L);
                            r.EnterpriseCost10 = new MPPCost(file, 0L);
                            // Thirty enterprise dates start at DateTime.MinValue, the same
                            // placeholder used for the other unread dates.
                            r.EnterpriseDate1 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate2 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate3 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate4 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate5 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate6 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate7 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate8 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate9 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate10 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate11 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate12 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate13 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate14 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate15 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate16 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate17 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate18 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate19 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate20 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate21 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate22 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate23 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate24 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate25 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate26 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate27 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate28 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate29 = new MPPDate(file, DateTime.MinValue);
                            r.EnterpriseDate30 = new MPPDate(file, DateTime.MinValue);
                            // The enterprise durations use the same zero value and format argument
                            // as Duration1 to Duration10.
                            r.EnterpriseDuration1 = new MPPDuration(file, 0, -1);
                            r.EnterpriseDuration2 = new MPPDuration(file, 0, -1);
                            r.EnterpriseDuration3 = new MPPDuration(file, 0, -1);
                            r.EnterpriseDuration4 = new MPPDuration(file, 0, -1);
                            r.EnterpriseDuration5 = new MPPDuration(file, 0, -1);
                            r.EnterpriseDuration6 = new MPPDuration(file, 0, -1);
                            r.EnterpriseDuration7 = new MPPDuration(file, 0, -1);
                            r.EnterpriseDuration8 = new MPPDuration(file, 0, -1);
                            r.EnterpriseDuration9 = new MPPDuration(file, 0, -1);
                            r.EnterpriseDuration10 = new MPPDuration(file, 0, -1);
                            // Twenty enterprise flags default to false.
                            r.EnterpriseFlag1 = new MPPBool(file, false);
                            r.EnterpriseFlag2 = new MPPBool(file, false);
                            r.EnterpriseFlag3 = new MPPBool(file, false);
                            r.EnterpriseFlag4 = new MPPBool(file, false);
                            r.EnterpriseFlag5 = new MPPBool(file, false);
                            r.EnterpriseFlag6 = new MPPBool(file, false);
                            r.EnterpriseFlag7 = new MPPBool(file, false);
                            r.EnterpriseFlag8 = new MPPBool(file, false);
                            r.EnterpriseFlag9 = new MPPBool(file, false);
                            r.EnterpriseFlag10 = new MPPBool(file, false);
                            r.EnterpriseFlag11 = new MPPBool(file, false);
                            r.EnterpriseFlag12 = new MPPBool(file, false);
                            r.EnterpriseFlag13 = new MPPBool(file, false);
                            r.EnterpriseFlag14 = new MPPBool(file, false);
                            r.EnterpriseFlag15 = new MPPBool(file, false);
                            r.EnterpriseFlag16 = new MPPBool(file, false);
                            r.EnterpriseFlag17 = new MPPBool(file, false);
                            r.EnterpriseFlag18 = new MPPBool(file, false);
                            r.EnterpriseFlag19 = new MPPBool(file, false);
                            r.EnterpriseFlag20 = new MPPBool(file, false);
                            // Forty enterprise numbers default to decimal zero.
                            r.EnterpriseNumber1 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber2 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber3 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber4 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber5 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber6 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber7 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber8 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber9 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber10 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber11 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber12 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber13 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber14 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber15 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber16 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber17 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber18 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber19 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber20 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber21 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber22 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber23 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber24 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber25 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber26 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber27 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber28 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber29 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber30 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber31 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber32 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber33 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber34 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber35 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber36 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber37 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber38 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber39 = new MPPNumber(file, 0m);
                            r.EnterpriseNumber40 = new MPPNumber(file, 0m);
                            // EnterpriseRequiredValues defaults to false.
                            r.EnterpriseRequiredValues = new MPPBool(file, false);
                            // Enterprise outline codes 1 to 29 are set to empty strings.
                            r.EnterpriseResourceOutlineCode1 = "";
                            r.EnterpriseResourceOutlineCode2 = "";
                            r.EnterpriseResourceOutlineCode3 = "";
                            r.EnterpriseResourceOutlineCode4 = "";
                            r.EnterpriseResourceOutlineCode5 = "";
                            r.EnterpriseResourceOutlineCode6 = "";
                            r.EnterpriseResourceOutlineCode7 = "";
                            r.EnterpriseResourceOutlineCode8 = "";
                            r.EnterpriseResourceOutlineCode9 = "";
                            r.EnterpriseResourceOutlineCode10 = "";
                            r.EnterpriseResourceOutlineCode11 = "";
                            r.EnterpriseResourceOutlineCode12 = "";
                            r.EnterpriseResourceOutlineCode13 = "";
                            r.EnterpriseResourceOutlineCode14 = "";
                            r.EnterpriseResourceOutlineCode15 = "";
                            r.EnterpriseResourceOutlineCode16 = "";
                            r.EnterpriseResourceOutlineCode17 = "";
                            r.EnterpriseResourceOutlineCode18 = "";
                            r.EnterpriseResourceOutlineCode19 = "";
                            r.EnterpriseResourceOutlineCode20 = "";
                            r.EnterpriseResourceOutlineCode21 = "";
                            r.EnterpriseResourceOutlineCode22 = "";
                            r.EnterpriseResourceOutlineCode23 = "";
                            r.EnterpriseResourceOutlineCode24 = "";
                            r.EnterpriseResourceOutlineCode25 = "";
                            r.EnterpriseResourceOutlineCode26 = "";
                            r.EnterpriseResourceOutlineCode27 = "";
                            r.EnterpriseResourceOutlineCode28 = "";
                            r.EnterpriseResourceOutlineCode29 = "";
                            // The enterprise team member flag defaults to false.
                            r.EnterpriseTeamMember = new MPPBool(file, false);
                            // Enterprise text fields 1 to 40 are set to empty strings.
                            r.EnterpriseText1 = "";
                            r.EnterpriseText2 = "";
                            r.EnterpriseText3 = "";
                            r.EnterpriseText4 = "";
                            r.EnterpriseText5 = "";
                            r.EnterpriseText6 = "";
                            r.EnterpriseText7 = "";
                            r.EnterpriseText8 = "";
                            r.EnterpriseText9 = "";
                            r.EnterpriseText10 = "";
                            r.EnterpriseText11 = "";
                            r.EnterpriseText12 = "";
                            r.EnterpriseText13 = "";
                            r.EnterpriseText14 = "";
                            r.EnterpriseText15 = "";
                            r.EnterpriseText16 = "";
                            r.EnterpriseText17 = "";
                            r.EnterpriseText18 = "";
                            r.EnterpriseText19 = "";
                            r.EnterpriseText20 = "";
                            r.EnterpriseText21 = "";
                            r.EnterpriseText22 = "";
                            r.EnterpriseText23 = "";
                            r.EnterpriseText24 = "";
                            r.EnterpriseText25 = "";
                            r.EnterpriseText26 = "";
                            r.EnterpriseText27 = "";
                            r.EnterpriseText28 = "";
                            r.EnterpriseText29 = "";
                            r.EnterpriseText30 = "";
                            r.EnterpriseText31 = "";
                            r.EnterpriseText32 = "";
                            r.EnterpriseText33 = "";
                            r.EnterpriseText34 = "";
                            r.EnterpriseText35 = "";
                            r.EnterpriseText36 = "";
                            r.EnterpriseText37 = "";
                            r.EnterpriseText38 = "";
                            r.EnterpriseText39 = "";
                            r.EnterpriseText40 = "";
                            // The enterprise unique id is 0 for every resource loaded here.
                            r.EnterpriseUniqueID = 0;
                            // The finish dates and Finish1 to Finish10 start as DateTime.MinValue,
                            // and so do the start dates from 826.
                            r.Finish = new MPPDate(file, DateTime.MinValue);
                            r.Finish1 = new MPPDate(file, DateTime.MinValue);
                            r.Finish2 = new MPPDate(file, DateTime.MinValue);
                            r.Finish3 = new MPPDate(file, DateTime.MinValue);
                            r.Finish4 = new MPPDate(file, DateTime.MinValue);
                            r.Finish5 = new MPPDate(file, DateTime.MinValue);
                            r.Finish6 = new MPPDate(file, DateTime.MinValue);
                            r.Finish7 = new MPPDate(file, DateTime.MinValue);
                            r.Finish8 = new MPPDate(file, DateTime.MinValue);
                            r.Finish9 = new MPPDate(file, DateTime.MinValue);
                            r.Finish10 = new MPPDate(file, DateTime.MinValue);
                            // Flag1 to Flag20 default to false for resources.
                            r.Flag1 = new MPPBool(file, false);
                            r.Flag2 = new MPPBool(file, false);
                            r.Flag3 = new MPPBool(file, false);
                            r.Flag4 = new MPPBool(file, false);
                            r.Flag5 = new MPPBool(file, false);
                            r.Flag6 = new MPPBool(file, false);
                            r.Flag7 = new MPPBool(file, false);
                            r.Flag8 = new MPPBool(file, false);
                            r.Flag9 = new MPPBool(file, false);
                            r.Flag10 = new MPPBool(file, false);
                            r.Flag11 = new MPPBool(file, false);
                            r.Flag12 = new MPPBool(file, false);
                            r.Flag13 = new MPPBool(file, false);
                            r.Flag14 = new MPPBool(file, false);
                            r.Flag15 = new MPPBool(file, false);
                            r.Flag16 = new MPPBool(file, false);
                            r.Flag17 = new MPPBool(file, false);
                            r.Flag18 = new MPPBool(file, false);
                            r.Flag19 = new MPPBool(file, false);
                            r.Flag20 = new MPPBool(file, false);
                            // Group starts empty here. It is overwritten from the text field
                            // lookup at 892 when a matching row exists.
                            r.Generic = new MPPBool(file, false);
                            r.Group = "";
                            r.GroupBySummary = new MPPBool(file, false);
                            r.Hyperlink = "";
                            r.HyperlinkAddress = "";
                            r.HyperlinkHref = "";
                            r.HyperlinkSubAddress = "";
                            r.Inactive = new MPPBool(file, false);
                            // Initials are read here. Later they become keys of each task's
                            // ResourceInitials at 2506.
                            r.Initials = GetText(reader, "RES_INITIALS");
                            r.LevelingDelay = new MPPDuration(file, 0, -1);
                            r.LinkedFields = new MPPBool(file, false);
                            r.MaterialLabel = "";
                            // RES_MAX_UNITS holds a fraction, which is scaled to a percent. For
                            // example, 1.0 becomes 100 and 0.5 becomes 50.
                            r.MaxUnits = new MPPPercent(file, GetDecimal(reader, "RES_MAX_UNITS") * 100);
                            r.Name = GetText(reader, "RES_NAME");
                            // The notes come from the RTF notes column through the GetNotes
                            // helper.
                            r.Notes = GetNotes(reader, "RES_RTF_NOTES");
                            // Number1 to Number20 use the float overload with 0f, unlike the
                            // decimal 0m used for the task numbers.
                            r.Number1 = new MPPNumber(file, 0f);
                            r.Number2 = new MPPNumber(file, 0f);
                            r.Number3 = new MPPNumber(file, 0f);
                            r.Number4 = new MPPNumber(file, 0f);
                            r.Number5 = new MPPNumber(file, 0f);
                            r.Number6 = new MPPNumber(file, 0f);
                            r.Number7 = new MPPNumber(file, 0f);
                            r.Number8 = new MPPNumber(file, 0f);
                            r.Number9 = new MPPNumber(file, 0f);
                            r.Number10 = new MPPNumber(file, 0f);
                            r.Number11 = new MPPNumber(file, 0f);
                            r.Number12 = new MPPNumber(file, 0f);
                            r.Number13 = new MPPNumber(file, 0f);
                            r.Number14 = new MPPNumber(file, 0f);
                            r.Number15 = new MPPNumber(file, 0f);
                            r.Number16 = new MPPNumber(file, 0f);
                            r.Number17 = new MPPNumber(file, 0f);
                            r.Number18 = new MPPNumber(file, 0f);
                            r.Number19 = new MPPNumber(file, 0f);
                            r.Number20 = new MPPNumber(file, 0f);
                            // The object count is copied straight from RES_NUM_OBJECTS.
                            r.Objects = GetInt32(reader, "RES_NUM_OBJECTS");
                            // OutlineCode1 to OutlineCode10 are set to empty strings for
                            // resources. Tasks start with null instead.
                            r.OutlineCode1 = "";
                            r.OutlineCode2 = "";
                            r.OutlineCode3 = "";
                            r.OutlineCode4 = "";
                            r.OutlineCode5 = "";
                            r.OutlineCode6 = "";
                            r.OutlineCode7 = "";
                            r.OutlineCode8 = "";
                            r.OutlineCode9 = "";
                            r.OutlineCode10 = "";
                            // Overallocation and the overtime values are read from the row.
                            r.Overallocated = new MPPBool(file, GetBool(reader, "RES_IS_OVERALLOCATED"));
                            r.OvertimeCost = new MPPCost(file, GetDouble(reader, "RES_OVT_COST"));
                            // The overtime rate is built without a format argument, while the
                            // standard rate at 825 passes a masked format.
                            r.OvertimeRate = new MPPRate(file, (double)GetDecimal(reader, "RES_OVT_RATE"));
                            r.OvertimeWork = new MPPWork(file, GetDouble(reader, "RES_OVT_WORK"), r);
                            // RES_PEAK is passed as it is read, without the ×100 scaling that
                            // MaxUnits gets at 772.
                            r.Peak = new MPPPercent(file, GetDecimal(reader, "RES_PEAK"));
                            r.Phonetics = "";
                            // This uses the project title read from the header row at 116. If that
                            // row was missing, it is whatever ProjectTab held before.
                            r.Project = file.ProjectHeader.ProjectTab;
                            r.RBS = "";
                            // Regular and remaining work and cost come from the row, and each
                            // MPPWork is tied to r.
                            r.RegularWork = new MPPWork(file, GetDouble(reader, "RES_REG_WORK"), r);
                            r.RemainingCost = new MPPCost(file, GetDouble(reader, "RES_REM_COST"));
                            r.RemainingOvertimeCost = new MPPCost(file, GetDouble(reader, "RES_REM_OVT_COST"));
                            r.RemainingOvertimeWork = new MPPWork(file, GetDouble(reader, "RES_REM_OVT_WORK"), r);
                            r.RemainingWork = new MPPWork(file, GetDouble(reader, "RES_REM_WORK"), r);
                            r.ResponsePending = new MPPBool(file, false);
                            // The calendar chosen at 479 to 487 becomes the resource calendar.
                            // Assignments of work resources use it at 2313.
                            r.ResourceCalendar = calendar;
                            // Only a calendar that belongs to this resource is renamed. The
                            // project calendar keeps its own name.
                            if (setResourceCalendar)
                            {
                                r.ResourceCalendar.Name = r.Name;
                            }
                            // The format is masked with 0x1f, which keeps the low five bits. For
                            // example, 0x23 (35) becomes 3.
                            r.StandardRate = new MPPRate(file, (double)GetDecimal(reader, "RES_STD_RATE"), (GetInt32(reader, "RES_STD_RATE_FMT") & 0x1f));
                            // Start and Start1 to Start10 default to DateTime.MinValue, like the
                            // finish dates.
                            r.Start = new MPPDate(file, DateTime.MinValue);
                            r.Start1 = new MPPDate(file, DateTime.MinValue);
                            r.Start2 = new MPPDate(file, DateTime.MinValue);
                            r.Start3 = new MPPDate(file, DateTime.MinValue);
                            r.Start4 = new MPPDate(file, DateTime.MinValue);
                            r.Start5 = new MPPDate(file, DateTime.MinValue);
                            r.Start6 = new MPPDate(file, DateTime.MinValue);
                            r.Start7 = new MPPDate(file, DateTime.MinValue);
                            r.Start8 = new MPPDate(file, DateTime.MinValue);
                            r.Start9 = new MPPDate(file, DateTime.MinValue);
                            r.Start10 = new MPPDate(file, DateTime.MinValue);
                            // Schedule variance comes from MPPCost subtraction. For example, a
                            // BCWP of 500 and a BCWS of 600 give -100.
                            r.SV = r.BCWP - r.BCWS;
                            r.TaskSummaryName = "";
                            r.TeamStatusPending = new MPPBool(file, false);
                            // Text1 to Text30 are empty for resources. Only Group is filled from
                            // the text field view.
                            r.Text1 = "";
                            r.Text2 = "";
                            r.Text3 = "";
                            r.Text4 = "";
                            r.Text5 = "";
                            r.Text6 = "";
                            r.Text7 = "";
                            r.Text8 = "";
                            r.Text9 = "";
                            r.Text10 = "";
                            r.Text11 = "";
                            r.Text12 = "";
                            r.Text13 = "";
                            r.Text14 = "";
                            r.Text15 = "";
                            r.Text16 = "";
                            r.Text17 = "";
                            r.Text18 = "";
                            r.Text19 = "";
                            r.Text20 = "";
                            r.Text21 = "";
                            r.Text22 = "";
                            r.Text23 = "";
                            r.Text24 = "";
                            r.Text25 = "";
                            r.Text26 = "";
                            r.Text27 = "";
                            r.Text28 = "";
                            r.Text29 = "";
                            r.Text30 = "";
                            // RES_RTYPE sets the resource type. Later, IsWork decides the calendar
                            // of each assignment at 2311 and the ResourceNames format at 2502.
                            r.Type = new MPPResourceType(file, GetInt32(reader, "RES_RTYPE"));
                            r.UpdateNeeded = new MPPBool(file, false);
                            // VAC is fixed at zero for resources.
                            r.VAC = new MPPCost(file, 0);
                            r.WindowsUserAccount = "";
                            // Work must be set before PercentWorkComplete below divides by it.
                            r.Work = new MPPWork(file, GetDouble(reader, "RES_WORK"), r);
                            // The workgroup is fixed to DEFAULT.
                            r.Workgroup = new MPPWorkgroup(file, MPPWorkgroupEnum.DEFAULT);

                            // This is Math.Round(100 × ActualWork / Work), or 0 when Work is 0.
                            // Math.Round rounds halves to even, so 25 of 40 gives 62.5, which
                            // becomes 62.
                            r.PercentWorkComplete = new MPPPercent(file, r.Work.Work == 0 ? 0 : Math.Round(100 * r.ActualWork.Work / r.Work.Work));

                            // Text field rows whose TEXT_REF_UID equals this resource's unique id.
                            // The lookup runs on conn1 while the resource reader on conn is still
                            // open.
                            sql = "SELECT * FROM MSP_TEXT_FIELDS_PROJ_READVIEW WHERE (TEXT_REF_UID = ?)";
                            cmd1 = new OdbcCommand(sql, conn1);
                            // The single ? marker is bound by position to the resource unique id.
                            cmd1.Parameters.AddWithValue("@TEXT_REF_UID", r.UniqueID);
                            reader1 = cmd1.ExecuteReader();
                            // Each text row is matched by its field id. Rows whose id has no case
                            // are read and ignored.
                            while (reader1.Read())
                            {
                                // The field id and its text value are read from each row before
                                // the switch.
                                int lTEXT_FIELD_ID = GetInt32(reader1, "TEXT_FIELD_ID");
                                string lTEXT_VALUE = GetText(reader1, "TEXT_VALUE");

                                // Only one field id is handled, and it fills Group. When several
                                // rows carry that id, the last row read wins.
                                switch (lTEXT_FIELD_ID)
                                {
                                    // The resource group is taken from the matching text row.
                                    case 205520899: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            r.Group = lTEXT_VALUE;
                                            break;
                                        }
                                    // Other text field ids are not used for resources.
                                    default:
                                        {
                                            break;
                                        }
                                }
                            }
                            // reader1 and cmd1 are closed per resource, so conn1 is free for the
                            // next resource's lookup.
                            if (reader1 != null)
                            {
                                reader1.Close();
                                reader1 = null;
                            }
                            // cmd1 is cleared, so the next resource builds a fresh command.
                            if (cmd1 != null)
                            {
                                cmd1.Dispose();
                                cmd1 = null;
                            }

                        }
                    }
                }
                // The resource reader is closed before the task query runs on conn.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                if (cmd != null)
                {
                    cmd.Dispose();
                    cmd = null;
                }

                // Tasks are read next. Each task row triggers six lookups on conn1: the number,
                // date, duration, flag, outline code and text fields.
                file.RaiseLoadProgressChanged(30);
                // Rows are kept only when RESERVED_DATA is null or '0'. Links and assignments that
                // point at skipped rows are dropped later, because their task is not found.
                sql = "SELECT * FROM MSP_TASKS_PROJ_READVIEW WHERE (RESERVED_DATA Is Null OR RESERVED_DATA = '0')";
                cmd = new OdbcCommand(sql, conn);
                reader = cmd.ExecuteReader();
                // The rows come in no stated order, because the query has no ORDER BY. The task
                // list is sorted afterwards at 2207.
                while (reader.Read())
                {
                    // TASK_ID and TASK_UID are read as objects, so TASK_ID can be tested for
                    // DBNull.
                    rid = reader["TASK_ID"];
                    runiqueid = reader["TASK_UID"];
                    if (rid != System.DBNull.Value)
                    {
                        // The unboxing cast needs TASK_UID as a boxed Int32. Negative uids are
                        // skipped.
                        if ((int)runiqueid >= 0)
                        {
                            // addTask creates the task. Its fields are then filled from the row,
                            // and fixed defaults go to the columns this method does not read.
                            task = file.addTask();

                            // The duration format codes are read before any duration is built.
                            // TASK_DUR_FMT applies to the actual, regular, remaining and slack
                            // durations, and TASK_BASE_DUR_FMT applies to the baseline duration.
                            lMPP_DateFormat_TASK_DUR_FMT = GetInt32(reader, "TASK_DUR_FMT");
                            lMPP_DateFormat_TASK_BASE_DUR_FMT = GetInt32(reader, "TASK_BASE_DUR_FMT");

                            // ID and unique id come from the row. OldUniqueID and VisibleID copy
                            // them right away.
                            task.ID = Convert.ToInt32(rid);
                            task.UniqueID = Convert.ToInt32(runiqueid);
                            // OldUniqueID keeps the unique id exactly as it was loaded.
                            task.OldUniqueID = task.UniqueID;
                            // VisibleID starts equal to ID.
                            task.VisibleID = task.ID;
                            // Actual cost, dates and work come straight from the row.
                            task.ActualCost = new MPPCost(file, GetDouble(reader, "TASK_ACT_COST"));
                            // MPP does not store days or minutes, so
                            // we need to query NumberFormat to know how to convert
                            task.ActualDuration = new MPPDuration(file, GetInt32(reader, "TASK_ACT_DUR"), lMPP_DateFormat_TASK_DUR_FMT);
                            // The actual finish and actual start are stored as MPPDate. Their
                            // IsValid result decides whether they take part in the header date
                            // aggregation at 2132 and 2161.
                            task.ActualFinish = new MPPDate(file, GetDateTime(reader, "TASK_ACT_FINISH"));
                            task.ActualOvertimeCost = new MPPCost(file, GetDouble(reader, "TASK_ACT_OVT_COST"));
                            // Task work values are built without a resource argument, unlike the
                            // resource work values.
                            task.ActualOvertimeWork = new MPPWork(file, GetDouble(reader, "TASK_ACT_OVT_WORK"));
                            task.ActualOvertimeWorkProtected = new MPPWork(file, GetDouble(reader, "TASK_ACT_OVT_WORK_PROT"));
                            // The actual start read here feeds the header ActualStart minimum at
                            // 2132.
                            task.ActualStart = new MPPDate(file, GetDateTime(reader, "TASK_ACT_START"));
                            task.ActualWork = new MPPWork(file, GetDouble(reader, "TASK_ACT_WORK"));
                            task.ActualWorkProtected = new MPPWork(file, GetDouble(reader, "TASK_ACT_WORK_PROT"));
                            task.ACWP = new MPPCost(file, GetDouble(reader, "TASK_ACWP"));
                            task.BaselineCost = new MPPCost(file, GetDouble(reader, "TASK_BASE_COST"));
                            // Baseline1 to Baseline10 cost, duration, finish, start and work get
                            // fixed defaults. Only the main baseline is read from the row.
                            task.Baseline1Cost = new MPPCost(file, 0);
                            task.Baseline2Cost = new MPPCost(file, 0);
                            task.Baseline3Cost = new MPPCost(file, 0);
                            task.Baseline4Cost = new MPPCost(file, 0);
                            task.Baseline5Cost = new MPPCost(file, 0);
                            task.Baseline6Cost = new MPPCost(file, 0);
                            task.Baseline7Cost = new MPPCost(file, 0);
                            task.Baseline8Cost = new MPPCost(file, 0);
                            task.Baseline9Cost = new MPPCost(file, 0);
                            task.Baseline10Cost = new MPPCost(file, 0);
                            // The baseline duration uses the baseline format code,
                            // TASK_BASE_DUR_FMT, not TASK_DUR_FMT.
                            task.BaselineDuration = new MPPDuration(file, GetInt32(reader, "TASK_BASE_DUR"), lMPP_DateFormat_TASK_BASE_DUR_FMT);
                            // Baseline1Duration to Baseline10Duration use format argument 3, while
                            // the main durations use the formats read from the row.
                            task.Baseline1Duration = new MPPDuration(file, 0, 3);
                            task.Baseline2Duration = new MPPDuration(file, 0, 3);
                            task.Baseline3Duration = new MPPDuration(file, 0, 3);
                            task.Baseline4Duration = new MPPDuration(file, 0, 3);
                            task.Baseline5Duration = new MPPDuration(file, 0, 3);
                            task.Baseline6Duration = new MPPDuration(file, 0, 3);
                            task.Baseline7Duration = new MPPDuration(file, 0, 3);
                            task.Baseline8Duration = new MPPDuration(file, 0, 3);
                            task.Baseline9Duration = new MPPDuration(file, 0, 3);
                            task.Baseline10Duration = new MPPDuration(file, 0, 3);
                            // The baseline finish and start are read from the row. They feed the
                            // header baseline dates at 2153 and 2183.
                            task.BaselineFinish = new MPPDate(file, GetDateTime(reader, "TASK_BASE_FINISH"));
                            task.Baseline1Finish = new MPPDate(file, DateTime.MinValue);
                            task.Baseline2Finish = new MPPDate(file, DateTime.MinValue);
                            task.Baseline3Finish = new MPPDate(file, DateTime.MinValue);
                            task.Baseline4Finish = new MPPDate(file, DateTime.MinValue);
                            task.Baseline5Finish = new MPPDate(file, DateTime.MinValue);
                            task.Baseline6Finish = new MPPDate(file, DateTime.MinValue);
                            task.Baseline7Finish = new MPPDate(file, DateTime.MinValue);
                            task.Baseline8Finish = new MPPDate(file, DateTime.MinValue);
                            task.Baseline9Finish = new MPPDate(file, DateTime.MinValue);
                            task.Baseline10Finish = new MPPDate(file, DateTime.MinValue);
                            // The main baseline start is read here. Baseline1Start to
                            // Baseline10Start stay at DateTime.MinValue.
                            task.BaselineStart = new MPPDate(file, GetDateTime(reader, "TASK_BASE_START"));
                            task.Baseline1Start = new MPPDate(file, DateTime.MinValue);
                            task.Baseline2Start = new MPPDate(file, DateTime.MinValue);
                            task.Baseline3Start = new MPPDate(file, DateTime.MinValue);
                            task.Baseline4Start = new MPPDate(file, DateTime.MinValue);
                            task.Baseline5Start = new MPPDate(file, DateTime.MinValue);
                            task.Baseline6Start = new MPPDate(file, DateTime.MinValue);
                            task.Baseline7Start = new MPPDate(file, DateTime.MinValue);
                            task.Baseline8Start = new MPPDate(file, DateTime.MinValue);
                            task.Baseline9Start = new MPPDate(file, DateTime.MinValue);
                            task.Baseline10Start = new MPPDate(file, DateTime.MinValue);
                            // The baseline work is read from the row. Baseline1Work to
                            // Baseline10Work use the long overload with 0L.
                            task.BaselineWork = new MPPWork(file, GetDouble(reader, "TASK_BASE_WORK"));
                            task.Baseline1Work = new MPPWork(file, 0L);
                            task.Baseline2Work = new MPPWork(file, 0L);
                            task.Baseline3Work = new MPPWork(file, 0L);
                            task.Baseline4Work = new MPPWork(file, 0L);
                            task.Baseline5Work = new MPPWork(file, 0L);
                            task.Baseline6Work = new MPPWork(file, 0L);
                            task.Baseline7Work = new MPPWork(file, 0L);
                            task.Baseline8Work = new MPPWork(file, 0L);
                            task.Baseline9Work = new MPPWork(file, 0L);
                            task.Baseline10Work = new MPPWork(file, 0L);
                            // BCWP and BCWS must be set before CPI, CV, SPI and SV are derived
                            // from them below.
                            task.BCWP = new MPPCost(file, GetDouble(reader, "TASK_BCWP"));
                            task.BCWS = new MPPCost(file, GetDouble(reader, "TASK_BCWS"));
                            // The booking type is fixed to COMMITTED.
                            task.BookingType = new MPPBookingType(file, MPPBookingTypeEnum.COMMITTED);
                            // Collapsed is assigned a plain bool, unlike the neighbouring flags,
                            // which are wrapped in MPPBool.
                            task.Collapsed = GetBool(reader, "TASK_IS_COLLAPSED");
                            task.Confirmed = new MPPBool(file, false);
                            // The constraint date and type come from the row. The constraint type
                            // of the task with unique id 0 sets StartSoon at 2110.
                            task.ConstraintDate = new MPPDate(file, GetDateTime(reader, "TASK_CONSTRAINT_DATE"));
                            // The constraint type is built from its raw integer code.
                            task.ConstraintType = new MPPConstraintType(file, GetInt32(reader, "TASK_CONSTRAINT_TYPE"));
                            task.Contact = "";
                            task.Cost = new MPPCost(file, GetDouble(reader, "TASK_COST"));
                            // CPI is BCWP divided by ACWP, or 0 when ACWP is 0. For example, a
                            // BCWP of 600 and an ACWP of 400 give 1.5.
                            task.CPI = new MPPNumber(file, task.ACWP.Cost != 0 ? task.BCWP.Cost / task.ACWP.Cost : 0);
                            task.Created = new MPPDate(file, GetDateTime(reader, "TASK_CREATION_DATE"));
                            task.Critical = new MPPBool(file, GetBool(reader, "TASK_IS_CRITICAL"));
                            // Cost variance is BCWP minus ACWP. With 600 and 400, CV is 200.
                            task.CV = task.BCWP - task.ACWP;
                            // CV percent is CV divided by BCWP times 100, or 0 when BCWP is 0.
                            // With CV 200 and BCWP 600, that is about 33.33.
                            task.CVPercent = new MPPPercent(file, task.BCWP.Cost != 0 ? (task.CV.Cost / task.BCWP.Cost * 100) : 0);
                            task.Deadline = new MPPDate(file, GetDateTime(reader, "TASK_DEADLINE"));
                            // Estimated is set before Duration, because Duration passes
                            // Estimated.Bool to its constructor.
                            task.Estimated = new MPPBool(file, GetBool(reader, "TASK_DUR_IS_EST"));
                            // The task duration carries the TASK_DUR_FMT code and the estimated
                            // flag read just above.
                            task.Duration = new MPPDuration(file, GetInt32(reader, "TASK_DUR"), lMPP_DateFormat_TASK_DUR_FMT, task.Estimated.Bool);
                            // A CPI of zero or below, including the 0 produced when ACWP is 0, is
                            // replaced by 1.
                            decimal lEAC_CPI_Divisor = task.CPI.Number > 0 ? task.CPI.Number : 1; // guard for divide by 0 (zero)
                            // EAC is ACWP + (BaselineCost − BCWP) / divisor. With ACWP 400,
                            // BaselineCost 1000, BCWP 600 and CPI 1.5, EAC is 400 + 400 / 1.5,
                            // about 666.67. With ACWP 0, the divisor is 1.
                            task.EAC = new MPPCost(file, task.ACWP.Cost + ((task.BaselineCost.Cost - task.BCWP.Cost) / lEAC_CPI_Divisor));
                            task.EarlyFinish = new MPPDate(file, GetDateTime(reader, "TASK_EARLY_FINISH"));
                            task.EarlyStart = new MPPDate(file, GetDateTime(reader, "TASK_EARLY_START"));
                            // The earned value method is fixed to PERCENT_COMPLETE.
                            task.EarnedValueMethod = new MPPEarnedValueMethod(file, MPPEarnedValueMethodEnum.PERCENT_COMPLETE);
                            task.EffortDriven = new MPPBool(file, GetBool(reader, "TASK_IS_EFFORT_DRIVEN"));
                            task.ExternalTask = new MPPBool(file, GetBool(reader, "TASK_IS_EXTERNAL"));
                            task.Finish = new MPPDate(file, GetDateTime(reader, "TASK_FINISH_DATE"));
                            // FinishSlack starts at zero, and so does StartSlack at 1137. Both are
                            // compared when TotalSlack is recomputed at 2460.
                            task.FinishSlack = new MPPDuration(file, 0, lMPP_DateFormat_TASK_DUR_FMT);
                            task.FixedCost = new MPPCost(file, GetDouble(reader, "TASK_FIXED_COST"));
                            // MPPAccrueType is built from the raw accrual code, without the file
                            // argument that the other wrappers take.
                            task.FixedCostAccrual = new MPPAccrueType((GetInt32(reader, "TASK_FIXED_COST_ACCRUAL")));
                            // Flag1 to Flag20 start false. The flag field lookup from 1688
                            // overwrites those that have a row.
                            task.Flag1 = new MPPBool(file, false);
                            task.Flag2 = new MPPBool(file, false);
                            task.Flag3 = new MPPBool(file, false);
                            task.Flag4 = new MPPBool(file, false);
                            task.Flag5 = new MPPBool(file, false);
                            task.Flag6 = new MPPBool(file, false);
                            task.Flag7 = new MPPBool(file, false);
                            task.Flag8 = new MPPBool(file, false);
                            task.Flag9 = new MPPBool(file, false);
                            task.Flag10 = new MPPBool(file, false);
                            task.Flag11 = new MPPBool(file, false);
                            task.Flag12 = new MPPBool(file, false);
                            task.Flag13 = new MPPBool(file, false);
                            task.Flag14 = new MPPBool(file, false);
                            task.Flag15 = new MPPBool(file, false);
                            task.Flag16 = new MPPBool(file, false);
                            task.Flag17 = new MPPBool(file, false);
                            task.Flag18 = new MPPBool(file, false);
                            task.Flag19 = new MPPBool(file, false);
                            task.Flag20 = new MPPBool(file, false);
                            // FreeSlack is read with TASK_DUR_FMT. At 2460 it can replace
                            // TotalSlack for tasks with no successors.
                            task.FreeSlack = new MPPDuration(file, GetInt32(reader, "TASK_FREE_SLACK"), lMPP_DateFormat_TASK_DUR_FMT);
                            task.GroupBySummary = new MPPBool(file, false);
                            task.HideBar = new MPPBool(file, GetBool(reader, "TASK_BAR_IS_HIDDEN"));
                            // These flags come from the row through GetBool and are wrapped in
                            // MPPBool.
                            task.IgnoreResourceCalendar = new MPPBool(file, GetBool(reader, "TASK_IGNORES_RES_CAL"));
                            task.LateFinish = new MPPDate(file, GetDateTime(reader, "TASK_LATE_FINISH"));
                            task.LateStart = new MPPDate(file, GetDateTime(reader, "TASK_LATE_START"));
                            task.LevelAssignments = new MPPBool(file, GetBool(reader, "TASK_LEVELING_ADJUSTS_ASSN"));
                            task.LevelingCanSplit = new MPPBool(file, GetBool(reader, "TASK_LEVELING_CAN_SPLIT"));
                            // The leveling delay uses its own format column,
                            // TASK_LEVELING_DELAY_FMT, not TASK_DUR_FMT.
                            task.LevelingDelay = new MPPDuration(file, GetInt32(reader, "TASK_LEVELING_DELAY"), GetInt32(reader, "TASK_LEVELING_DELAY_FMT"));
                            task.LinkedFields = new MPPBool(file, GetBool(reader, "TASK_HAS_LINKED_FIELDS"));
                            task.Marked = new MPPBool(file, GetBool(reader, "TASK_IS_MARKED"));
                            task.Milestone = new MPPBool(file, GetBool(reader, "TASK_IS_MILESTONE"));
                            // The name comes from the row here. Blank tasks have it cleared later,
                            // and the task with unique id 0 may be renamed to the project title.
                            task.Name = GetText(reader, "TASK_NAME");
                            // Task notes are read from the RTF notes column through GetNotes.
                            task.Notes = GetNotes(reader, "TASK_RTF_NOTES");
                            // Number1 to Number20 start at decimal zero until the number field
                            // lookup fills them.
                            task.Number1 = new MPPNumber(file, 0m);
                            task.Number2 = new MPPNumber(file, 0m);
                            task.Number3 = new MPPNumber(file, 0m);
                            task.Number4 = new MPPNumber(file, 0m);
                            task.Number5 = new MPPNumber(file, 0m);
                            task.Number6 = new MPPNumber(file, 0m);
                            task.Number7 = new MPPNumber(file, 0m);
                            task.Number8 = new MPPNumber(file, 0m);
                            task.Number9 = new MPPNumber(file, 0m);
                            task.Number10 = new MPPNumber(file, 0m);
                            task.Number11 = new MPPNumber(file, 0m);
                            task.Number12 = new MPPNumber(file, 0m);
                            task.Number13 = new MPPNumber(file, 0m);
                            task.Number14 = new MPPNumber(file, 0m);
                            task.Number15 = new MPPNumber(file, 0m);
                            task.Number16 = new MPPNumber(file, 0m);
                            task.Number17 = new MPPNumber(file, 0m);
                            task.Number18 = new MPPNumber(file, 0m);
                            task.Number19 = new MPPNumber(file, 0m);
                            task.Number20 = new MPPNumber(file, 0m);
                            // OutlineCode1 to OutlineCode10 start as null. The outline code lookup
                            // from 1817 sets those that have rows.
                            task.OutlineCode1 = null;
                            task.OutlineCode2 = null;
                            task.OutlineCode3 = null;
                            task.OutlineCode4 = null;
                            task.OutlineCode5 = null;
                            task.OutlineCode6 = null;
                            task.OutlineCode7 = null;
                            task.OutlineCode8 = null;
                            task.OutlineCode9 = null;
                            task.OutlineCode10 = null;
                            // The object count is copied from TASK_NUM_OBJECTS.
                            task.Objects = GetInt32(reader, "TASK_NUM_OBJECTS");
                            // The task with ID 0 is forced to outline level 0, whatever
                            // TASK_OUTLINE_LEVEL holds.
                            task.OutlineLevel = (task.ID == 0) ? 0 : GetInt32(reader, "TASK_OUTLINE_LEVEL");
                            // OutlineLevelOriginal keeps the loaded level. The sort passes may
                            // later overwrite OutlineLevel for blank tasks.
                            task.OutlineLevelOriginal = task.OutlineLevel;
                            task.Overallocated = new MPPBool(file, GetBool(reader, "TASK_IS_OVERALLOCATED"));
                            // The outline number is kept as text from TASK_OUTLINE_NUM.
                            task.OutlineNumber = GetText(reader, "TASK_OUTLINE_NUM");
                            task.OvertimeCost = new MPPCost(file, GetDouble(reader, "TASK_OVT_COST"));
                            task.OvertimeWork = new MPPWork(file, GetDouble(reader, "TASK_OVT_WORK"));
                            // The percent values are passed as read, with no ×100 scaling.
                            task.PercentComplete = new MPPPercent(file, GetDecimal(reader, "TASK_PCT_COMP"));
                            task.PercentWorkComplete = new MPPPercent(file, GetDecimal(reader, "TASK_PCT_WORK_COMP"));
                            task.PhysicalPercentComplete = new MPPPercent(file, GetDecimal(reader, "TASK_PHY_PCT_COMP"));
                            task.Predecessors = new MPPRelationList(); // populated later using MSP_LINKS_PROJ_READVIEW
                            // The preleveled dates come straight from the row.
                            task.PreleveledFinish = new MPPDate(file, GetDateTime(reader, "TASK_PRELEVELED_FINISH"));
                            task.PreleveledStart = new MPPDate(file, GetDateTime(reader, "TASK_PRELEVELED_START"));
                            // Priority is a plain integer. The priority of the task with unique id
                            // 0 becomes the header priority at 2109.
                            task.Priority = GetInt32(reader, "TASK_PRIORITY");
                            // The task Project text is left empty, unlike resources, which get the
                            // project title.
                            task.Project = "";
                            task.Recurring = new MPPBool(file, GetBool(reader, "TASK_IS_RECURRING"));
                            task.RegularWork = new MPPWork(file, GetDouble(reader, "TASK_REG_WORK"));
                            task.RemainingCost = new MPPCost(file, GetDouble(reader, "TASK_REM_COST"));
                            // The remaining duration also uses TASK_DUR_FMT.
                            task.RemainingDuration = new MPPDuration(file, GetInt32(reader, "TASK_REM_DUR"), lMPP_DateFormat_TASK_DUR_FMT);
                            task.RemainingOvertimeCost = new MPPCost(file, GetDouble(reader, "TASK_REM_OVT_COST"));
                            task.RemainingOvertimeWork = new MPPWork(file, GetDouble(reader, "TASK_REM_OVT_WORK"));
                            task.RemainingWork = new MPPWork(file, GetDouble(reader, "TASK_REM_WORK"));
                            task.ResponsePending = new MPPBool(file, false);
                            // The resume date is read from the row as an MPPDate.
                            task.Resume = new MPPDate(file, GetDateTime(reader, "TASK_RESUME_DATE"));
                            task.Rollup = new MPPBool(file, GetBool(reader, "TASK_IS_ROLLED_UP"));
                            // SPI is BCWP divided by BCWS, or 0 when BCWS is 0. For example, 600 /
                            // 800 gives 0.75.
                            task.SPI = new MPPNumber(file, task.BCWS.Cost != 0 ? task.BCWP.Cost / task.BCWS.Cost : 0);
                            // The start date decides below whether the task counts as a blank row.
                            task.Start = new MPPDate(file, GetDateTime(reader, "TASK_START_DATE"));
                            // A start equal to DateTime.MinValue marks the task IsNull. Such tasks
                            // are skipped in the header date aggregation and reset in both sort
                            // passes.
                            if (task.Start.Date == DateTime.MinValue)
                            {
                                // IsNull is set only here for tasks. Nothing in this method sets
                                // it back to false.
                                task.IsNull = true;
                            }
                            // StartSlack is zero, matching FinishSlack.
                            task.StartSlack = new MPPDuration(file, 0, lMPP_DateFormat_TASK_DUR_FMT);
                            task.Start1 = new MPPDate(file, DateTime.MinValue);
                            task.Start2 = new MPPDate(file, DateTime.MinValue);
                            task.Start3 = new MPPDate(file, DateTime.MinValue);
                            task.Start4 = new MPPDate(file, DateTime.MinValue);
                            task.Start5 = new MPPDate(file, DateTime.MinValue);
                            task.Start6 = new MPPDate(file, DateTime.MinValue);
                            task.Start7 = new MPPDate(file, DateTime.MinValue);
                            task.Start8 = new MPPDate(file, DateTime.MinValue);
                            task.Start9 = new MPPDate(file, DateTime.MinValue);
                            task.Start10 = new MPPDate(file, DateTime.MinValue);
                            // The stop date is read from TASK_STOP_DATE.
                            task.Stop = new MPPDate(file, GetDateTime(reader, "TASK_STOP_DATE"));
                            task.SubprojectFile = "";
                            task.SubprojectReadonly = new MPPBool(file, GetBool(reader, "TASK_IS_READONLY_SUBPROJ"));
                            task.Successors = new MPPRelationList(); // populated later using MSP_LINKS_PROJ_READVIEW
                            // Summary is read from the row here. The sort passes overwrite it with
                            // false for blank tasks.
                            task.Summary = new MPPBool(file, GetBool(reader, "TASK_IS_SUMMARY"));
                            // SV is BCWP minus BCWS. With 600 and 800, SV is -200.
                            task.SV = task.BCWP - task.BCWS;
                            // SV percent is SV divided by BCWS times 100, or 0 when BCWS is 0.
                            // With -200 and 800, it is -25.
                            task.SVPercent = new MPPPercent(file, task.BCWS.Cost != 0 ? task.SV.Cost / task.BCWS.Cost * 100 : 0);
                            // TASK_CAL_UID selects a base calendar built in the first calendar
                            // pass.
                            int lTask_Cal_UID = GetInt32(reader, "TASK_CAL_UID");
                            // -1 means no task calendar, so TaskCalendar is left unset.
                            if (lTask_Cal_UID != -1)
                            {
                                // Any other value is looked up among the base calendars by unique
                                // id.
                                task.TaskCalendar = file.getBaseCalendarByUniqueID(lTask_Cal_UID);
                            }
                            task.TeamStatusPending = new MPPBool(file, false);
                            // Text1 to Text30 start empty until the text field lookup from 1896
                            // fills them.
                            task.Text1 = "";
                            task.Text2 = "";
                            task.Text3 = "";
                            task.Text4 = "";
                            task.Text5 = "";
                            task.Text6 = "";
                            task.Text7 = "";
                            task.Text8 = "";
                            task.Text9 = "";
                            task.Text10 = "";
                            task.Text11 = "";
                            task.Text12 = "";
                            task.Text13 = "";
                            task.Text14 = "";
                            task.Text15 = "";
                            task.Text16 = "";
                            task.Text17 = "";
                            task.Text18 = "";
                            task.Text19 = "";
                            task.Text20 = "";
                            task.Text21 = "";
                            task.Text22 = "";
                            task.Text23 = "";
                            task.Text24 = "";
                            task.Text25 = "";
                            task.Text26 = "";
                            task.Text27 = "";
                            task.Text28 = "";
                            task.Text29 = "";
                            task.Text30 = "";
                            // TotalSlack is read from the row here. The second sort pass
                            // recomputes it for non-blank tasks.
                            task.TotalSlack = new MPPDuration(file, GetInt32(reader, "TASK_TOTAL_SLACK"), lMPP_DateFormat_TASK_DUR_FMT);
                            // The task type comes from the raw TASK_TYPE code.
                            task.Type = new MPPTaskType(file, GetInt32(reader, "TASK_TYPE"));
                            // The unique-id and WBS predecessor and successor properties are set
                            // from the same Predecessors and Successors values assigned above.
                            task.UniqueIDPredecessors = task.Predecessors;
                            task.UniqueIDSuccessors = task.Successors;
                            task.UpdateNeeded = new MPPBool(file, false);
                            // VAC is read from the row for tasks, while resources get zero.
                            task.VAC = new MPPCost(file, GetDouble(reader, "TASK_VAC"));
                            // WBS is read as text and normalised below.
                            string taskWBS = GetText(reader, "TASK_WBS");
                            // An empty or null WBS is stored as null. For example, "" becomes
                            // null, and "1.2" stays "1.2".
                            task.WBS = (taskWBS == "" || taskWBS == null || taskWBS == String.Empty) ? null : taskWBS;
                            // The WBS predecessor and successor properties are set from the task's
                            // Predecessors and Successors.
                            task.WBSPredecessors = task.Predecessors;
                            task.WBSSuccessors = task.Successors;
                            // The task work is the last field read from the main row before the
                            // lookups begin.
                            task.Work = new MPPWork(file, GetDouble(reader, "TASK_WORK"));
                            // Number field rows for this task, matched on NUM_REF_UID. They fill
                            // Cost1 to Cost10 and Number1 to Number20.
                            sql = "SELECT * FROM MSP_NUMBER_FIELDS_PROJ_READVIEW WHERE (NUM_REF_UID = ?)";
                            cmd1 = new OdbcCommand(sql, conn1);
                            // The single ? marker is bound by position to the task unique id.
                            cmd1.Parameters.AddWithValue("@NUM_REF_UID", task.UniqueID);
                            reader1 = cmd1.ExecuteReader();
                            // lNum_Field_Id is reused as the field id holder for the later date,
                            // duration, flag and outline code lookups.
                            int lNum_Field_Id = 0;
                            double lNum_Value = 0.0;
                            // Each row carries a field id and a double value. The switch routes
                            // the value to one task field.
                            while (reader1.Read())
                            {
                                lNum_Field_Id = GetInt32(reader1, "NUM_FIELD_ID");
                                lNum_Value = GetDouble(reader1, "NUM_VALUE");

                                // Ids with no case are ignored. When two rows carry the same id,
                                // the later row wins.
                                switch (lNum_Field_Id)
                                {
                                    // Task Cost1 to Cost10 are assigned only in this switch, so a
                                    // task without a matching row keeps the value it had after
                                    // addTask.
                                    case 188743786: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Cost1 = new MPPCost(file, lNum_Value);
                                            break;
                                        }
                                    case 188743787: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Cost2 = new MPPCost(file, lNum_Value);
                                            break;
                                        }
                                    case 188743788: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Cost3 = new MPPCost(file, lNum_Value);
                                            break;
                                        }
                                    // Cost4 to Cost10 use a second consecutive block of ids,
                                    // separate from the ids of Cost1 to Cost3.
                                    case 188743938: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Cost4 = new MPPCost(file, lNum_Value);
                                            break;
                                        }
                                    case 188743939: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Cost5 = new MPPCost(file, lNum_Value);
                                            break;
                                        }
                                    case 188743940: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Cost6 = new MPPCost(file, lNum_Value);
                                            break;
                                        }
                                    case 188743941: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Cost7 = new MPPCost(file, lNum_Value);
                                            break;
                                        }
                                    case 188743942: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Cost8 = new MPPCost(file, lNum_Value);
                                            break;
                                        }
                                    case 188743943: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Cost9 = new MPPCost(file, lNum_Value);
                                            break;
                                        }
                                    case 188743944: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Cost10 = new MPPCost(file, lNum_Value);
                                            break;
                                        }
                                    // Number1 to Number5 use one run of ids, and Number6 to
                                    // Number20 use another, starting at 1290.
                                    case 188743767: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number1 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743768: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number2 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743769: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number3 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743770: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number4 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743771: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number5 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    // Number6 onwards continue in a consecutive block of ids that
                                    // ends with Number20 at 1360.
                                    case 188743982: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number6 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743983: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number7 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743984: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number8 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743985: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number9 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743986: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number10 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743987: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number11 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743988: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number12 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743989: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number13 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743990: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number14 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743991: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number15 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743992: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number16 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743993: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number17 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743994: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number18 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743995: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number19 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    case 188743996: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Number20 = new MPPNumber(file, lNum_Value);
                                            break;
                                        }
                                    // Unmatched number field ids leave the task unchanged.
                                    default:
                                        {
                                            break;
                                        }
                                }
                            }
                            // reader1 and cmd1 are closed before the date field query reuses
                            // conn1.
                            if (reader1 != null)
                            {
                                reader1.Close();
                                reader1 = null;
                            }
                            if (cmd1 != null)
                            {
                                cmd1.Dispose();
                                cmd1 = null;
                            }

                            // Date field rows for this task, matched on DATE_REF_UID. They fill
                            // Date1 to Date10, Start1 to Start10 and Finish1 to Finish10.
                            sql = "SELECT * FROM MSP_DATE_FIELDS_PROJ_READVIEW WHERE (DATE_REF_UID = ?)";
                            cmd1 = new OdbcCommand(sql, conn1);
                            cmd1.Parameters.AddWithValue("@DATE_REF_UID", task.UniqueID);
                            reader1 = cmd1.ExecuteReader();
                            // This holds the date of the current row and is overwritten on each
                            // read.
                            DateTime lDATE_VALUE = DateTime.MinValue;
                            // Each row's field id selects one date field of the task.
                            while (reader1.Read())
                            {
                                lNum_Field_Id = GetInt32(reader1, "DATE_FIELD_ID");
                                lDATE_VALUE = GetDateTime(reader1, "DATE_VALUE");

                                // Several ids below have empty cases and act the same as default.
                                // Of these, 188743734, 188743737, 188743740 and 188743743 fill
                                // Text2 to Text5 in the text switch, and 188743955 to 188743961
                                // fill Duration4 to Duration10.
                                switch (lNum_Field_Id)
                                {
                                    // Date1 to Date10 use ten consecutive ids.
                                    case 188743945: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Date1 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743946: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Date2 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743947: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Date3 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743948: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Date4 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743949: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Date5 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743950: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Date6 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743951: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Date7 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743952: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Date8 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743953: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Date9 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743954: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Date10 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    // Finish1 to Finish5 use ids three apart. Finish6 to Finish10
                                    // use ids two apart, interleaved with Start6 to Start10.
                                    case 188743733: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Finish1 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743736: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Finish2 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743739: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Finish3 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743742: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Finish4 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743745: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Finish5 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743963: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Finish6 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743965: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Finish7 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743967: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Finish8 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743969: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Finish9 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743971: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Finish10 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    // Start1 to Start5 also use ids three apart, each one below
                                    // the matching Finish id.
                                    case 188743732: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Start1 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743735: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Start2 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743738: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Start3 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743741: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Start4 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743744: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Start5 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743962: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Start6 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743964: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Start7 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743966: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Start8 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743968: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Start9 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    case 188743970: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Start10 = new MPPDate(file, lDATE_VALUE);
                                            break;
                                        }
                                    // Date rows with these ids are read and ignored. The same ids
                                    // are handled in the text switch.
                                    case 188743734: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743737: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743740: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743743: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    // Date rows with ids 188743955 to 188743961 are ignored here.
                                    // The duration switch assigns those ids to Duration4 to
                                    // Duration10.
                                    case 188743955: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743956: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743957: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743958: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743959: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743960: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743961: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    // Other date field ids are ignored.
                                    default:
                                        {
                                            break;
                                        }
                                }
                            }
                            if (reader1 != null)
                            {
                                reader1.Close();
                                reader1 = null;
                            }
                            if (cmd1 != null)
                            {
                                cmd1.Dispose();
                                cmd1 = null;
                            }

                            // Duration field rows for this task, matched on DUR_REF_UID. They fill
                            // Duration1 to Duration10 with their own format per row.
                            sql = "SELECT * FROM MSP_DURATION_FIELDS_PROJ_READVIEW WHERE (DUR_REF_UID = ?)";
                            cmd1 = new OdbcCommand(sql, conn1);
                            cmd1.Parameters.AddWithValue("@DUR_REF_UID", task.UniqueID);
                            reader1 = cmd1.ExecuteReader();
                            // The value, format and estimated flag are overwritten on each row
                            // read.
                            int lDUR_VALUE = 0;
                            int lDUR_FORMAT = 0;
                            bool lDUR_ESTIMATED = false;
                            while (reader1.Read())
                            {
                                lNum_Field_Id = GetInt32(reader1, "DUR_FIELD_ID");
                                lDUR_VALUE = GetInt32(reader1, "DUR_VALUE");
                                lDUR_FORMAT = GetInt32(reader1, "DUR_FMT");
                                // The estimated flag is computed from the row's format code by
                                // getDurationEstimated and passed to the constructor with that
                                // code.
                                lDUR_ESTIMATED = getDurationEstimated(lDUR_FORMAT);

                                // Duration1 to Duration3 use one run of ids, and Duration4 to
                                // Duration10 use another. Unmatched ids are ignored.
                                switch (lNum_Field_Id)
                                {
                                    // Each duration keeps the format code of its own row, not
                                    // TASK_DUR_FMT.
                                    case 188743783: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Duration1 = new MPPDuration(file, lDUR_VALUE, lDUR_FORMAT, lDUR_ESTIMATED);
                                            break;
                                        }
                                    case 188743784: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Duration2 = new MPPDuration(file, lDUR_VALUE, lDUR_FORMAT, lDUR_ESTIMATED);
                                            break;
                                        }
                                    case 188743785: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Duration3 = new MPPDuration(file, lDUR_VALUE, lDUR_FORMAT, lDUR_ESTIMATED);
                                            break;
                                        }
                                    // Ids 188743955 to 188743961 fill Duration4 to Duration10
                                    // here, while the date switch ignores them.
                                    case 188743955: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Duration4 = new MPPDuration(file, lDUR_VALUE, lDUR_FORMAT, lDUR_ESTIMATED);
                                            break;
                                        }
                                    case 188743956: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Duration5 = new MPPDuration(file, lDUR_VALUE, lDUR_FORMAT, lDUR_ESTIMATED);
                                            break;
                                        }
                                    case 188743957: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Duration6 = new MPPDuration(file, lDUR_VALUE, lDUR_FORMAT, lDUR_ESTIMATED);
                                            break;
                                        }
                                    case 188743958: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Duration7 = new MPPDuration(file, lDUR_VALUE, lDUR_FORMAT, lDUR_ESTIMATED);
                                            break;
                                        }
                                    case 188743959: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Duration8 = new MPPDuration(file, lDUR_VALUE, lDUR_FORMAT, lDUR_ESTIMATED);
                                            break;
                                        }
                                    case 188743960: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Duration9 = new MPPDuration(file, lDUR_VALUE, lDUR_FORMAT, lDUR_ESTIMATED);
                                            break;
                                        }
                                    case 188743961: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Duration10 = new MPPDuration(file, lDUR_VALUE, lDUR_FORMAT, lDUR_ESTIMATED);
                                            break;
                                        }
                                    default:
                                        {
                                            break;
                                        }
                                }
                            }
                            if (reader1 != null)
                            {
                                reader1.Close();
                                reader1 = null;
                            }
                            if (cmd1 != null)
                            {
                                cmd1.Dispose();
                                cmd1 = null;
                            }

                            // Flag field rows for this task, matched on FLAG_REF_UID. They fill
                            // Flag1 to Flag20.
                            sql = "SELECT * FROM MSP_FLAG_FIELDS_PROJ_READVIEW WHERE (FLAG_REF_UID = ?)";
                            cmd1 = new OdbcCommand(sql, conn1);
                            cmd1.Parameters.AddWithValue("@FLAG_REF_UID", task.UniqueID);
                            reader1 = cmd1.ExecuteReader();
                            // Holds the current row's flag value, read through GetBool.
                            bool lFLAG_VALUE = false;
                            while (reader1.Read())
                            {
                                lNum_Field_Id = GetInt32(reader1, "FLAG_FIELD_ID");
                                lFLAG_VALUE = GetBool(reader1, "FLAG_VALUE");

                                // Flag1 to Flag10 use consecutive ids, and Flag11 to Flag20 use a
                                // second consecutive run. Other ids are ignored.
                                switch (lNum_Field_Id)
                                {
                                    // Each matching flag is replaced by a new MPPBool that holds
                                    // the row value.
                                    case 188743752: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag1 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743753: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag2 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743754: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag3 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743755: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag4 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743756: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag5 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743757: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag6 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743758: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag7 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743759: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag8 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743760: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag9 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743761: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag10 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    // Flag11 to Flag20 use their own consecutive block of ids.
                                    case 188743972: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag11 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743973: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag12 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743974: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag13 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743975: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag14 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743976: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag15 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743977: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag16 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743978: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag17 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743979: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag18 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743980: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag19 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    case 188743981: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Flag20 = new MPPBool(file, lFLAG_VALUE);
                                            break;
                                        }
                                    default:
                                        {
                                            break;
                                        }
                                }
                            }
                            // reader1 and cmd1 are closed before the outline code query.
                            if (reader1 != null)
                            {
                                reader1.Close();
                                reader1 = null;
                            }
                            if (cmd1 != null)
                            {
                                cmd1.Dispose();
                                cmd1 = null;
                            }

                            // Outline code rows for this task are joined to the outline code view
                            // on CODE_UID. The value stored is the joined OC_NAME, not a column of
                            // the code field row.
                            sql = "SELECT MOCF.*, MOC.OC_NAME FROM (MSP_CODE_FIELDS_PROJ_READVIEW MOCF INNER JOIN MSP_OUTLINE_CODES_PROJ_READVIEW MOC ON MOC.CODE_UID = MOCF.CODE_UID) WHERE (MOCF.CODE_REF_UID = ?)";
                            cmd1 = new OdbcCommand(sql, conn1);
                            cmd1.Parameters.AddWithValue("@CODE_REF_UID", task.UniqueID);
                            reader1 = cmd1.ExecuteReader();
                            // Starts empty and is overwritten with each row's OC_NAME.
                            string lOC_NAME = "";
                            while (reader1.Read())
                            {
                                // The field id comes from CODE_FIELD_ID and selects one of the ten
                                // outline codes.
                                lNum_Field_Id = GetInt32(reader1, "CODE_FIELD_ID");
                                // The name comes from the joined outline code view.
                                lOC_NAME = GetText(reader1, "OC_NAME");

                                // The outline code ids run two apart, from 188744096 for
                                // OutlineCode1 to 188744114 for OutlineCode10. Other ids leave the
                                // codes at null.
                                switch (lNum_Field_Id)
                                {
                                    // A matching row replaces the null set at 1096.
                                    case 188744096: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.OutlineCode1 = lOC_NAME;
                                            break;
                                        }
                                    case 188744098: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.OutlineCode2 = lOC_NAME;
                                            break;
                                        }
                                    case 188744100: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.OutlineCode3 = lOC_NAME;
                                            break;
                                        }
                                    case 188744102: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.OutlineCode4 = lOC_NAME;
                                            break;
                                        }
                                    case 188744104: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.OutlineCode5 = lOC_NAME;
                                            break;
                                        }
                                    case 188744106: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.OutlineCode6 = lOC_NAME;
                                            break;
                                        }
                                    case 188744108: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.OutlineCode7 = lOC_NAME;
                                            break;
                                        }
                                    case 188744110: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.OutlineCode8 = lOC_NAME;
                                            break;
                                        }
                                    case 188744112: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.OutlineCode9 = lOC_NAME;
                                            break;
                                        }
                                    case 188744114: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.OutlineCode10 = lOC_NAME;
                                            break;
                                        }
                                    default:
                                        {
                                            break;
                                        }
                                }
                            }
                            if (reader1 != null)
                            {
                                reader1.Close();
                                reader1 = null;
                            }
                            if (cmd1 != null)
                            {
                                cmd1.Dispose();
                                cmd1 = null;
                            }

                            // Text field rows for this task, from the same view and key column
                            // that the resource lookup uses at 879, matched on the task unique id.
                            sql = "SELECT * FROM MSP_TEXT_FIELDS_PROJ_READVIEW WHERE (TEXT_REF_UID = ?)";
                            cmd1 = new OdbcCommand(sql, conn1);
                            cmd1.Parameters.AddWithValue("@TEXT_REF_UID", task.UniqueID);
                            reader1 = cmd1.ExecuteReader();
                            // Holds the current row's text, read through GetText.
                            string lTEXT_VALUE = "";
                            while (reader1.Read())
                            {
                                lNum_Field_Id = GetInt32(reader1, "TEXT_FIELD_ID");
                                lTEXT_VALUE = GetText(reader1, "TEXT_VALUE");

                                // Text1 to Text5 use ids three apart, and Text6 to Text30 use
                                // consecutive runs. The empty cases near the end are ids that the
                                // date switch assigns to Start2 to Start5 and Finish2 to Finish5.
                                switch (lNum_Field_Id)
                                {
                                    // Text1 uses the id just below Start1's id.
                                    case 188743731: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text1 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188743734: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text2 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188743737: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text3 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188743740: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text4 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188743743: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text5 = lTEXT_VALUE;
                                            break;
                                        }
                                    // Text6 to Text10 use five consecutive ids.
                                    case 188743746: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text6 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188743747: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text7 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188743748: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text8 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188743749: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text9 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188743750: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text10 = lTEXT_VALUE;
                                            break;
                                        }
                                    // Text11 to Text30 use twenty consecutive ids.
                                    case 188743997: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text11 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188743998: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text12 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188743999: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text13 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744000: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text14 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744001: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text15 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744002: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text16 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744003: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text17 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744004: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text18 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744005: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text19 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744006: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text20 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744007: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text21 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744008: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text22 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744009: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text23 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744010: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text24 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744011: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text25 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744012: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text26 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744013: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text27 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744014: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text28 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744015: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text29 = lTEXT_VALUE;
                                            break;
                                        }
                                    case 188744016: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            task.Text30 = lTEXT_VALUE;
                                            break;
                                        }
                                    // Text rows with ids 188743735 to 188743745 are ignored here,
                                    // because those ids are Start and Finish 2 to 5 in the date
                                    // switch.
                                    case 188743735: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743736: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743738: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743739: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743741: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743742: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743744: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    case 188743745: // see: MSP_FIELDS_PROJ > FIELD_ID and MSP_FIELDS_PROJSVR > FIELD_ID to reference
                                        {
                                            break;
                                        }
                                    // Other text field ids are ignored.
                                    default:
                                        {
                                            break;
                                        }
                                }
                            }
                            if (reader1 != null)
                            {
                                reader1.Close();
                                reader1 = null;
                            }
                            if (cmd1 != null)
                            {
                                cmd1.Dispose();
                                cmd1 = null;
                            }

                            // The task with unique id 0 sets the header priority and StartSoon,
                            // but only while IsFirst is set. The query has no ORDER BY, so this
                            // takes effect only if that row is read before another non-blank task
                            // clears IsFirst.
                            if (task.UniqueID == 0 && file.ProjectHeader.IsFirst)
                            {
                                file.ProjectHeader.Priority = task.Priority;
                                // StartSoon is true when the constraint type is
                                // AS_SOON_AS_POSSIBLE.
                                file.ProjectHeader.StartSoon = task.ConstraintType.Type == ConstraintTypeEnum.AS_SOON_AS_POSSIBLE;
                            }
                            // Non-blank tasks widen the header's start, finish, actual and
                            // baseline dates. Blank tasks are left out.
                            if (task.UniqueID >= 0 && !task.IsNull)
                            {
                                // Clearing IsFirst stops a later task with unique id 0 from
                                // setting the header priority and StartSoon.
                                file.ProjectHeader.IsFirst = false;
                                // A header date whose year is below 1980, such as
                                // DateTime.MinValue with year 1, counts as unset, so the first
                                // non-blank task seeds it.
                                if (file.ProjectHeader.StartDate.Year < 1980)
                                {
                                    file.ProjectHeader.StartDate = task.Start.Date;
                                }
                                // The finish date is seeded in the same way.
                                if (file.ProjectHeader.FinishDate.Year < 1980)
                                {
                                    file.ProjectHeader.FinishDate = task.Finish.Date;
                                }
                                // After seeding, StartDate keeps the earliest task start seen so
                                // far.
                                if (task.Start.Date.Ticks < file.ProjectHeader.StartDate.Ticks)
                                {
                                    file.ProjectHeader.StartDate = task.Start.Date;
                                }
                                // FinishDate keeps the latest task finish seen so far.
                                if (task.Finish.Date.Ticks > file.ProjectHeader.FinishDate.Ticks)
                                {
                                    file.ProjectHeader.FinishDate = task.Finish.Date;
                                }

                                // The actual start takes part only when the task's
                                // ActualStart.IsValid returns true. It is seeded when unset and
                                // then kept at the earliest value.
                                if (task.ActualStart.IsValid())
                                {
                                    // An unset header ActualStart takes this task's actual start
                                    // first.
                                    if (file.ProjectHeader.ActualStart.Year < 1980)
                                    {
                                        file.ProjectHeader.ActualStart = task.ActualStart.Date;
                                    }
                                    // After that, ActualStart keeps the earliest actual start.
                                    if (task.ActualStart.Date.Ticks < file.ProjectHeader.ActualStart.Ticks)
                                    {
                                        file.ProjectHeader.ActualStart = task.ActualStart.Date;
                                    }
                                }

                                // BaselineStart is seeded from the header StartDate, not from a
                                // task baseline. It then follows StartDate down whenever StartDate
                                // moves earlier.
                                if (file.ProjectHeader.BaselineStart.Year < 1980)
                                {
                                    file.ProjectHeader.BaselineStart = file.ProjectHeader.StartDate;
                                }
                                // BaselineStart never stays later than StartDate once this check
                                // has run. If StartDate moves earlier, BaselineStart follows it.
                                if (file.ProjectHeader.StartDate.Ticks < file.ProjectHeader.BaselineStart.Ticks)
                                {
                                    file.ProjectHeader.BaselineStart = file.ProjectHeader.StartDate;
                                }

                                // An earlier valid task baseline start pulls BaselineStart further
                                // down.
                                if (task.BaselineStart.IsValid())
                                {
                                    if (task.BaselineStart.Date.Ticks < file.ProjectHeader.BaselineStart.Ticks)
                                    {
                                        file.ProjectHeader.BaselineStart = task.BaselineStart.Date;
                                    }
                                }

                                // A valid actual finish is seeded when unset and then kept at the
                                // latest value.
                                if (task.ActualFinish.IsValid())
                                {
                                    if (file.ProjectHeader.ActualFinish.Year < 1980)
                                    {
                                        file.ProjectHeader.ActualFinish = task.ActualFinish.Date;
                                    }
                                    // ActualFinish keeps the latest actual finish.
                                    if (task.ActualFinish.Date.Ticks > file.ProjectHeader.ActualFinish.Ticks)
                                    {
                                        file.ProjectHeader.ActualFinish = task.ActualFinish.Date;
                                    }
                                }


                                // BaselineFinish is seeded from FinishDate and raised to it
                                // whenever FinishDate moves later.
                                if (file.ProjectHeader.BaselineFinish.Year < 1980)
                                {
                                    file.ProjectHeader.BaselineFinish = file.ProjectHeader.FinishDate;
                                }
                                // BaselineFinish never stays earlier than FinishDate once this
                                // check has run.
                                if (file.ProjectHeader.FinishDate.Ticks > file.ProjectHeader.BaselineFinish.Ticks)
                                {
                                    file.ProjectHeader.BaselineFinish = file.ProjectHeader.FinishDate;
                                }

                                // A later valid task baseline finish pushes BaselineFinish further
                                // out.
                                if (task.BaselineFinish.IsValid())
                                {
                                    if (task.BaselineFinish.Date.Ticks > file.ProjectHeader.BaselineFinish.Ticks)
                                    {
                                        file.ProjectHeader.BaselineFinish = task.BaselineFinish.Date;
                                    }
                                }
                            }

                        }
                    }
                }
                // The task reader is closed before the tasks are sorted and the links are read on
                // conn.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                if (cmd != null)
                {
                    cmd.Dispose();
                    cmd = null;
                }

                // The tasks are sorted by TaskComparer before the lookup lists are rebuilt, so the
                // backward pass below sees them in sorted order.
                TaskComparer tCompTasks = new TaskComparer();
                file.AllTasks.Sort(tCompTasks);
                // Both lists are rebuilt from scratch. Because the loop runs from the end and adds
                // a key only when it is absent, a duplicate UniqueID or ID keeps the task with the
                // highest index.
                file.TasksUniqueIDs = new SortedList();
                file.TasksIDs = new SortedList();
                // Carries the outline level of the last non-blank task met while walking
                // backwards. Blank tasks before any non-blank one, at the end of the list, get 0.
                int outlineLevel = 0;
                Task t = null;
                int i;
                // The walk is backwards, so a blank task takes the level of the nearest non-blank
                // task after it. For example, with the order A at level 1, a blank, then B at
                // level 2, the blank gets level 2.
                for (i = file.AllTasks.Count - 1; i >= 0; i--)
                {
                    t = (Task)file.AllTasks[i];
                    // The lookup lists include blank tasks as well.
                    if (!file.TasksUniqueIDs.ContainsKey(t.UniqueID))
                    {
                        file.TasksUniqueIDs.Add(t.UniqueID, t);
                    }
                    if (!file.TasksIDs.ContainsKey(t.ID))
                    {
                        file.TasksIDs.Add(t.ID, t);
                    }
                    // Blank tasks are reset so they carry no schedule or summary data. They start
                    // and finish on the header StartDate with zero duration.
                    if (t.IsNull)
                    {
                        t.OutlineLevel = outlineLevel;
                        // Summary, Rollup, HideBar, Critical, Marked and Milestone are all given
                        // the same single false MPPBool object.
                        t.Summary = new MPPBool(file, false);
                        t.Rollup = t.Summary;
                        t.HideBar = t.Summary;
                        t.Critical = t.Summary;
                        t.Marked = t.Summary;
                        t.Milestone = t.Summary;
                        // The zero duration also becomes the baseline duration.
                        t.Duration = new MPPDuration(file, 0, 0);
                        t.BaselineDuration = t.Duration;
                        // The finish, baseline finish, baseline start and start all take the
                        // header StartDate found during the task pass.
                        t.Finish = new MPPDate(file, file.ProjectHeader.StartDate);
                        t.BaselineFinish = t.Finish;
                        t.BaselineStart = t.Finish;
                        t.Start = t.Finish;
                        // The deadline, name, priority, type and cost are cleared. The baseline
                        // cost shares the zero cost.
                        t.Deadline = new MPPDate(file, DateTime.MinValue);
                        t.Name = "";
                        t.Priority = 0;
                        t.Type = new MPPTaskType(file, 0);
                        t.Cost = new MPPCost(file, 0);
                        t.BaselineCost = t.Cost;
                    }
                    else
                    {
                        // A non-blank task updates the level that is handed to the blank tasks
                        // before it.
                        outlineLevel = t.OutlineLevel;
                    }
                }
                // Links are read after the tasks exist, because both ends are looked up by unique
                // id.
                file.RaiseLoadProgressChanged(50);

                // One pass over the link view. Each valid link becomes a predecessor entry on the
                // successor and a successor entry on the predecessor.
                sql = "SELECT * FROM MSP_LINKS_PROJ_READVIEW";
                cmd = new OdbcCommand(sql, conn);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    int linkPredUid = GetInt32(reader, "LINK_PRED_UID");
                    int linkSuccUid = GetInt32(reader, "LINK_SUCC_UID");
                    // Links from a task to itself are skipped.
                    if (linkPredUid != linkSuccUid)
                    {
                        // Both ends must be loaded. Links that touch a task filtered out at 927 or
                        // missing otherwise are dropped.
                        Task pred = file.getTaskByUniqueID(linkPredUid);
                        Task succ = file.getTaskByUniqueID(linkSuccUid);
                        // If either lookup returns null, nothing is added to either task.
                        if (pred != null && succ != null)
                        {
                            // The raw link type is cast straight to RelationEnum for both
                            // relations.
                            int type = GetInt32(reader, "LINK_TYPE");
                            // addPredecessor is called on the successor task with the predecessor.
                            MPPRelation predRel = succ.addPredecessor(pred, file);
                            predRel.Type = (RelationEnum)type;
                            // The lag format is masked with 0x1f to its low five bits. For
                            // example, 0x27 (39) becomes 7.
                            predRel.Duration = new MPPDuration(file, GetInt32(reader, "LINK_LAG"), GetInt32(reader, "LINK_LAG_FMT") & 0x1f);

                            // The mirror entry gets the same type and lag, so both ends of the
                            // link agree.
                            MPPRelation succRel = pred.addSuccessor(succ, file);
                            succRel.Type = (RelationEnum)type;
                            succRel.Duration = new MPPDuration(file, GetInt32(reader, "LINK_LAG"), GetInt32(reader, "LINK_LAG_FMT") & 0x1f);
                        }
                    }
                }
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                if (cmd != null)
                {
                    cmd.Dispose();
                    cmd = null;
                }


                // Assignments come after the tasks and resources, because they link the two by
                // unique id.
                file.RaiseLoadProgressChanged(55);
                // One pass over the assignment view. Each usable row adds a ResourceAssignment to
                // its task and, when the resource is found, to that resource too.
                sql = "SELECT * FROM MSP_ASSIGNMENTS_PROJ_READVIEW";
                cmd = new OdbcCommand(sql, conn);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    int assnUid = GetInt32(reader, "ASSN_UID");
                    // Negative assignment uids are skipped.
                    if (assnUid >= 0)
                    {
                        int taskUid = GetInt32(reader, "TASK_UID");
                        int resUid = GetInt32(reader, "RES_UID");
                        // The task and resource are looked up by their unique ids from the row.
                        task = file.getTaskByUniqueID(taskUid);
                        r = file.getResourceByUniqueID(resUid);
                        // Assignments whose task is not loaded are dropped. A resource that is not
                        // found still leaves an assignment with no resource.
                        if (task != null)
                        {
                            ResourceAssignment ra;
                            // A known resource gets the assignment added on both sides.
                            if (r != null)
                            {
                                // The assignment created by the task is also registered on the
                                // resource.
                                ra = task.addResourceAssignment(r);
                                // The calendar chosen below becomes ra.Calendar. The timephased
                                // pass measures working time with it.
                                r.addResourceAssignment(ra);
                                // Only work resources use the resource's own calendar. Material
                                // resources are timed on the project calendar.
                                if (r.IsWork())
                                {
                                    // Work resources use their own calendar here. That is the
                                    // calendar picked at 479, which may be the project calendar.
                                    calendar = r.ResourceCalendar;
                                }
                                else
                                {
                                    // Material resources use the project calendar.
                                    calendar = file.GetProjectCalendar();
                                }
                            }
                            else
                            {
                                // Without a resource, the assignment is created with no resource
                                // and timed on the project calendar.
                                ra = task.addResourceAssignment();
                                calendar = file.GetProjectCalendar();
                            }

                            // The unique id set here is also the key used in AssignmentsByAssignID
                            // below.
                            ra.AssignmentUniqueID = assnUid;
                            ra.Cost = new MPPCost(file, GetDouble(reader, "ASSN_COST"));
                            ra.ActualCost = new MPPCost(file, GetDouble(reader, "ASSN_ACT_COST"));
                            ra.BaselineCost = new MPPCost(file, GetDouble(reader, "ASSN_BASE_COST"));
                            // ra.Resource is null for assignments without a resource, so these
                            // work values are then tied to no resource.
                            ra.Work = new MPPWork(file, GetDouble(reader, "ASSN_WORK"), ra.Resource);
                            ra.ActualWork = new MPPWork(file, GetDouble(reader, "ASSN_ACT_WORK"), ra.Resource);
                            ra.BaselineWork = new MPPWork(file, GetDouble(reader, "ASSN_BASE_WORK"), ra.Resource);
                            // The assignment start read here becomes resumeDate and the base for
                            // preDur in the timephased pass.
                            ra.Start = new MPPDate(file, GetDateTime(reader, "ASSN_START_DATE"));
                            ra.ActualStart = new MPPDate(file, GetDateTime(reader, "ASSN_ACT_START"));
                            ra.BaselineStart = new MPPDate(file, GetDateTime(reader, "ASSN_BASE_START"));
                            ra.Finish = new MPPDate(file, GetDateTime(reader, "ASSN_FINISH_DATE"));
                            ra.ActualFinish = new MPPDate(file, GetDateTime(reader, "ASSN_ACT_FINISH"));
                            ra.BaselineFinish = new MPPDate(file, GetDateTime(reader, "ASSN_BASE_FINISH"));
                            // ASSN_UNITS holds a fraction that is scaled to a percent. For
                            // example, 0.5 becomes 50.
                            ra.Units = new MPPPercent(file, GetDecimal(reader, "ASSN_UNITS") * 100);
                            // The percent is divided back to a fraction for the peak units. For
                            // example, 50 gives 0.5.
                            ra.AssignmentPeakUnits = ra.Units.Percent / 100;
                            // resumeDate starts at DateTime.MinValue. It is set to the assignment
                            // start only for assignments that have timephased rows.
                            ra.resumeDate = DateTime.MinValue;
                            // The calendar chosen above: the resource's calendar for work
                            // resources, the project calendar otherwise.
                            ra.Calendar = calendar;
                            ra.Created = new MPPDate(file, GetDateTime(reader, "ASSN_CREATION_DATE"));
                            // The work contour is built from the raw code.
                            ra.WorkContour = new MPPWorkContour(file, GetInt32(reader, "ASSN_WORK_CONTOUR"));
                            // The first assignment with a given uid wins. The timephased pass
                            // finds assignments only through this index.
                            if (!file.AssignmentsByAssignID.ContainsKey(assnUid))
                            {
                                file.AssignmentsByAssignID.Add(assnUid, ra);
                            }
                        }
                    }
                }
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                if (cmd != null)
                {
                    cmd.Dispose();
                    cmd = null;
                }

                // Holds each bucket's value after dividing by 1000.
                double lUnitMatVal = 0.0;
                // Timephased rows are read last, because they need the assignments indexed above.
                file.RaiseLoadProgressChanged(57);
                // Only rows with field id 1 and category 3 are read.
                sql = "SELECT * FROM MSP_TIMEPHASED_DATA_PROJ_READVIEW " +
                    " where (TD_FIELD_ID = 1 AND TD_CATEGORY = 3)"; // TD_CATEGORY = 3| REMAINING // see: MSP_TIMEPHASED_DATA_PROJ > TD_CATEGORY to reference
                cmd = new OdbcCommand(sql, conn);
                reader = cmd.ExecuteReader();
                // Each row spans TD_START to TD_FINISH and holds up to seven bucket values,
                // TD_VALUE1 to TD_VALUE7.
                while (reader.Read())
                {
                    // TD_REF_UID is the assignment uid used as the key of AssignmentsByAssignID.
                    int assnUid = GetInt32(reader, "TD_REF_UID");
                    if (assnUid >= 0)
                    {
                        // Rows are used only when the assignment is found and has both a resource
                        // and a task.
                        ResourceAssignment ra = (ResourceAssignment)file.AssignmentsByAssignID[assnUid];
                        // Unassigned assignments, which have no resource, get no timephased
                        // entries.
                        if (ra != null && ra.Resource != null && ra.Task != null)
                        {
                            // The assignment start is converted from MPPDate to DateTime and
                            // becomes its resume date.
                            ra.resumeDate = (DateTime)ra.Start;

                            // TD_UNITS is the bucket size code that AddUnit uses to step from one
                            // bucket start to the next.
                            int unitVal = GetInt32(reader, "TD_UNITS");
                            // begin and end bound this row. st walks from begin towards end, one
                            // bucket at a time.
                            DateTime begin = GetDateTime(reader, "TD_START");
                            DateTime end = GetDateTime(reader, "TD_FINISH");
                            int index;
                            // st marks the start of the current bucket.
                            DateTime st = begin;
                            int totalDur;
                            int preDur;
                            double resultVal;
                            // At most seven buckets are read, matching TD_VALUE1 to TD_VALUE7.
                            for (index = 1; index < 8; index++)
                            {
                                // The loop stops early once st reaches end, so a shorter span uses
                                // fewer columns.
                                if (st == end)
                                {
                                    break;
                                }
                                // ft is the end of the current bucket, one unit of size unitVal
                                // after st.
                                DateTime ft = AddUnit(unitVal, st);
                                // The last bucket is clipped at end, so it can be shorter than a
                                // full unit.
                                if (ft > end)
                                {
                                    ft = end;
                                }

                                // The bucket column is chosen by index, for example "TD_VALUE3",
                                // and its value is divided by 1000. For example, 480000 becomes
                                // 480.
                                lUnitMatVal = (double)GetDouble(reader, "TD_VALUE" + index) / (double)1000;
                                // Working time in the bucket, from ra.Calendar, is multiplied by
                                // 60 and truncated to int. For example, 8.0 becomes 480.
                                totalDur = (int)(ra.Calendar.GetIntervalDuration(st, ft) * 60.0);
                                // A bucket with no working time adds no entry, but st still
                                // moves forward to the next bucket.
                                if (totalDur != 0)
                                {
                                    // The value per unit of working time: for example, 480 over
                                    // 480 gives 1.0.
                                    resultVal = (lUnitMatVal / totalDur);
                                    // Zero-value buckets add no entry.
                                    if (resultVal != 0)
                                    {
                                        // preDur is the working time from the assignment start to
                                        // this bucket's start, scaled by 60 in the same way.
                                        preDur = (int)(ra.Calendar.GetIntervalDuration((DateTime)ra.Start, st) * 60.0);
                                        // totalDur becomes the offset of the bucket end from the
                                        // assignment start. For example, a preDur of 960 plus a
                                        // bucket of 480 gives 1440.
                                        totalDur += preDur;
                                        // The entry records the end offset, the value truncated to
                                        // int, the start offset and the rate. The calendar is the
                                        // resource's own calendar when it has one, else
                                        // ra.Calendar.
                                        TPD tpd = new TPD(totalDur, (int)lUnitMatVal, preDur, 0, resultVal, false, ra.Resource.ResourceCalendar != null ? ra.Resource.ResourceCalendar : ra.Calendar, ra, ra.Resource);
                                        // The entries are appended in bucket order within each
                                        // row.
                                        ra.TPDList.Add(tpd);
                                    }
                                }
                                // Moving to the next bucket happens even when this bucket added
                                // nothing.
                                st = ft;
                            }
                        }
                    }
                }

                // The subprojects are linked next. This block has its own try, so any failure here
                // is swallowed and loading goes on.
                file.RaiseLoadProgressChanged(60);
                // The empty catch below also covers an empty AllTasks, where index 0 would throw.
                try
                {
                    // Nothing is done unless file holds subproject info.
                    if (file.SubProjectsInfo.Count > 0)
                    {
                        // The task at index 0 with unique id 0 is renamed to the project title
                        // when subprojects exist.
                        if (((Task)file.AllTasks[0]).UniqueID == 0)
                        {
                            ((Task)file.AllTasks[0]).Name = file.ProjectHeader.ProjectTab;
                        }
                        // Holds each SubprojectInfo as the loop casts it.
                        SubprojectInfo subProjInfo = null;
                        // Every task is compared with every SubprojectInfo, so the work grows as
                        // tasks times subprojects.
                        for (int idx = 0; idx < file.AllTasks.Count; idx++)
                        {
                            task = (Task)file.AllTasks[idx];
                            // The values are cast to SubprojectInfo. The cast would throw for
                            // other types, and the empty catch would swallow that.
                            foreach (object obj in file.SubProjectsInfo.Values)
                            {
                                subProjInfo = (SubprojectInfo)obj;

                                // The match is on the task unique id.
                                if (subProjInfo.TaskUniqueId == task.UniqueID)
                                {
                                    // A matched task is marked as a subproject that is not loaded
                                    // yet.
                                    task.IsSubproject = true;
                                    task.IsSubprojectLoaded = false;
                                    // The task takes its subproject file from the local path and
                                    // keeps a reference to the info object.
                                    task.SubprojectFile = subProjInfo.SubProjectLocalPath;
                                    task.SubPrjInfo = subProjInfo;
                                }
                            }
                        }
                    }
                }
                catch { }
                // The tasks are sorted and indexed again after the link, assignment and subproject
                // stages.
                file.RaiseLoadProgressChanged(65);

                // Sorting again with the same comparer keeps the order that the lookup lists and
                // blank-task levels depend on.
                file.AllTasks.Sort(tCompTasks);
                // Both lookup lists are rebuilt. Duplicates keep the task with the highest index,
                // as in the first pass.
                file.TasksUniqueIDs = new SortedList();
                file.TasksIDs = new SortedList();
                // outlineLevel is not reset before this loop, so it starts from the level the
                // first pass ended on.
                for (i = file.AllTasks.Count - 1; i >= 0; i--)
                {
                    t = (Task)file.AllTasks[i];
                    // Total slack is recomputed for non-blank tasks, after links have filled
                    // Successors.
                    if (!t.IsNull)
                    {
                        // A null or empty Successors list counts as no successors.
                        bool noSuccessors = t.Successors == null || t.Successors.Count == 0;
                        // A task with no successors and positive FreeSlack takes FreeSlack.
                        // Otherwise it takes the smaller of StartSlack and FinishSlack, and a tie
                        // gives FinishSlack; with both set to zero at load, that is FinishSlack.
                        t.TotalSlack = noSuccessors && t.FreeSlack.Duration > 0 ? t.FreeSlack : t.StartSlack.Duration < t.FinishSlack.Duration ? t.StartSlack : t.FinishSlack;
                    }
                    // The index lists are filled in the same backward order as before.
                    if (!file.TasksUniqueIDs.ContainsKey(t.UniqueID))
                    {
                        file.TasksUniqueIDs.Add(t.UniqueID, t);
                    }
                    if (!file.TasksIDs.ContainsKey(t.ID))
                    {
                        file.TasksIDs.Add(t.ID, t);
                    }
                    // Blank tasks are reset again. Unlike the first pass, Milestone is left as it
                    // was and Marked gets its own new MPPBool.
                    if (t.IsNull)
                    {
                        t.OutlineLevel = outlineLevel;
                        t.Summary = new MPPBool(file, false);
                        t.Rollup = t.Summary;
                        t.HideBar = t.Summary;
                        t.Critical = t.Summary;
                        // As in the first pass, blank tasks get zero duration and dates on the
                        // header StartDate.
                        t.Duration = new MPPDuration(file, 0, 0);
                        t.BaselineDuration = t.Duration;
                        t.Finish = new MPPDate(file, file.ProjectHeader.StartDate);
                        t.BaselineFinish = t.Finish;
                        t.BaselineStart = t.Finish;
                        t.Start = t.Finish;
                        t.Deadline = new MPPDate(file, DateTime.MinValue);
                        t.Name = "";
                        t.Priority = 0;
                        t.Type = new MPPTaskType(file, 0);
                        t.Cost = new MPPCost(file, 0);
                        t.BaselineCost = t.Cost;
                        // Marked is given a separate false MPPBool instead of sharing the Summary
                        // object.
                        t.Marked = new MPPBool(file, false);
                    }
                    else
                    {
                        // A non-blank task hands its level to the blank tasks before it.
                        outlineLevel = t.OutlineLevel;

                        // Holds the units label for one resource and is overwritten for each
                        // assignment.
                        string lResourceNames = "";

                        // :NOTE: easy way to populate ResourceNames property
                        foreach (ResourceAssignment lResourceAssignment in t.ResourceAssignments)
                        {
                            // Assignments without a resource add nothing to the name, initials or
                            // group lists.
                            if (lResourceAssignment.Resource != null)
                            {
                                // Work resources at 100 percent get an empty label; at other units
                                // they get Units.ToString(). Material resources get the units as a
                                // fraction, a space and the material label. For example, 300
                                // percent with an empty MaterialLabel gives "3 ".
                                lResourceNames = lResourceAssignment.Resource.IsWork() ?
                                    lResourceAssignment.Units.Percent == 100 ? "" : lResourceAssignment.Units.ToString()
                                    : (lResourceAssignment.Units.Percent / 100).ToString() + " " + lResourceAssignment.Resource.MaterialLabel;
                                // The resource name is the key and the units label is its value.
                                // Initials and group are added as keys with empty values.
                                t.ResourceNames.Add(lResourceAssignment.Resource.Name, lResourceNames);
                                t.ResourceInitials.Add(lResourceAssignment.Resource.Initials, "");
                                t.ResourceGroup.Add(lResourceAssignment.Resource.Group, "");
                            }
                        }
                    }
                }


                // With the project summary task shown, the task with unique id 0 at index 0 takes
                // the project title.
                if (file.ProjectHeader.ShowProjectSummaryTask)
                {
                    // Index 0 is read without a count check. An empty AllTasks throws, and the
                    // outer catch then rewraps the error.
                    if (((Task)file.AllTasks[0]).UniqueID == 0)
                    {
                        task = (Task)file.AllTasks[0];
                        task.Name = file.ProjectHeader.ProjectTab;
                    }
                }
            }
            catch (Exception tEx)
            {
                // The original exception is replaced by a new Exception that carries only the
                // prefixed message.
                throw new Exception("MSP Central Process: " + tEx.Message);
            }
            finally
            {
                // The outer reader and command are closed whether loading finished or failed.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                if (cmd != null)
                {
                    cmd.Dispose();
                    cmd = null;
                }

                // Each connection is closed and disposed only if it is still open.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                    conn.Dispose();
                    conn = null;
                }
                // conn1 gets the same check as conn.
                if (conn1.State == ConnectionState.Open)
                {
                    conn1.Close();
                    conn1.Dispose();
                    conn1 = null;
                }

                // Both sessions registered at the start are released here with the same ids and
                // project name, including after a failure.
                GetProjectsAccessCompleted(0, lSPID_Meat, mConnectedProject.Name);
                GetProjectsAccessCompleted(0, lSPID_Meat1, mConnectedProject.Name);

                // The last progress reports and reprocessTaskData run inside finally, so they also
                // run after an exception, on a partly loaded file. If reprocessTaskData throws,
                // its exception replaces the wrapped one.
                file.RaiseLoadProgressChanged(70);
                // reprocessTaskData runs after both connections are closed and both sessions are
                // released.
                reprocessTaskData(file);
                file.RaiseLoadProgressChanged(75);
            }
        }
    }
}
