/*
 * Fills a details packet for one task. The task is looked up by number, with a fallback to an
 * assignment number, and its name, duration, dates, progress, notes, resources, work and
 * predecessors are copied as text along with a localized caption for each field. A task that
 * cannot be found yields the bare packet, and exceptions become a packet with Error set.
 */
using System;
using System.Linq;
using Velvario.Web.AJAX;
using Velvario.MPPPCL.Mpp;

namespace Velvario.Web.View
{
    public class TaskDetailsView : ISwitchView
    {
        private MPPFile m_file;
        private ViewData m_view;
        private Boolean isSelectedTask;
        private Boolean isLower;
        private int SelectedTask;
        private String defaultFilterName;

        /// <summary>
        /// SelectedTask stays 0 here, so GetSwitchViewPacket looks up the number 0.
        /// </summary>
        public TaskDetailsView(MPPFile file, ViewData view, String defaultFilterName)
        {
            m_file = file;
            m_view = view;
            isSelectedTask = false;
            this.defaultFilterName = defaultFilterName;
        }

        /// <summary>
        /// Supplies the number to look up and leaves defaultFilterName null.
        /// </summary>
        public TaskDetailsView(MPPFile file, ViewData view, int taskID)
        {
            m_file = file;
            m_view = view;
            isSelectedTask = true;
            SelectedTask = taskID;
        }

        public SwitchViewPacket GetSwitchViewPacket()
        {

            TaskDetailsPacket pkt = new TaskDetailsPacket(m_view.Name, defaultFilterName);

            try
            {

		Lang en = Utils.LoadLanguage();

                // The lookup searches the view's file rather than m_file; the fallback treats the
                // same number as an assignment number.
                Task task = Utils.GetTaskWithID(m_view.mFile, SelectedTask);

                if (task == null)
                {
                    task = Utils.GetTaskWithAssignmentID(m_view.mFile, SelectedTask);
                }

                if (task == null)
                {
                    return pkt;
                }



		pkt.IsSummaryTask = (Boolean)task.Summary;

                pkt.TaskName = task.Name;
                pkt.Duration = task.Duration.ToString(en);
                // Only the date part is formatted, as MM/dd/yyyy, before CheckDateCorrection
                // adjusts the string.
                pkt.Start = Utils.CheckDateCorrection(task.Start.Date.ToString("MM/dd/yyyy"));
                pkt.Finish = Utils.CheckDateCorrection(task.Finish.Date.ToString("MM/dd/yyyy"));

                pkt.PercentComplete = task.PercentComplete.Percent.ToString();
                pkt.Notes = task.NotesText;

                int rescount = task.ResourceNames.Count();

                // With no resource names, the localized placeholder is sent instead of an empty
                // value.
                if (rescount > 0)
                {
                    pkt.Resources = (String)task.ResourceNames;
                }
                else
                {
                    pkt.Resources = en.ValueForKey("PVP_NoResourceAssigned");
                }

                pkt.Work = task.GetTaskFieldText(0, m_view.mFile.OptionsViewDate.Default, en);

                // An empty predecessor list is shown as the localized word for none rather than an
                // empty string.
                if (task.Predecessors.Count > 0)
                {
                    pkt.Predecessors = task.Predecessors.ToString();
                }

                else
                {
                    pkt.Predecessors = en.ValueForKey("PVP_None");
                }

                // The s-prefixed fields carry the localized captions for the values filled above.
                pkt.sStart = en.ValueForKey("kTaskFieldColumn_Start");
                pkt.sFinish = en.ValueForKey("kTaskFieldColumn_Finish");
                pkt.sDuration = en.ValueForKey("kTaskFieldColumn_Duration");
                pkt.sPercentComplete = en.ValueForKey("kInsertColumn_PercentComplete");
                pkt.sPredecessors = en.ValueForKey("kInsertColumn_Predecessors");
                pkt.sResources = en.ValueForKey("kInsertColumn_ResourceNames");
                pkt.sWork = en.ValueForKey("kTaskFieldColumn_Work");
                pkt.sNotes = en.ValueForKey("TASK_NOTES");

                return pkt;

            }

            catch (Exception e)
            {
                pkt.Error = true;
                pkt.ErrorMessage = e.Message;
                return pkt;
            }
        }
    }
}
