/*
 * Builds the open project's task hierarchy as nested tree nodes and turns it into a JSON array for
 * a client-side checkbox tree, along with the dialog captions. CreateTasksTreeNode links each task
 * to a parent by outline level and marks tasks already in the active view as checked. It then
 * passes the root to CreateTreeData, whose recursive GenerateJson writes into the shared
 * StringBuilder.
 */
using System;
using System.Text;
using System.Web;
using Velvario.MPPPCL.Mpp;
using Velvario.MPPPCL.TP;
using Velvario.MPPPCL.Util;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.Web.AJAX
{
    /// <summary>
    /// Packet used for Add Tasks To Timeline Dialog
    /// </summary>
    public class AddTasksToTimelinePacket : Packet
    {
        public string TreeData; 
        public String AddTasksToTimelineLabel;
        public String SelectTasksLabel;
        public String OkLabel;
        public String CancelLabel;

        /// <summary>
        /// Set when the summary task is hidden. The placeholder root then carries Tag -1, and
        /// GenerateJson hides its checkbox.
        /// </summary>
        private bool hasArtificialRoot = false;

        /// <summary>
        /// Never cleared, so a second CreateTreeData call on the same instance appends another
        /// array after the first.
        /// </summary>
        private StringBuilder sb; 

        public AddTasksToTimelinePacket()
        {
            sb = new StringBuilder();            
        }

        /// <summary>
        /// Create the Tree Data where TreeData is the json data on the client to create a representation of all the tasks as a tree 
        /// </summary>
        public void CreateTasksTreeNode()
        {
            Lang lang = Velvario.Web.Utils.LoadLanguage();
            MPPFile mppProject = Velvario.Web.Utils.OpenMppFile(String.Empty, String.Empty, lang);
            ViewData view = mppProject.ActiveViewData;
            ArrayList tasks = mppProject.AllTasks;


            AddTasksToTimelineLabel = Velvario.Web.Utils.LangValue(lang, "kTimeline_AddTasks");
            SelectTasksLabel = Velvario.Web.Utils.LangValue(lang, "kTimeline_SelectTasks");
            OkLabel = Velvario.Web.Utils.LangValue(lang, "kOK");
            CancelLabel =  Velvario.Web.Utils.LangValue(lang, "kCancel");

            System.Windows.Forms.TreeNode root = null;

            if (mppProject.AllTasks == null)
                return;

            int current_level = 0;
            System.Windows.Forms.TreeNode current_tn;

            System.Windows.Forms.TreeNode last_tn = null;

            // check if summary task is shown if not we create a pseudo root 
            Velvario.MPPPCL.Mpp.Task projectTask = null;
            // Chooses the name for a placeholder root: the file's project task, else the task with
            // unique ID 0 (which is also stored back as the project task), else the first task.
            if (mppProject.ProjectTask == null)
            {
                if (mppProject.TasksUniqueIDs.Contains(0))
                    projectTask = mppProject.ProjectTask = (Velvario.MPPPCL.Mpp.Task)mppProject.TasksUniqueIDs[0];
                else
                    projectTask = (Velvario.MPPPCL.Mpp.Task)mppProject.AllTasks[0];
            }
            else
                projectTask = mppProject.ProjectTask;

            if (!mppProject.ProjectHeader.ShowProjectSummaryTask)
            {
                hasArtificialRoot = true;
                root = new System.Windows.Forms.TreeNode(projectTask.Name, new System.Windows.Forms.TreeNode[] { });
                root.Tag =  -1;
                current_level = 0;
                last_tn = root;
            }

            for (int i = 0; i < mppProject.AllTasks.Count; i++)
            {
                Velvario.MPPPCL.Mpp.Task t = (Velvario.MPPPCL.Mpp.Task)mppProject.AllTasks[i];
                current_tn = new System.Windows.Forms.TreeNode(t.Name, new System.Windows.Forms.TreeNode[] { });
                current_tn.Tag = t.ID;

                if (mppProject.AllTasks != null && mppProject.ActiveViewData.AllTasks != null && mppProject.ActiveViewData.AllTasks.Contains(t))
                    current_tn.Checked = true;

                // With a placeholder root, a first task with unique ID 0 is the summary itself and
                // is skipped. Without a placeholder, the first task becomes the root, and its
                // outline level is the baseline.
                if (i == 0 && hasArtificialRoot && t.UniqueID == 0)
                    continue;
                if (i == 0 && !hasArtificialRoot)
                {
                    root = current_tn;
                    current_level = t.OutlineLevel;
                    last_tn = root;
                    continue;
                }

                // A deeper task becomes a child of the previous node even when it skips levels,
                // e.g. level 1 followed by level 3.
                if (t.OutlineLevel > current_level)
                {
                    last_tn.Nodes.Add(current_tn);
                }
                else if (t.OutlineLevel == current_level)
                {
                    last_tn.Parent.Nodes.Add(current_tn);
                }
                else if (t.OutlineLevel < current_level)
                {
                    // Climbs one parent per level of difference, starting above the previous
                    // node's parent. Example: previous node at level 3, new task at level 1: start
                    // at the level-2 parent, step up twice to the level-0 node, which adopts the
                    // task.
                    System.Windows.Forms.TreeNode parent_tn = last_tn.Parent;
                    for (int level = t.OutlineLevel; level < current_level; level++)
                        parent_tn = parent_tn.Parent;
                    parent_tn.Nodes.Add(current_tn);

                }
                last_tn = current_tn;

                current_level = t.OutlineLevel;
            }

            TreeData = CreateTreeData(root);
        }

        /// <summary>
        /// Create the json data needed on the client for the tree structure
        /// </summary>
        /// <param name="root">Root MPP node</param>
        /// <returns>Json data for tasks tree</returns>
        public string CreateTreeData(System.Windows.Forms.TreeNode root)
        {
            // Wraps the root object in brackets, so the client gets a one-element array with
            // everything else nested as children.
            sb.Append("[");
            GenerateJson(root);
            sb.Append("]");

            return sb.ToString();
        }


        /// <summary>
        /// Create the json data needed on the client for the tree structure
        /// </summary>
        /// <param name="treeNode">Root MPP node</param>
        private void GenerateJson (System.Windows.Forms.TreeNode treeNode)
        {

            // Writes a comma before each node except a parent's first child. Tag is an object, so
            // != compares references, and the first child, compared with its own Tag, gets no
            // comma.
            if (treeNode.Parent != null && treeNode.Parent.Nodes[0].Tag != treeNode.Tag)
            {
                sb.Append(",");
            }
            sb.Append("{ \"title\": ");
            sb.Append("\"" +  HttpUtility.JavaScriptStringEncode(treeNode.Text) + "\"");
            sb.Append(",");
            sb.Append("\"key\": ");
            sb.Append("\"" + treeNode.Tag + "\"");
            sb.Append(",");
            sb.Append("\"select\": ");
            // The placeholder root is written as unselected, without a checkbox and unselectable.
            if ((hasArtificialRoot) && ((int)treeNode.Tag == -1))
            {
                sb.Append("false");
                sb.Append(",");
                sb.Append("\"hideCheckbox\": ");
                sb.Append("true");
                sb.Append(",");
                sb.Append("\"unselectable\": ");
                sb.Append("true");

            }
            else
                sb.Append(treeNode.Checked ? "true" : "false");
            sb.Append(",");
            sb.Append("\"expanded\": ");
            sb.Append("true");

            // Leaf objects get no children key at all.
            if (treeNode.Nodes.Count > 0)
            {
                sb.Append(",");
                sb.Append("\"children\": ");
                sb.Append("[");
            }

            foreach (System.Windows.Forms.TreeNode tn in treeNode.Nodes)
            {
                GenerateJson(tn);
            }

            if (treeNode.Nodes.Count > 0)
            {
                sb.Append("]");
            }

            sb.Append("}");

        }
    }
}
