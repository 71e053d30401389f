/*
 * Wraps a task and its view for the network diagram. It holds a parent, a child list and a grid
 * position that calling code fills in, and exposes task fields as read-only properties. Parent and
 * Children carry ScriptIgnore, so JavaScriptSerializer leaves them out. This keeps the
 * parent-child references from forming a cycle in the output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Velvario.MPPPCL.Mpp;
using System.Web.Script.Serialization;

namespace Velvario.Web
{
    public class NetworkDiagramTask
    {
        ViewData view;
        Task task;
        Lang lang;
        private NetworkDiagramTask m_Parent;
        private List<NetworkDiagramTask> m_Children;
        private Point m_Position;
        public NetworkDiagramTask(ViewData view, Task task)
        {
            this.task = task;
            this.view = view;
            // task must not be null, since its ParentFile's Lang is read right away.
            this.lang = task.ParentFile.Lang;
            this.m_Children = new List<NetworkDiagramTask>();
        }

        [ScriptIgnore]
        public NetworkDiagramTask Parent
        {
            get
            {
                return m_Parent;
            }
            set
            {
                m_Parent = value;
            }
        }
        [ScriptIgnore]
        public List<NetworkDiagramTask> Children
        {
            get
            {
                return m_Children;
            }
        }
        public Point Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                m_Position = value;
            }
        }
        /// <summary>
        /// Rows spanned by this node and its subtree, in Position.Y units. A leaf counts as 1.
        /// Otherwise the result is the farthest child bottom, which is the child's Y offset plus
        /// its own Height. Example: at Y=2, with children at Y=2 (height 1) and Y=4 (height 2), the
        /// result is max(0+1, 2+2) = 4.
        /// </summary>
        public int Height
        {
            get
            {
                if (Children.Count == 0)
                    return 1;

                int h = 0;
                foreach (NetworkDiagramTask child in Children)
                    if (h < ((child.Position.Y - Position.Y) + child.Height))
                        h = (child.Position.Y - Position.Y) + child.Height;

                // Children placed above this node give negative offsets, and Math.Max keeps the
                // result at no less than 1.
                return Math.Max(1, h);
            }
        }

        public int TaskId
        {
            get
            {
                return task.ID;
            }
        }

        public int TaskUniqueId
        {
            get
            {
                return task.UniqueID;
            }
        }

        public bool isNull
        {
            get
            {
                return task.IsNull;
            }
        }

        public int OutlineLevel
        {
            get
            {
                return task.OutlineLevel;
            }
        }

        public bool isSummary
        {
            get
            {
                return task.Summary.Bool;
            }
        }

        public bool isCollapsed
        {
            get
            {
                return task.Collapsed;
            }
        }

    }
}
