/*
 * Builds an in-memory MPPFile from one project read out of the server's working store. It copies
 * project options, resources, tasks, custom field values, links and assignments from the
 * ProjectDataSet tables into the file's objects. Resource and task rows first become objects
 * recorded in resourceHash and taskHash under their GUIDs. The later custom-field, dependency and
 * assignment passes reach their targets only through these two maps, so they must run after the
 * objects exist. Task dates roll up into the project header as tasks are read; tasks are then
 * sorted, indexed and normalised, and reprocessTaskData runs last.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using EltaVo.PSIProject;
using System.Data;
using Task = Velvario.MPPPCL.Mpp.Task;
using MPPFile = Velvario.MPPPCL.Mpp.MPPFile;
using Resource = Velvario.MPPPCL.Mpp.Resource;
using MPXCalendar = Velvario.MPPPCL.Mpp.MPXCalendar;
using MPPDuration = Velvario.MPPPCL.Mpp.MPPDuration;
using MPPNumber = Velvario.MPPPCL.Mpp.MPPNumber;
using MPPUtility = Velvario.MPPPCL.Mpp.MPPUtility;
using MPXRate = Velvario.MPPPCL.Mpp.MPXRate;
using MPPCost = Velvario.MPPPCL.Mpp.MPPCost;
using ArrayList = Velvario.MPPPCL.Support.Collections.ArrayList;
using TaskComparer = Velvario.MPPPCL.Mpp.TaskComparer;
using SortedList = Velvario.MPPPCL.Support.Collections.SortedList;
using MPPFields = Velvario.MPPPCL.Mpp.MPPFields;
using DateTime = System.DateTime;
using MPPDate = Velvario.MPPPCL.Mpp.MPPDate;
using MPPRate = Velvario.MPPPCL.Mpp.MPPRate;
using MPPPercent = Velvario.MPPPCL.Mpp.MPPPercent;
using MPPBool = Velvario.MPPPCL.Mpp.MPPBool;
using MPPResourceType = Velvario.MPPPCL.Mpp.MPPResourceType;
using MPPWork = Velvario.MPPPCL.Mpp.MPPWork;
using MPPWorkgroup = Velvario.MPPPCL.Mpp.MPPWorkgroup;
using MPPAccrueAt = Velvario.MPPPCL.Mpp.MPPAccrueAt;
using MPPCostRateTable = Velvario.MPPPCL.Mpp.MPPCostRateTable;
using MPPConstraintType = Velvario.MPPPCL.Mpp.MPPConstraintType;
using MPPEarnedValueMethod = Velvario.MPPPCL.Mpp.MPPEarnedValueMethod;
using MPPTaskType = Velvario.MPPPCL.Mpp.MPPTaskType;
using SubprojectInfo = Velvario.MPPPCL.Mpp.SubprojectInfo;
using Guid = System.Guid;
using MPPBookingType = Velvario.MPPPCL.Mpp.MPPBookingType;
using MPPRelationList = Velvario.MPPPCL.Mpp.MPPRelationList;
using MPPWorkContour = Velvario.MPPPCL.Mpp.MPPWorkContour;
using MPPRelation = Velvario.MPPPCL.Mpp.MPPRelation;

namespace EltaVo
{
	public partial class MPPCentral
	{
		#region Process 2007

		/// <summary>
		/// Fills the given file from the project stored under _ProjectID in Projects. It reads the
		/// dataset once, then walks its tables in a fixed order: project row, resources, resource
		/// custom fields, tasks, task custom fields, dependencies and assignments. The values
		/// passed to RaiseLoadProgressChanged rise from 1 to 75 across these steps, and the method
		/// ends at 75.
		/// </summary>
		private void Process2007(MPPFile file, int _ProjectID)
		{
			Resource resource;
			Task task;
			MPXCalendar cal;
			DataRow dr;
			// Looked up by resource UniqueID while resources are read. A hit gives that resource
			// the stored calendar instead of the shared project calendar and marks it as a
			// subproject resource.
			ArrayList resourceCalendars = new ArrayList(); // List of MPXCalendars for subproject resources
			// Maps each TASK_UID GUID to the Task object created from its row. Task custom fields,
			// dependencies and assignments name tasks only by these GUIDs, so every task must be
			// added here before those passes run.
			SortedList taskHash = new SortedList();
			// Maps each RES_UID GUID to its Resource. It is filled by the resource loop and read
			// by the resource custom field pass and the assignment pass.
			SortedList resourceHash = new SortedList();
			file.RaiseLoadProgressChanged(1);
            // Projects is indexed by the numeric id passed in, and the entry must be a Project for
            // the cast to succeed. The server read below uses the project's UID rather than
            // _ProjectID.
            Project proj = (Project)Projects[_ProjectID];
            // Everything below reads from this single dataset, taken from
            // DataStoreEnum.WorkingStore. Each table of ds is visited once in the order of the
            // sections that follow.
            ProjectDataSet ds = WSProject.ReadProject(proj.UID, DataStoreEnum.WorkingStore);

			file.RaiseLoadProgressChanged(5);
			file.Options = new Velvario.MPPPCL.Mpp.Options(new byte[0]); // new byte[0] indicates 2007

			// Project-level settings come from the first row of the Project table only. They are
			// applied before resources and tasks because later steps read them; for example, each
			// resource's Project field copies the ProjectTab set here.
			dr = ds.Project[0];
			if(dr != null)
			{
				file.ProjectHeader.ProjectTab = GetText(dr, "PROJ_PROP_TITLE");
				file.ProjectHeader.Calendar = GetText(dr, "CAL_NAME");
				file.ProjectHeader.DateCreated = GetDateTime(dr, "CREATED_DATE");
				file.ProjectHeader.DateLastUpdated = GetDateTime(dr, "PROJ_LAST_SAVED");
				file.ProjectHeader.DateStatus = GetDateTime(dr, "PROJ_INFO_STATUS_DATE");
				file.ProjectHeader.WeekStartDay = GetInt32(dr, "PROJ_OPT_WEEK_START_DAY");
				file.ProjectHeader.FiscalYear = GetInt32(dr, "PROJ_OPT_FY_START_MONTH");
				
				Velvario.MPPPCL.Mpp.DateTimeSettings dateTimeSettings = file.DateTimeSettings;
				dateTimeSettings.setDefaultStartTime = GetDateTime(dr, "PROJ_OPT_DEF_START_TIME");
				dateTimeSettings.setDefaultEndTime = GetDateTime(dr, "PROJ_OPT_DEF_FINISH_TIME");
				
				Velvario.MPPPCL.Mpp.DefaultSettings defaultSettings = file.DefaultSettings;
				// PROJ_OPT_DUR_ENTRY_FMT is a numeric format code that MPPUtility.getDurationUnits
				// turns into duration units. The same code is converted again further down for the
				// schedule options.
				defaultSettings.setDefaultDurationUnits = MPPUtility.getDurationUnits(GetInt32(dr, "PROJ_OPT_DUR_ENTRY_FMT"));
				// Minutes from the server become hours. For example, 480 minutes per day gives 480
				// / 60.0f = 8 hours, and 2400 minutes per week gives 40. Dividing by a float
				// literal keeps fractions, so 450 minutes gives 7.5 rather than 7.
				defaultSettings.setDefaultHoursInDay = GetInt32(dr, "PROJ_OPT_MINUTES_PER_DAY") / 60.0f;
				defaultSettings.setDefaultHoursInWeek = GetInt32(dr, "PROJ_OPT_MINUTES_PER_WEEK") / 60.0f;
				// The decimal rates are widened to double for MPXRate. Both default rates pass the
				// same second argument, 1.
				defaultSettings.setDefaultOvertimeRate = new MPXRate((double)(double)GetDecimal(dr, "PROJ_OPT_DEF_OVT_RATE"), 1);
				defaultSettings.setDefaultStandardRate = new MPXRate((double)(double)GetDecimal(dr, "PROJ_OPT_DEF_STD_RATE"), 1);
				// Here the work entry format is stored as the raw integer. The schedule options
				// further down convert the same column to units through getDurationUnits.
				defaultSettings.setDefaultWorkUnits = GetInt32(dr, "PROJ_OPT_WORK_ENTRY_FMT");
				defaultSettings.setSplitInProgressTasks = GetBool(dr, "PROJ_OPT_SPLIT_IN_PROGRESS");
				defaultSettings.setUpdatingTaskStatusUpdatesResourceStatus = GetBool(dr, "PROJ_OPT_TASK_UPDATES_RES");

				Velvario.MPPPCL.Mpp.CurrencySettings currencySettings = file.CurrencySettings;
				currencySettings.CurrencyDigits = GetInt32(dr, "PROJ_OPT_CURRENCY_DIGITS");
				currencySettings.CurrencySymbol = GetText(dr, "PROJ_OPT_CURRENCY_SYMBOL");
				currencySettings.SymbolPosition = GetInt32(dr, "PROJ_OPT_CURRENCY_POSITION");
				// Runs only after the digits, symbol and position have all been assigned, so the
				// file's currency format is derived from all three values read above.
				file.UpdateCurrencyFormat();
				
				file.Options.Schedule.DurationTypeUnits = MPPUtility.getDurationUnits(GetInt32(dr, "PROJ_OPT_DUR_ENTRY_FMT"));
				file.Options.Schedule.WorkTypeUnits = MPPUtility.getDurationUnits(GetInt32(dr, "PROJ_OPT_WORK_ENTRY_FMT"));
			}

			file.RaiseLoadProgressChanged(20);

			// Creates one Resource per ProjectResource row. RES_ID supplies both UniqueID and ID,
			// so inside the file the resource is identified by that number. The GUID survives only
			// as the resourceHash key.
			foreach (ProjectDataSet.ProjectResourceRow resRow in ds.ProjectResource)
			{
				// The Get* helpers read columns by name from dr, so dr is pointed at the current
				// row before any field is read.
				dr = resRow;
				resource = file.addResource();
				// The resource is registered under its RES_UID before any field is set. Later
				// lookups therefore return this same object being filled here.
				resourceHash.Add(resRow.RES_UID, resource);
				resource.UniqueID = resRow.RES_ID;
				resource.ID = resRow.RES_ID;
				resource.IsNull = false;
				// cal is reset on every row so a calendar chosen for an earlier resource is never
				// carried into this one.
				cal = null;
				bool isSubprojectResource = false;
				if (resourceCalendars.Contains(resource.UniqueID))
				{
					cal = (MPXCalendar)resourceCalendars[resource.UniqueID];
					isSubprojectResource = true;
				}
				else
				{
					// The usual case: the resource uses the file's project calendar.
					cal = file.GetProjectCalendar();
				}

				// Fields the dataset supplies are read from RES_* and RB_* columns. Every other
				// property gets a fixed empty value: DateTime.MinValue dates, zero numbers and
				// costs, false flags or empty strings. No property of the resource is left at
				// whatever addResource produced.
				resource.AccrueAt = new MPPAccrueAt(file, GetInt32(dr, "RES_ACCRUE_AT"));
				resource.ActualCost = new MPPCost(file, GetDouble(dr, "RES_ACT_COST"));
				resource.ActualFinish = new MPPDate(file, DateTime.MinValue);
				resource.ActualOvertimeCost = new MPPCost(file, GetDouble(dr, "RES_ACT_OVT_COST"));
				// Work values for a resource are built with the resource itself as the third
				// argument. Task work values later in the method use the two-argument form.
				resource.ActualOvertimeWork = new MPPWork(file, GetDouble(dr, "RES_ACT_OVT_WORK"), resource);
				resource.ActualStart = new MPPDate(file, DateTime.MinValue);
				resource.ActualWork = new MPPWork(file, GetDouble(dr, "RES_ACT_WORK"), resource);
				resource.ACWP = new MPPCost(file, GetDouble(dr, "RES_ACWP"));
				resource.AssignmentDelay = new MPPDuration(file, 0, -1);
				resource.Assignment = new MPPBool(file, false);
				resource.AssignmentFinish = new MPPDate(file, GetDateTime(dr, "RES_ASSN_FINISH"));
				resource.AssignmentStart = new MPPDate(file, GetDateTime(dr, "RES_ASSN_START"));
				resource.AssignmentUnits = new MPPPercent(file, 0);
				resource.AvailableFrom = new MPPDate(file, GetDateTime(dr, "RES_AVAIL_FROM"));
				resource.AvailableTo = new MPPDate(file, GetDateTime(dr, "RES_AVAIL_TO"));
				// The base calendar name comes from whichever calendar was chosen above. In the
				// common case that is the project calendar's base name.
				resource.BaseCalendar = cal.BaseCalendarName;
				resource.BaselineCost = new MPPCost(file, GetDouble(dr, "RB_BASE_COST"));
				resource.BaselineFinish = new MPPDate(file, DateTime.MinValue);
				resource.BaselineStart = new MPPDate(file, DateTime.MinValue);
				resource.BaselineWork = new MPPWork(file, GetDouble(dr, "RB_BASE_WORK"), resource);
				resource.BCWP = new MPPCost(file, GetDouble(dr, "RES_BCWP"));
				resource.BCWS = new MPPCost(file, GetDouble(dr, "RES_BCWS"));
				resource.BookingType = new MPPBookingType(file, GetInt32(dr, "RES_BOOKING_TYPE"));
				resource.CanLevel = new MPPBool(file, GetBool(dr, "RES_CAN_LEVEL"));
				resource.Code = GetText(dr, "RES_CODE");
				resource.Confirmed = new MPPBool(file, false);
				resource.Cost = new MPPCost(file, GetDouble(dr, "RES_COST"));
				resource.CostPerUse = new MPPCost(file, GetDouble(dr, "RES_COST_PER_USE"));
				resource.CostRateTable = new MPPCostRateTable(file, Velvario.MPPPCL.Mpp.MPPCostRateTableEnum.CostRateTableA);
				// The ten custom cost slots start at zero. A ProjectResourceCustomFields row for
				// the same resource may later set a field by its ID in the custom field pass that
				// follows this loop.
				resource.Cost1 = new MPPCost(file, 0M);
				resource.Cost2 = new MPPCost(file, 0M);
				resource.Cost3 = new MPPCost(file, 0M);
				resource.Cost4 = new MPPCost(file, 0M);
				resource.Cost5 = new MPPCost(file, 0M);
				resource.Cost6 = new MPPCost(file, 0M);
				resource.Cost7 = new MPPCost(file, 0M);
				resource.Cost8 = new MPPCost(file, 0M);
				resource.Cost9 = new MPPCost(file, 0M);
				resource.Cost10 = new MPPCost(file, 0M);
				resource.CV = new MPPCost(file, GetDouble(dr, "RES_CV"));
				resource.Date1 = new MPPDate(file, DateTime.MinValue);
				resource.Date2 = new MPPDate(file, DateTime.MinValue);
				resource.Date3 = new MPPDate(file, DateTime.MinValue);
				resource.Date4 = new MPPDate(file, DateTime.MinValue);
				resource.Date5 = new MPPDate(file, DateTime.MinValue);
				resource.Date6 = new MPPDate(file, DateTime.MinValue);
				resource.Date7 = new MPPDate(file, DateTime.MinValue);
				resource.Date8 = new MPPDate(file, DateTime.MinValue);
				resource.Date9 = new MPPDate(file, DateTime.MinValue);
				resource.Date10 = new MPPDate(file, DateTime.MinValue);
				resource.Duration1 = new MPPDuration(file, 0, -1);
				resource.Duration2 = new MPPDuration(file, 0, -1);
				resource.Duration3 = new MPPDuration(file, 0, -1);
				resource.Duration4 = new MPPDuration(file, 0, -1);
				resource.Duration5 = new MPPDuration(file, 0, -1);
				resource.Duration6 = new MPPDuration(file, 0, -1);
				resource.Duration7 = new MPPDuration(file, 0, -1);
				resource.Duration8 = new MPPDuration(file, 0, -1);
				resource.Duration9 = new MPPDuration(file, 0, -1);
				resource.Duration10 = new MPPDuration(file, 0, -1);
				resource.EmailAddress = "";
				resource.EnterpriseBaseCalendar = new MPPBool(file, false);
				resource.EnterpriseCost1 = new MPPCost(file, 0);
				resource.EnterpriseCost2 = new MPPCost(file, 0);
				resource.EnterpriseCost3 = new MPPCost(file, 0);
				resource.EnterpriseCost4 = new MPPCost(file, 0);
				resource.EnterpriseCost5 = new MPPCost(file, 0);
				resource.EnterpriseCost6 = new MPPCost(file, 0);
				resource.EnterpriseCost7 = new MPPCost(file, 0);
				resource.EnterpriseCost8 = new MPPCost(file, 0);
				resource.EnterpriseCost9 = new MPPCost(file, 0);
				resource.EnterpriseCost10 = new MPPCost(file, 0);
				resource.EnterpriseDate1 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate2 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate3 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate4 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate5 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate6 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate7 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate8 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate9 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate10 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate11 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate12 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate13 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate14 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate15 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate16 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate17 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate18 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate19 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate20 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate21 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate22 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate23 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate24 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate25 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate26 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate27 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate28 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate29 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDate30 = new MPPDate(file, DateTime.MinValue);
				resource.EnterpriseDuration1 = new MPPDuration(file, 0, -1);
				resource.EnterpriseDuration2 = new MPPDuration(file, 0, -1);
				resource.EnterpriseDuration3 = new MPPDuration(file, 0, -1);
				resource.EnterpriseDuration4 = new MPPDuration(file, 0, -1);
				resource.EnterpriseDuration5 = new MPPDuration(file, 0, -1);
				resource.EnterpriseDuration6 = new MPPDuration(file, 0, -1);
				resource.EnterpriseDuration7 = new MPPDuration(file, 0, -1);
				resource.EnterpriseDuration8 = new MPPDuration(file, 0, -1);
				resource.EnterpriseDuration9 = new MPPDuration(file, 0, -1);
				resource.EnterpriseDuration10 = new MPPDuration(file, 0, -1);
				resource.EnterpriseFlag1 = new MPPBool(file, false);
				resource.EnterpriseFlag2 = new MPPBool(file, false);
				resource.EnterpriseFlag3 = new MPPBool(file, false);
				resource.EnterpriseFlag4 = new MPPBool(file, false);
				resource.EnterpriseFlag5 = new MPPBool(file, false);
				resource.EnterpriseFlag6 = new MPPBool(file, false);
				resource.EnterpriseFlag7 = new MPPBool(file, false);
				resource.EnterpriseFlag8 = new MPPBool(file, false);
				resource.EnterpriseFlag9 = new MPPBool(file, false);
				resource.EnterpriseFlag10 = new MPPBool(file, false);
				resource.EnterpriseFlag11 = new MPPBool(file, false);
				resource.EnterpriseFlag12 = new MPPBool(file, false);
				resource.EnterpriseFlag13 = new MPPBool(file, false);
				resource.EnterpriseFlag14 = new MPPBool(file, false);
				resource.EnterpriseFlag15 = new MPPBool(file, false);
				resource.EnterpriseFlag16 = new MPPBool(file, false);
				resource.EnterpriseFlag17 = new MPPBool(file, false);
				resource.EnterpriseFlag18 = new MPPBool(file, false);
				resource.EnterpriseFlag19 = new MPPBool(file, false);
				resource.EnterpriseFlag20 = new MPPBool(file, false);
				resource.EnterpriseNumber1 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber2 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber3 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber4 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber5 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber6 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber7 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber8 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber9 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber10 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber11 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber12 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber13 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber14 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber15 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber16 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber17 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber18 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber19 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber20 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber21 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber22 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber23 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber24 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber25 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber26 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber27 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber28 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber29 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber30 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber31 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber32 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber33 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber34 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber35 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber36 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber37 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber38 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber39 = new MPPNumber(file, 0M);
				resource.EnterpriseNumber40 = new MPPNumber(file, 0M);
				resource.EnterpriseRequiredValues = new MPPBool(file, false);
				resource.EnterpriseResourceOutlineCode1 = "";
				resource.EnterpriseResourceOutlineCode2 = "";
				resource.EnterpriseResourceOutlineCode3 = "";
				resource.EnterpriseResourceOutlineCode4 = "";
				resource.EnterpriseResourceOutlineCode5 = "";
				resource.EnterpriseResourceOutlineCode6 = "";
				resource.EnterpriseResourceOutlineCode7 = "";
				resource.EnterpriseResourceOutlineCode8 = "";
				resource.EnterpriseResourceOutlineCode9 = "";
				resource.EnterpriseResourceOutlineCode10 = "";
				resource.EnterpriseResourceOutlineCode11 = "";
				resource.EnterpriseResourceOutlineCode12 = "";
				resource.EnterpriseResourceOutlineCode13 = "";
				resource.EnterpriseResourceOutlineCode14 = "";
				resource.EnterpriseResourceOutlineCode15 = "";
				resource.EnterpriseResourceOutlineCode16 = "";
				resource.EnterpriseResourceOutlineCode17 = "";
				resource.EnterpriseResourceOutlineCode18 = "";
				resource.EnterpriseResourceOutlineCode19 = "";
				resource.EnterpriseResourceOutlineCode20 = "";
				resource.EnterpriseResourceOutlineCode21 = "";
				resource.EnterpriseResourceOutlineCode22 = "";
				resource.EnterpriseResourceOutlineCode23 = "";
				resource.EnterpriseResourceOutlineCode24 = "";
				resource.EnterpriseResourceOutlineCode25 = "";
				resource.EnterpriseResourceOutlineCode26 = "";
				resource.EnterpriseResourceOutlineCode27 = "";
				resource.EnterpriseResourceOutlineCode28 = "";
				resource.EnterpriseResourceOutlineCode29 = "";
				resource.EnterpriseTeamMember = new MPPBool(file, false);
				resource.EnterpriseText1 = "";
				resource.EnterpriseText2 = "";
				resource.EnterpriseText3 = "";
				resource.EnterpriseText4 = "";
				resource.EnterpriseText5 = "";
				resource.EnterpriseText6 = "";
				resource.EnterpriseText7 = "";
				resource.EnterpriseText8 = "";
				resource.EnterpriseText9 = "";
				resource.EnterpriseText10 = "";
				resource.EnterpriseText11 = "";
				resource.EnterpriseText12 = "";
				resource.EnterpriseText13 = "";
				resource.EnterpriseText14 = "";
				resource.EnterpriseText15 = "";
				resource.EnterpriseText16 = "";
				resource.EnterpriseText17 = "";
				resource.EnterpriseText18 = "";
				resource.EnterpriseText19 = "";
				resource.EnterpriseText20 = "";
				resource.EnterpriseText21 = "";
				resource.EnterpriseText22 = "";
				resource.EnterpriseText23 = "";
				resource.EnterpriseText24 = "";
				resource.EnterpriseText25 = "";
				resource.EnterpriseText26 = "";
				resource.EnterpriseText27 = "";
				resource.EnterpriseText28 = "";
				resource.EnterpriseText29 = "";
				resource.EnterpriseText30 = "";
				resource.EnterpriseText31 = "";
				resource.EnterpriseText32 = "";
				resource.EnterpriseText33 = "";
				resource.EnterpriseText34 = "";
				resource.EnterpriseText35 = "";
				resource.EnterpriseText36 = "";
				resource.EnterpriseText37 = "";
				resource.EnterpriseText38 = "";
				resource.EnterpriseText39 = "";
				resource.EnterpriseText40 = "";
				resource.EnterpriseUniqueID = 0;
				resource.Finish = new MPPDate(file, DateTime.MinValue);
				resource.Finish1 = new MPPDate(file, DateTime.MinValue);
				resource.Finish2 = new MPPDate(file, DateTime.MinValue);
				resource.Finish3 = new MPPDate(file, DateTime.MinValue);
				resource.Finish4 = new MPPDate(file, DateTime.MinValue);
				resource.Finish5 = new MPPDate(file, DateTime.MinValue);
				resource.Finish6 = new MPPDate(file, DateTime.MinValue);
				resource.Finish7 = new MPPDate(file, DateTime.MinValue);
				resource.Finish8 = new MPPDate(file, DateTime.MinValue);
				resource.Finish9 = new MPPDate(file, DateTime.MinValue);
				resource.Finish10 = new MPPDate(file, DateTime.MinValue);
				resource.Flag1 = new MPPBool(file, false);
				resource.Flag2 = new MPPBool(file, false);
				resource.Flag3 = new MPPBool(file, false);
				resource.Flag4 = new MPPBool(file, false);
				resource.Flag5 = new MPPBool(file, false);
				resource.Flag6 = new MPPBool(file, false);
				resource.Flag7 = new MPPBool(file, false);
				resource.Flag8 = new MPPBool(file, false);
				resource.Flag9 = new MPPBool(file, false);
				resource.Flag10 = new MPPBool(file, false);
				resource.Flag11 = new MPPBool(file, false);
				resource.Flag12 = new MPPBool(file, false);
				resource.Flag13 = new MPPBool(file, false);
				resource.Flag14 = new MPPBool(file, false);
				resource.Flag15 = new MPPBool(file, false);
				resource.Flag16 = new MPPBool(file, false);
				resource.Flag17 = new MPPBool(file, false);
				resource.Flag18 = new MPPBool(file, false);
				resource.Flag19 = new MPPBool(file, false);
				resource.Flag20 = new MPPBool(file, false);
				resource.Generic = new MPPBool(file, GetBool(dr, "ResourceIsGeneric"));
				resource.Group = GetText(dr, "RES_GROUP");
				resource.GroupBySummary = new MPPBool(file, false);
				resource.Hyperlink = GetText(dr, "RES_HYPERLINK_FRIENDLY_NAME");
				resource.HyperlinkAddress = GetText(dr, "RES_HYPERLINK_ADDRESS");
				resource.HyperlinkSubAddress = GetText(dr, "RES_HYPERLINK_SUB_ADDRESS");
				// Joins address and sub-address with a '#' only when a sub-address exists. Address
				// "a" and sub-address "b" give "a#b"; an empty sub-address leaves just "a".
				resource.HyperlinkHref = (resource.HyperlinkSubAddress == "" ? resource.HyperlinkAddress : resource.HyperlinkAddress + "#" + resource.HyperlinkSubAddress);
				resource.Inactive = new MPPBool(file, false);
				resource.Initials = GetText(dr, "RES_INITIALS");
				resource.LevelingDelay = new MPPDuration(file, 0, -1);
				resource.LinkedFields = new MPPBool(file, GetBool(dr, "RES_HAS_LINKED_FIELDS"));
				resource.MaterialLabel = GetText(dr, "RES_MATERIAL_LABEL");
				// The server value is a fraction that is scaled into a percentage. A RES_MAX_UNITS
				// of 1.0 becomes 100 and 0.5 becomes 50.
				resource.MaxUnits = new MPPPercent(file, GetDecimal(dr, "RES_MAX_UNITS") * new decimal(100));
				resource.Name = GetText(dr, "RES_NAME");
				resource.NotesText = GetText(dr, "RES_NOTES");
				// The RTF notes are generated from the plain-text notes just read, so NotesText
				// must be assigned first.
				resource.Notes = file.GetNotesRTF(resource.NotesText);
				resource.Number1 = new MPPNumber(file, 0.0);
				resource.Number2 = new MPPNumber(file, 0.0);
				resource.Number3 = new MPPNumber(file, 0.0);
				resource.Number4 = new MPPNumber(file, 0.0);
				resource.Number5 = new MPPNumber(file, 0.0);
				resource.Number6 = new MPPNumber(file, 0.0);
				resource.Number7 = new MPPNumber(file, 0.0);
				resource.Number8 = new MPPNumber(file, 0.0);
				resource.Number9 = new MPPNumber(file, 0.0);
				resource.Number10 = new MPPNumber(file, 0.0);
				resource.Number11 = new MPPNumber(file, 0.0);
				resource.Number12 = new MPPNumber(file, 0.0);
				resource.Number13 = new MPPNumber(file, 0.0);
				resource.Number14 = new MPPNumber(file, 0.0);
				resource.Number15 = new MPPNumber(file, 0.0);
				resource.Number16 = new MPPNumber(file, 0.0);
				resource.Number17 = new MPPNumber(file, 0.0);
				resource.Number18 = new MPPNumber(file, 0.0);
				resource.Number19 = new MPPNumber(file, 0.0);
				resource.Number20 = new MPPNumber(file, 0.0);
				resource.OutlineCode1 = "";
				resource.OutlineCode2 = "";
				resource.OutlineCode3 = "";
				resource.OutlineCode4 = "";
				resource.OutlineCode5 = "";
				resource.OutlineCode6 = "";
				resource.OutlineCode7 = "";
				resource.OutlineCode8 = "";
				resource.OutlineCode9 = "";
				resource.OutlineCode10 = "";
				resource.Overallocated = new MPPBool(file, GetBool(dr, "RES_IS_OVERALLOCATED"));
				resource.OvertimeCost = new MPPCost(file, GetDouble(dr, "RES_OVT_COST"));
				resource.OvertimeRate = new MPPRate(file, (double)(double)GetDecimal(dr, "RES_OVT_RATE"));
				resource.OvertimeWork = new MPPWork(file, GetDouble(dr, "RES_OVT_WORK"), resource);
				resource.Peak = new MPPPercent(file, GetDecimal(dr, "RES_PEAK"));
				resource.Phonetics = GetText(dr, "RES_PHONETICS");
				resource.PercentWorkComplete = new MPPPercent(file, GetInt32(dr, "RES_PCT_WORK_COMPLETE"));
				// Copies the project title read from the Project row. This depends on the header
				// section having run before this loop.
				resource.Project = file.ProjectHeader.ProjectTab;
				resource.RBS = "";
				resource.RegularWork = new MPPWork(file, GetDouble(dr, "RES_REG_WORK"), resource);
				resource.RemainingCost = new MPPCost(file, GetDouble(dr, "RES_REM_COST"));
				resource.RemainingOvertimeCost = new MPPCost(file, GetDouble(dr, "RES_REM_OVT_COST"));
				resource.RemainingOvertimeWork = new MPPWork(file, GetDouble(dr, "RES_REM_OVT_WORK"), resource);
				resource.RemainingWork = new MPPWork(file, GetDouble(dr, "RES_REM_WORK"), resource);
				resource.ResponsePending = new MPPBool(file, false);
				// Only a calendar taken from resourceCalendars is renamed to the resource's name.
				// The shared project calendar keeps its own name.
				resource.ResourceCalendar = cal;
				if (isSubprojectResource) resource.ResourceCalendar.Name = resource.Name;
				// Only the low five bits of RES_STD_RATE_FMT are passed as the rate format. A
				// stored 35 (binary 100011) becomes 3, and any value from 0 to 31 passes
				// unchanged. Dependency lag formats below are masked the same way.
				resource.StandardRate = new MPPRate(file, (double)(double)GetDecimal(dr, "RES_STD_RATE"), GetInt32(dr, "RES_STD_RATE_FMT") & 31);
				resource.Start = new MPPDate(file, DateTime.MinValue);
				resource.Start1 = new MPPDate(file, DateTime.MinValue);
				resource.Start2 = new MPPDate(file, DateTime.MinValue);
				resource.Start3 = new MPPDate(file, DateTime.MinValue);
				resource.Start4 = new MPPDate(file, DateTime.MinValue);
				resource.Start5 = new MPPDate(file, DateTime.MinValue);
				resource.Start6 = new MPPDate(file, DateTime.MinValue);
				resource.Start7 = new MPPDate(file, DateTime.MinValue);
				resource.Start8 = new MPPDate(file, DateTime.MinValue);
				resource.Start9 = new MPPDate(file, DateTime.MinValue);
				resource.Start10 = new MPPDate(file, DateTime.MinValue);
				resource.SV = new MPPCost(file, GetDouble(dr, "RES_SV"));
				resource.TaskSummaryName = "";
				resource.TeamStatusPending = new MPPBool(file, false);
				resource.Text1 = "";
				resource.Text2 = "";
				resource.Text3 = "";
				resource.Text4 = "";
				resource.Text5 = "";
				resource.Text6 = "";
				resource.Text7 = "";
				resource.Text8 = "";
				resource.Text9 = "";
				resource.Text10 = "";
				resource.Text11 = "";
				resource.Text12 = "";
				resource.Text13 = "";
				resource.Text14 = "";
				resource.Text15 = "";
				resource.Text16 = "";
				resource.Text17 = "";
				resource.Text18 = "";
				resource.Text19 = "";
				resource.Text20 = "";
				resource.Text21 = "";
				resource.Text22 = "";
				resource.Text23 = "";
				resource.Text24 = "";
				resource.Text25 = "";
				resource.Text26 = "";
				resource.Text27 = "";
				resource.Text28 = "";
				resource.Text29 = "";
				resource.Text30 = "";
				// The resource type read here later decides which calendar an assignment uses.
				// Work resources get their own calendar, and all other types get the project
				// calendar.
				resource.Type = new Velvario.MPPPCL.Mpp.MPPResourceType(file, GetInt32(dr, "RES_TYPE"));
				resource.UpdateNeeded = new Velvario.MPPPCL.Mpp.MPPBool(file, false);
				resource.VAC = new Velvario.MPPPCL.Mpp.MPPCost(file, GetDouble(dr, "RES_VAC"));
				resource.WindowsUserAccount = "";
				resource.Work = new MPPWork(file, GetDouble(dr, "RES_WORK"), resource);
				resource.Workgroup = new MPPWorkgroup(file, Velvario.MPPPCL.Mpp.MPPWorkgroupEnum.Default);
			}

			// Resource Custom Fields
			foreach (ProjectDataSet.ProjectResourceCustomFieldsRow resCustRow in ds.ProjectResourceCustomFields)
			{
				// Each custom field row targets one resource through RES_UID. That resource must
				// already be in resourceHash from the loop above.
				dr = resCustRow;
				resource = (Resource)resourceHash[resCustRow.RES_UID];
				// Only the low 16 bits of MD_PROP_ID are kept as the field ID passed to MPPFields.
				// For example, 0x12345678 becomes 0x5678.
				int fieldId = (resCustRow.MD_PROP_ID & 0xFFFF);

				// One typed column is used per row, tested in the order date, duration, flag,
				// number, text. If several were filled, only the first in that order is kept. A
				// row with none of them leaves value null and is skipped.
				object value = null;
				if (!resCustRow.IsDATE_VALUENull())
				{
					value = new MPPDate(file, GetDateTime(dr, "DATE_VALUE"));
				}
				else if (!resCustRow.IsDUR_VALUENull())
				{
					// The duration format is passed as read here, without the five-bit mask
					// applied to rate and lag formats.
					value = new MPPDuration(file, GetInt32(dr, "DUR_VALUE"), GetInt32(dr, "DUR_FMT"));
				}
				else if (!resCustRow.IsFLAG_VALUENull())
				{
					value = new MPPBool(file, GetBool(dr, "FLAG_VALUE"));
				}
				else if (!resCustRow.IsNUM_VALUENull())
				{
					value = new MPPNumber(file, GetDecimal(dr, "NUM_VALUE"));
				}
				else if (!resCustRow.IsTEXT_VALUENull())
				{
					value = GetText(dr, "TEXT_VALUE");
				}

				if (value == null)
					continue;

				// Ensure the value is of the correct type for Velvario.MPPPCL.Mpp.MPPFields.SetResourcePropertyValue method.
				Type fieldType = MPPFields.GetType(fieldId, Velvario.MPPPCL.Mpp.ClassType.Resource);
				// The check compares exact runtime types, so any mismatch clears the value. The
				// only exception is a number headed for a field whose declared type is MPPCost,
				// which is rebuilt below.
				if (fieldType != value.GetType())
				{
					value = null;

					// Convert the SQL NUM_VALUE to an MPPCost
					if (fieldType == typeof(MPPCost) && (!resCustRow.IsNUM_VALUENull()))
					{
						// Convert the SQL NUM_VALUE back into a value from 0-1...
						value = new MPPCost(file, GetDecimal(dr, "NUM_VALUE") / 100M);
					} // if not an MPPCost convert, drop it on the floor and don't pass it to the file.
				}
                
				// Don't crash... simply don't add the wrongly-formatted value to the file...

				if (value != null)
				{
					// Reached only with a value whose type matches the field, or a cost rebuilt
					// from NUM_VALUE. For example, a NUM_VALUE of 12345 arrives as a cost of
					// 123.45.
					MPPFields.SetResourcePropertyValue(fieldId, resource, value);
				}
			}

			file.RaiseLoadProgressChanged(30);


			foreach (ProjectDataSet.TaskRow taskRow in ds.Task)
			{
				// Creates one Task per Task row, keyed in taskHash by TASK_UID. As with resources,
				// TASK_ID fills UniqueID, ID and VisibleID, so these three numbers agree for every
				// task read here.
				dr = taskRow;
                task = file.addTask();
				// Registered before its fields are set, so dependency and assignment rows later
				// resolve to this same object.
				taskHash.Add(taskRow.TASK_UID, task);
				task.UniqueID = taskRow.TASK_ID;
				task.ID = taskRow.TASK_ID;
				task.VisibleID = task.ID;
				// Fields with server columns come from TASK_* and, for the baseline, TB_* columns.
				// Baselines 1 to 10 and the other numbered custom slots get fixed zero, MinValue
				// or empty values.
				task.ActualCost = new MPPCost(file, GetDouble(dr, "TASK_ACT_COST"));
				// Actual, remaining, slack and main durations all take their format from the one
				// TASK_DUR_FMT column of the row.
				task.ActualDuration = new MPPDuration(file, GetInt32(dr, "TASK_ACT_DUR"), GetInt32(dr, "TASK_DUR_FMT"));
				task.ActualFinish = new MPPDate(file, GetDateTime(dr, "TASK_ACT_FINISH"));
				task.ActualOvertimeCost = new MPPCost(file, GetDouble(dr, "TASK_ACT_OVT_COST"));
				task.ActualOvertimeWork = new MPPWork(file, GetDouble(dr, "TASK_ACT_OVT_WORK"));
				task.ActualStart = new MPPDate(file, GetDateTime(dr, "TASK_ACT_START"));
				task.ActualWork = new MPPWork(file, GetDouble(dr, "TASK_ACT_WORK"));
				task.ACWP = new MPPCost(file, GetDouble(dr, "TASK_ACWP"));
				task.BaselineCost = new MPPCost(file, GetDouble(dr, "TB_COST"));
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
				task.BaselineDuration = new MPPDuration(file, GetInt32(dr, "TB_DUR"), GetInt32(dr, "TB_DUR_FMT"));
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
				task.BaselineFinish = new MPPDate(file, GetDateTime(dr, "TB_FINISH"));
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
				task.BaselineStart = new MPPDate(file, GetDateTime(dr, "TB_START"));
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
				task.BaselineWork = new MPPWork(file, GetDouble(dr, "TB_WORK"));
				task.Baseline1Work = new MPPWork(file, 0);
				task.Baseline2Work = new MPPWork(file, 0);
				task.Baseline3Work = new MPPWork(file, 0);
				task.Baseline4Work = new MPPWork(file, 0);
				task.Baseline5Work = new MPPWork(file, 0);
				task.Baseline6Work = new MPPWork(file, 0);
				task.Baseline7Work = new MPPWork(file, 0);
				task.Baseline8Work = new MPPWork(file, 0);
				task.Baseline9Work = new MPPWork(file, 0);
				task.Baseline10Work = new MPPWork(file, 0);
				task.BCWP = new MPPCost(file, GetDouble(dr, "TASK_BCWP"));
				task.BCWS = new MPPCost(file, GetDouble(dr, "TASK_BCWS"));
				task.BookingType = new MPPBookingType(file, Velvario.MPPPCL.Mpp.MPPBookingTypeEnum.Committed);
				task.Confirmed = new MPPBool(file, false);
				task.ConstraintDate = new MPPDate(file, GetDateTime(dr, "TASK_CONSTRAINT_DATE"));
				task.ConstraintType = new MPPConstraintType(file, GetInt32(dr, "TASK_CONSTRAINT_TYPE"));
				task.Contact = GetText(dr, "TASK_CONTACT");
				task.Cost = new MPPCost(file, GetDouble(dr, "TASK_COST"));
				task.CPI = new MPPNumber(file, GetDouble(dr, "TASK_CPI"));
				task.Created = new MPPDate(file, GetDateTime(dr, "CREATED_DATE"));
				task.Critical = new MPPBool(file, GetBool(dr, "TASK_IS_CRITICAL"));
				task.CV = new MPPCost(file, GetDouble(dr, "TASK_CV"));
				// The CV percentage is derived rather than read: CV / BCWP * 100. With CV 50 and
				// BCWP 200 it is 25. A BCWP of zero yields 0 instead of dividing by zero.
				task.CVPercent = new MPPPercent(file, (task.BCWP.Cost != 0 ? task.CV.Cost / task.BCWP.Cost * 100 : 0));
				task.Deadline = new MPPDate(file, GetDateTime(dr, "TASK_DEADLINE"));
				task.Estimated = new MPPBool(file, GetBool(dr, "TASK_DUR_IS_EST"));
				// The estimated flag must be set on the line above because Duration passes
				// task.Estimated.Bool into the new duration.
				task.Duration = new MPPDuration(file, GetInt32(dr, "TASK_DUR"), GetInt32(dr, "TASK_DUR_FMT"), task.Estimated.Bool);
				task.EAC = new MPPCost(file, GetDouble(dr, "TASK_EAC"));
				task.EarlyFinish = new MPPDate(file, GetDateTime(dr, "TASK_EARLY_FINISH"));
				task.EarlyStart = new MPPDate(file, GetDateTime(dr, "TASK_EARLY_START"));
				task.EarnedValueMethod = new MPPEarnedValueMethod(file, GetInt32(dr, "TASK_EVMETHOD"));
				task.EffortDriven = new MPPBool(file, GetBool(dr, "TASK_IS_EFFORT_DRIVEN"));
				task.ExternalTask = new MPPBool(file, GetBool(dr, "TASK_IS_EXTERNAL"));
				task.Finish = new MPPDate(file, GetDateTime(dr, "TASK_FINISH_DATE"));
				task.FinishSlack = new MPPDuration(file, GetInt32(dr, "TASK_FINISH_SLACK"), GetInt32(dr, "TASK_DUR_FMT"));
				task.FixedCost = new MPPCost(file, GetDouble(dr, "TASK_FIXED_COST"));
				task.FixedCostAccrual = new Velvario.MPPPCL.Mpp.MPPAccrueType(GetInt32(dr, "TASK_FIXED_COST_ACCRUAL"));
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
				task.FreeSlack = new MPPDuration(file, GetInt32(dr, "TASK_FREE_SLACK"), GetInt32(dr, "TASK_DUR_FMT"));
				task.GroupBySummary = new MPPBool(file, false);
				task.HideBar = new MPPBool(file, false);
				task.Hyperlink = GetText(dr, "TASK_HYPERLINK_FRIENDLY_NAME");
				task.HyperlinkAddress = GetText(dr, "TASK_HYPERLINK_ADDRESS");
				task.HyperlinkSubAddress = GetText(dr, "TASK_HYPERLINK_SUB_ADDRESS");
				task.HyperlinkHref = (task.HyperlinkSubAddress == "" ? task.HyperlinkAddress : task.HyperlinkAddress + "#" + task.HyperlinkSubAddress);
				task.IgnoreResourceCalendar = new MPPBool(file, GetBool(dr, "TASK_IGNORES_RES_CAL"));
				// Null-row status is read early because the header roll-up and the normalisation
				// pass after sorting both test it.
				task.IsNull = GetBool(dr, "TASK_IS_NULL");

                // A task is treated as a subproject only when TASK_IS_SUBPROJ is set and
                // TASK_EXT_PROJ_UID holds a non-empty GUID. Otherwise IsSubproject is plainly
                // false.
                bool isSubprojectTask = GetBool(dr, "TASK_IS_SUBPROJ");
                Guid subprojectProjectUid = GetGuid(dr,"TASK_EXT_PROJ_UID");
                if (isSubprojectTask && subprojectProjectUid!=Guid.Empty)
                {
                    // The flag is cleared and set again only if a project with a matching UID is
                    // found in Projects. The true value given on the next line is replaced after
                    // the search.
                    isSubprojectTask = false;
                    task.IsSubproject = new MPPBool(file, true);
                    // Scans the loaded projects for the external project GUID. The first match
                    // wins because of the break.
                    foreach (Project subProject in Projects.Values)
                    {
                        if (subProject.UID == subprojectProjectUid)
                        {
                            isSubprojectTask = true;
                            task.SubPrjInfo = new SubprojectInfo();
                            // The path is the project name after a fixed "<>/" prefix; a project
                            // named "Design" gives "<>/Design". The same string fills
                            // SubProjectPath, SubProjectLocalPath and SubprojectFile.
                            task.SubPrjInfo.mPath = "<>/" + subProject.Name;
                            task.SubPrjInfo.fileExists = true;
                            task.SubPrjInfo.SubProjectPath = task.SubPrjInfo.mPath;
                            task.SubPrjInfo.ID = subProject.ID;
                            task.SubPrjInfo.SubProjectLocalPath = task.SubPrjInfo.mPath;
                            task.SubprojectFile = task.SubPrjInfo.mPath;
                            task.SubPrjInfo.TaskUniqueId = task.UniqueID;

                            task.OldUniqueID = task.UniqueID;
                            // The subproject info is registered under the task's UniqueID, which
                            // is also stored in OldUniqueID and TaskUniqueId above.
                            file.SubProjectsInfo.Add(task.UniqueID, task.SubPrjInfo);
                            break;
                        }
                    }
                    // Ends true only if the loop found a matching project. An external GUID with
                    // no loaded project leaves the task flagged as not a subproject.
                    task.IsSubproject = new MPPBool(file, isSubprojectTask);
                }
                else
                {
                    task.IsSubproject = new MPPBool(file, false);
                }
				task.LateFinish = new MPPDate(file, GetDateTime(dr, "TASK_LATE_FINISH"));
				task.LateStart = new MPPDate(file, GetDateTime(dr, "TASK_LATE_START"));
				task.LevelAssignments = new MPPBool(file, GetBool(dr, "TASK_LEVELING_ADJUSTS_ASSN"));
				task.LevelingCanSplit = new MPPBool(file, GetBool(dr, "TASK_LEVELING_CAN_SPLIT"));
				task.LevelingDelay = new MPPDuration(file, GetInt32(dr, "TASK_LEVELING_DELAY"), GetInt32(dr, "TASK_LEVELING_DELAY_FMT"));
				task.LinkedFields = new MPPBool(file, GetBool(dr, "TASK_HAS_LINKED_FIELDS"));
				task.Marked = new MPPBool(file, GetBool(dr, "TASK_IS_MARKED"));
				task.Milestone = new MPPBool(file, GetBool(dr, "TASK_IS_MILESTONE"));
				task.Name = GetText(dr, "TASK_NAME");
				task.NotesText = GetText(dr, "TASK_NOTES");
				task.Notes = file.GetNotesRTF(task.NotesText);
				task.Number1 = new MPPNumber(file, 0M);
				task.Number2 = new MPPNumber(file, 0M);
				task.Number3 = new MPPNumber(file, 0M);
				task.Number4 = new MPPNumber(file, 0M);
				task.Number5 = new MPPNumber(file, 0M);
				task.Number6 = new MPPNumber(file, 0M);
				task.Number7 = new MPPNumber(file, 0M);
				task.Number8 = new MPPNumber(file, 0M);
				task.Number9 = new MPPNumber(file, 0M);
				task.Number10 = new MPPNumber(file, 0M);
				task.Number11 = new MPPNumber(file, 0M);
				task.Number12 = new MPPNumber(file, 0M);
				task.Number13 = new MPPNumber(file, 0M);
				task.Number14 = new MPPNumber(file, 0M);
				task.Number15 = new MPPNumber(file, 0M);
				task.Number16 = new MPPNumber(file, 0M);
				task.Number17 = new MPPNumber(file, 0M);
				task.Number18 = new MPPNumber(file, 0M);
				task.Number19 = new MPPNumber(file, 0M);
				task.Number20 = new MPPNumber(file, 0M);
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
				// A task whose ID is 0 is always placed at outline level 0, whatever
				// TASK_OUTLINE_LEVEL holds. Other tasks take the server value.
				task.OutlineLevel = (task.ID == 0 ? 0 : GetInt32(dr, "TASK_OUTLINE_LEVEL"));
				task.OutlineLevelOriginal = task.OutlineLevel;
				task.Overallocated = new MPPBool(file, GetBool(dr, "TASK_IS_OVERALLOCATED"));
				task.OutlineNumber = GetText(dr, "TASK_OUTLINE_NUM");
				task.OvertimeCost = new MPPCost(file, GetDouble(dr, "TASK_OVT_COST"));
				task.OvertimeWork = new MPPWork(file, GetDouble(dr, "TASK_OVT_WORK"));
				task.PercentComplete = new MPPPercent(file, GetDecimal(dr, "TASK_PCT_COMP"));
				task.PercentWorkComplete = new MPPPercent(file, GetDecimal(dr, "TASK_PCT_WORK_COMP"));
				task.PhysicalPercentComplete = new MPPPercent(file, GetDecimal(dr, "TASK_PHY_PCT_COMP"));
				// Both relation lists start empty here and are filled later by the dependency pass
				// through addPredecessor and addSuccessor.
				task.Predecessors = new MPPRelationList();
				task.PreleveledFinish = new MPPDate(file, GetDateTime(dr, "TASK_PRELEVELED_FINISH"));
				task.PreleveledStart = new MPPDate(file, GetDateTime(dr, "TASK_PRELEVELED_START"));
				// Priority is also copied into the project header below when this is the task with
				// UniqueID 0.
				task.Priority = GetInt32(dr, "TASK_PRIORITY");
				task.Project = "";
				task.Recurring = new MPPBool(file, GetBool(dr, "TASK_IS_RECURRING"));
				task.RegularWork = new MPPWork(file, GetDouble(dr, "TASK_REG_WORK"));
				task.RemainingCost = new MPPCost(file, GetDouble(dr, "TASK_REM_COST"));
				task.RemainingDuration = new MPPDuration(file, GetInt32(dr, "TASK_REM_DUR"), GetInt32(dr, "TASK_DUR_FMT"));
				task.RemainingOvertimeCost = new MPPCost(file, GetDouble(dr, "TASK_REM_OVT_COST"));
				task.RemainingOvertimeWork = new MPPWork(file, GetDouble(dr, "TASK_REM_OVT_WORK"));
				task.RemainingWork = new MPPWork(file, GetDouble(dr, "TASK_REM_WORK"));
				task.Resume = new MPPDate(file, GetDateTime(dr, "TASK_RESUME_DATE"));
				task.ResponsePending = new MPPBool(file, false);
				task.Resume = new MPPDate(file, GetDateTime(dr, "TASK_RESUME_DATE"));
				task.Rollup = new MPPBool(file, GetBool(dr, "TASK_IS_ROLLED_UP"));
				task.SPI = new MPPNumber(file, GetDouble(dr, "TASK_SPI"));
				task.Start = new MPPDate(file, GetDateTime(dr, "TASK_START_DATE"));
				task.StartSlack = new MPPDuration(file, GetInt32(dr, "TASK_START_SLACK"), GetInt32(dr, "TASK_DUR_FMT"));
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
				task.Stop = new MPPDate(file, GetDateTime(dr, "TASK_STOP_DATE"));
				task.SubprojectFile = "";
				task.SubprojectReadonly = new MPPBool(file, GetBool(dr, "TASK_IS_READONLY_SUBPROJ"));
				task.Successors = new MPPRelationList();
				task.Summary = new MPPBool(file, GetBool(dr, "TASK_IS_SUMMARY"));
				task.SV = new MPPCost(file, GetDouble(dr, "TASK_SV"));
				task.SVPercent = new MPPPercent(file, (task.BCWS.Cost != 0 ? task.SV.Cost / task.BCWS.Cost * 100 : 0));
				task.TeamStatusPending = new MPPBool(file, false);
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
				task.TotalSlack = new MPPDuration(file, GetInt32(dr, "TASK_TOTAL_SLACK"), GetInt32(dr, "TASK_DUR_FMT"));
				task.Type = new MPPTaskType(file, GetInt32(dr, "TASK_TYPE"));
				// The UniqueID and WBS predecessor and successor properties are assigned the same
				// list objects given to Predecessors and Successors above.
				task.UniqueIDPredecessors = task.Predecessors;
				task.UniqueIDSuccessors = task.Successors;
				task.UpdateNeeded = new MPPBool(file, false);
				task.VAC = new MPPCost(file, GetDouble(dr, "TASK_VAC"));
				string wbs = GetText(dr, "TASK_WBS");
				// An empty or null WBS code is stored as null, so only non-empty codes reach the
				// task.
				task.WBS = (wbs == "" || wbs == null || wbs == String.Empty ? null : wbs);
				task.WBSPredecessors = task.Predecessors;
				task.WBSSuccessors = task.Successors;
				task.Work = new MPPWork(file, GetDouble(dr, "TASK_WORK"));

				// The task with UniqueID 0 supplies the project's priority and
				// start-as-soon-as-possible setting. This happens only while the header's IsFirst
				// flag is still set.
				if (task.UniqueID == 0 && file.ProjectHeader.IsFirst)
				{
					file.ProjectHeader.Priority = task.Priority;
					file.ProjectHeader.StartSoon = task.ConstraintType.Type == Velvario.MPPPCL.Mpp.ConstraintTypeEnum.ASAP;
				}

				// Every non-null task with a non-negative UniqueID widens the project header
				// dates. Start keeps the earliest task start and Finish the latest task finish.
				// After the first such task, IsFirst is cleared so the block above no longer
				// applies.
				if (task.UniqueID >= 0 && !task.IsNull)
				{
					file.ProjectHeader.IsFirst = false;
					// A header year before 1980 is treated as unset, so the first task's date is
					// copied in. For example, a header start of 01/01/0001 is replaced by the
					// first task's 03/02/2020 start, and later tasks only move it earlier.
					if (file.ProjectHeader.StartDate.Year < 1980)
					{
						file.ProjectHeader.StartDate = task.Start.Date;
					}
					if (file.ProjectHeader.FinishDate.Year < 1980)
					{
						file.ProjectHeader.FinishDate = task.Finish.Date;
					}
					if (task.Start.Date.Ticks < file.ProjectHeader.StartDate.Ticks)
					{
						file.ProjectHeader.StartDate = task.Start.Date;
					}
					if (task.Finish.Date.Ticks > file.ProjectHeader.FinishDate.Ticks)
					{
						file.ProjectHeader.FinishDate = task.Finish.Date;
					}

					// Actual start rolls up only from tasks whose ActualStart is valid. It keeps
					// the earliest actual start seen.
					if (task.ActualStart.IsValid())
					{
						if (file.ProjectHeader.ActualStart.Year < 1980)
						{
							file.ProjectHeader.ActualStart = task.ActualStart.Date;
						}
						if (task.ActualStart.Date.Ticks < file.ProjectHeader.ActualStart.Ticks)
						{
							file.ProjectHeader.ActualStart = task.ActualStart.Date;
						}
					}
					// The baseline start is seeded from the header start and is never later than
					// it. A valid task baseline start that is earlier moves it further back.
					if (file.ProjectHeader.BaselineStart.Year < 1980)
					{
						file.ProjectHeader.BaselineStart = file.ProjectHeader.StartDate;
					}
					if (file.ProjectHeader.StartDate.Ticks < file.ProjectHeader.BaselineStart.Ticks)
					{
						file.ProjectHeader.BaselineStart = file.ProjectHeader.StartDate;
					}
					if (task.BaselineStart.IsValid() && task.BaselineStart.Date.Ticks < file.ProjectHeader.BaselineStart.Ticks)
					{
						file.ProjectHeader.BaselineStart = task.BaselineStart.Date;
					}
					// Actual finish keeps the latest valid actual finish across tasks, using the
					// same before-1980 rule for an unset value.
					if (task.ActualFinish.IsValid())
					{
						if (file.ProjectHeader.ActualFinish.Year < 1980)
						{
							file.ProjectHeader.ActualFinish = task.ActualFinish.Date;
						}
						if (task.ActualFinish.Date.Ticks > file.ProjectHeader.ActualFinish.Ticks)
						{
							file.ProjectHeader.ActualFinish = task.ActualFinish.Date;

						}
					}
					// The baseline finish is seeded from the header finish and is never earlier
					// than it. A later valid task baseline finish pushes it out.
					if (file.ProjectHeader.BaselineFinish.Year < 1980)
					{
						file.ProjectHeader.BaselineFinish = file.ProjectHeader.FinishDate;
					}
					if (file.ProjectHeader.FinishDate.Ticks > file.ProjectHeader.BaselineFinish.Ticks)
					{
						file.ProjectHeader.BaselineFinish = file.ProjectHeader.FinishDate;
					}
					if (task.BaselineFinish.IsValid())
					{
						if (task.BaselineFinish.Date.Ticks > file.ProjectHeader.BaselineFinish.Ticks)
						{
							file.ProjectHeader.BaselineFinish = task.BaselineFinish.Date;
						}
					}
				}
			} // foreach (ProjectDataSet.TaskRow taskRow in ds.Task) 

			// Sort the tasks in the right order and index them.
			TaskComparer taskComp = new TaskComparer();
			// Sorting must come before the ID indexes are rebuilt. The backward walk below relies
			// on this order for outline levels of blank rows.
			file.AllTasks.Sort(taskComp);

			// Both index lists are replaced, not added to, so they hold exactly the tasks in
			// AllTasks after sorting.
			file.TasksUniqueIDs = new SortedList();
			file.TasksIDs = new SortedList();
			int outlineLevel = 0;
			Task t = null;
			// Walks the sorted tasks from last to first. outlineLevel therefore holds the level of
			// the nearest non-null task after each position. For example, for A (level 1), blank,
			// B (level 2), B sets 2 and the blank row gets level 2. A trailing blank row gets 0.
			for (int c = file.AllTasks.Count - 1; c >= 0; c--)
			{
				t = (Task)file.AllTasks[c];
				// If two tasks share a UniqueID or ID, the one met first in this backward walk,
				// which is the later one in sort order, stays in the index.
				if (!file.TasksUniqueIDs.ContainsKey(t.UniqueID))
				{
					file.TasksUniqueIDs.Add(t.UniqueID, t);
				}
				if (!file.TasksIDs.ContainsKey(t.ID))
				{
					file.TasksIDs.Add(t.ID, t);
				}
				// Blank rows are reset to neutral values: false flags, zero durations and costs,
				// an empty name and priority 0.
				if (t.IsNull)
				{
					t.OutlineLevel = outlineLevel;
					t.Marked = t.Milestone = t.Critical = t.HideBar = t.Rollup = t.Summary = new MPPBool(file, false);
					t.BaselineDuration = t.Duration = new MPPDuration(file, 0, 0);
					// All four dates of a blank row are pinned to the header start date. That date
					// is final here because every task has already been rolled up.
					t.BaselineStart = t.BaselineFinish = t.Start = t.Finish = new MPPDate(file, file.ProjectHeader.StartDate);
					t.Deadline = new MPPDate(file, DateTime.MinValue);
					t.Name = "";
					t.Priority = 0;
					t.Type = new MPPTaskType(file, 0);
					t.BaselineCost = t.Cost = new MPPCost(file, 0);
				}
				else
				{
					outlineLevel = t.OutlineLevel;
				}
			}

			// Task Custom Fields
			foreach (ProjectDataSet.TaskCustomFieldsRow taskCustRow in ds.TaskCustomFields)
			{
				// Mirrors the resource custom field pass: the task must exist in taskHash, the
				// field ID is the low 16 bits of MD_PROP_ID, and only the first filled typed
				// column counts.
				dr = taskCustRow;
				task = (Task)taskHash[taskCustRow.TASK_UID];
				int fieldId = (taskCustRow.MD_PROP_ID & 0xFFFF);
				object value = null;
				if (!taskCustRow.IsDATE_VALUENull())
				{
					value = new MPPDate(file, GetDateTime(dr, "DATE_VALUE"));
				}
				else if (!taskCustRow.IsDUR_VALUENull())
				{
					value = new MPPDuration(file, GetInt32(dr, "DUR_VALUE"), GetInt32(dr, "DUR_FMT"));
				}
				else if (!taskCustRow.IsFLAG_VALUENull())
				{
					value = new MPPBool(file, GetBool(dr, "FLAG_VALUE"));
				}
				else if (!taskCustRow.IsNUM_VALUENull())
				{
					value = new MPPNumber(file, GetDecimal(dr, "NUM_VALUE"));
				}
				else if (!taskCustRow.IsTEXT_VALUENull())
				{
					value = GetText(dr, "TEXT_VALUE");
				}

				// Rows with no filled value column are skipped without touching the task.
				if (value == null)
					continue;

				// Ensure the value is of the correct type for Velvario.MPPPCL.Mpp.MPPFields.SetTaskPropertyValue method.
				Type fieldType = MPPFields.GetType(fieldId, Velvario.MPPPCL.Mpp.ClassType.Task); // fieldType
				// An exact runtime type match is required. Only a number for an MPPCost field is
				// rebuilt as a cost divided by 100, so 2500 becomes 25.00.
				if (fieldType != value.GetType())
				{
					value = null;

					// Convert the SQL NUM_VALUE to an MPPCost
					if (fieldType == typeof(MPPCost) && (!taskCustRow.IsNUM_VALUENull()))
					{
						// Convert the SQL NUM_VALUE back into a value from 0-1...
						value = new MPPCost(file, GetDecimal(dr,"NUM_VALUE") / 100M);
					} // if not an MPPCost convert, drop it on the floor and don't pass it to the file.
				}

				// Don't crash... simply don't add the wrongly-formatted value to the file...
				if (value != null)
				{
					// The field ID picks which task property receives the value, so a custom value
					// can replace one of the defaults set in the task loop.
					MPPFields.SetTaskPropertyValue(fieldId, task, value);
				}
			} 

			file.RaiseLoadProgressChanged(50);

			// Dependencies
			foreach (ProjectDataSet.DependencyRow depRow in ds.Dependency)
			{
				// Each dependency row links two tasks already in taskHash by their GUIDs, the
				// predecessor and the successor.
				dr = depRow;
				Task pred = (Task)taskHash[depRow.LINK_PRED_UID];
				Task succ = (Task)taskHash[depRow.LINK_SUCC_UID];
				int linkType = GetInt32(dr, "LINK_TYPE");
				// The link is recorded on both ends. The successor gains a predecessor relation
				// and the predecessor gains a successor relation, each with the same type and lag.
				MPPRelation predRel = succ.addPredecessor(pred, file);
				// LINK_TYPE is cast straight into RelationEnum, so its integer values must line up
				// with that enum's members.
				predRel.Type = (Velvario.MPPPCL.Mpp.RelationEnum)linkType;
				// The lag format keeps only its low five bits. A stored 39 (binary 100111) gives
				// 7, while 0 to 31 pass unchanged.
				predRel.Duration = new MPPDuration(file, GetInt32(dr, "LINK_LAG"), GetInt32(dr, "LINK_LAG_FMT") & 31);
				MPPRelation succRel = pred.addSuccessor(succ, file);
				succRel.Type = (Velvario.MPPPCL.Mpp.RelationEnum)linkType;
				succRel.Duration = new MPPDuration(file, GetInt32(dr, "LINK_LAG"), GetInt32(dr, "LINK_LAG_FMT") & 31);

			}

			file.RaiseLoadProgressChanged(55);

			// Assignments
			int assID = 0;
			// Each assignment row links a task to a resource through their GUIDs. The lookups test
			// Contains first, so a missing key gives null rather than a cast of a missing entry.
			foreach (ProjectDataSet.AssignmentRow assRow in ds.Assignment)
			{
				dr = assRow;
				Guid taskId = GetGuid(dr, "TASK_UID");
				Guid resourceId = GetGuid(dr, "RES_UID");
				// A row whose task is not in taskHash is skipped entirely. A row whose resource is
				// missing still becomes an assignment, with no resource and the project calendar.
				task = (taskHash.Contains(taskId) ? (Task)taskHash[taskId] : null);
				resource = (resourceHash.Contains(resourceId) ? (Resource)resourceHash[resourceId] : null);
				Velvario.MPPPCL.Mpp.ResourceAssignment r = null;
				if (task != null)
				{
					if (resource != null)
					{
						// The assignment is attached to both the task and the resource, so each
						// side can list it.
						r = task.addResourceAssignment(resource);
						resource.addResourceAssignment(r);
						// Work resources schedule the assignment on their own calendar. Every
						// other resource type, and every unassigned row, uses the project
						// calendar.
						if (resource.Type.ResourceType == Velvario.MPPPCL.Mpp.MPPResourceTypeEnum.Work)
						{
							cal = resource.ResourceCalendar;
						}
						else
						{
							cal = file.GetProjectCalendar();
						}
					}
					else
					{
						r = task.addResourceAssignment();
						cal = file.GetProjectCalendar();
					}
					// Assignment IDs are handed out in row order starting at 0 and counting only
					// rows whose task was found. Three such rows get 0, 1 and 2.
					r.AssignmentUniqueID = assID++;
					r.ActualCost = new MPPCost(file, GetDouble(dr, "ASSN_ACT_COST"));
					r.ActualFinish = new MPPDate(file, GetDateTime(dr, "ASSN_ACT_FINISH"));
					r.ActualStart = new MPPDate(file, GetDateTime(dr, "ASSN_ACT_START"));
					// Work values take r.Resource, which is null for an assignment without a
					// resource.
					r.ActualWork = new MPPWork(file, GetDouble(dr, "ASSN_ACT_WORK"), r.Resource);
					r.BaselineCost = new MPPCost(file, GetDouble(dr, "AB_COST"));
					r.BaselineFinish = new MPPDate(file, GetDateTime(dr, "AB_FINISH"));
					r.BaselineStart = new MPPDate(file, GetDateTime(dr, "AB_START"));
					r.BaselineWork = new MPPWork(file, GetDouble(dr, "AB_WORK"), r.Resource);
					r.Calendar = cal;
					r.Cost = new MPPCost(file, GetDouble(dr, "ASSN_COST"));
					r.Created = new MPPDate(file, GetDateTime(dr, "CREATED_DATE"));
					r.Delay = new MPPDuration(file, GetInt32(dr, "ASSN_DELAY"), GetInt32(dr, "ASSN_DELAY_FMT"));
					r.Finish = new MPPDate(file, GetDateTime(dr, "ASSN_FINISH_DATE"));
					r.LinkedFields = new MPPBool(file, GetBool(dr, "ASSN_HAS_LINKED_FIELDS"));
					r.NotesText = GetText(dr, "ASSN_NOTES");
					r.Notes = file.GetNotesRTF(r.NotesText);
					r.OvertimeWork = new MPPWork(file, GetDouble(dr, "ASSN_OVT_WORK"));
					r.resumeDate = GetDateTime(dr, "ASSN_RESUME_DATE");
					r.Start = new MPPDate(file, GetDateTime(dr, "ASSN_START_DATE"));
					// ASSN_UNITS is divided by 100 before becoming a percent, so a stored 10000
					// gives 100.
					r.Units = new MPPPercent(file, GetDouble(dr, "ASSN_UNITS") / 100d);
					// Peak units divide the percent by 100 again, turning 100 into 1.
					r.AssignmentPeakUnits = r.Units.Percent / 100M;
					r.Work = new MPPWork(file, GetDouble(dr, "ASSN_WORK"), r.Resource);
					r.WorkContour = new MPPWorkContour(file, GetInt32(dr, "ASSN_WORK_CONTOUR"));

					// The ContainsKey check keeps any entry already stored under the same
					// assignment ID instead of adding a second one.
					if (!file.AssignmentsByAssignID.ContainsKey(r.AssignmentUniqueID))
					{
						file.AssignmentsByAssignID.Add(r.AssignmentUniqueID, r);
					}
				} // if (task != null)
			} // foreach (ProjectDataSet.AssignmentRow assRow in ds.Assignment)

			// Called only after all tasks, relations and assignments exist, so it works on the
			// completed object model.
			reprocessTaskData(file);

			file.RaiseLoadProgressChanged(75);

		}
		#endregion
	}
}
