/*
 * Computes a grid layout for the network diagram of the view's visible tasks and returns it as an
 * initialization packet. Each task is wrapped in a NetworkDiagramTask, placed by outline level
 * (one column right of its parent, below its previous sibling) and then by predecessors (one
 * column right of the predecessor), with a NetworkDiagramLine recorded per predecessor link.
 * sizeBlocks holds the largest column and row used so far; every placement helper takes it in and
 * returns it updated, and later tasks read it to start below what is already placed. Tasks are
 * pushed down one row at a time until no two share a cell. A final loop keeps shifting tasks until
 * every line runs from left to right.
 */
using System;
using System.Drawing;
using System.Collections;

using Velvario.MPPPCL.Mpp;
using Velvario.Web.AJAX;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Velvario.Web.View
{
    public class NetworkDiagramView : ISwitchView
    {
        private MPPFile file;
        private ViewData view;
        
        private string defaultFilterName;

        /// <summary>
        /// Throws ArgumentNullException for a null file or view; defaultFilterName is not checked
        /// and is passed through to the packet as it is.
        /// </summary>
        public NetworkDiagramView(MPPFile file, ViewData view, string defaultFilterName)
        {
            if (file == null) throw new ArgumentNullException("file");
            if (view == null) throw new ArgumentNullException("view");

            this.file = file;
            this.view = view;
            this.defaultFilterName = defaultFilterName;
        }

        /// <summary>
        /// Scans the whole array and reports whether another non-null task already sits on this
        /// task's cell. The task itself is excluded, so a task never blocks its own position.
        /// </summary>
        private Boolean PositionOccupied(NetworkDiagramTask[] tasks, NetworkDiagramTask task)
        {
            for (int i = 0; i < tasks.Length; ++i)
            {
                if (tasks[i].Position == task.Position
                    && !(task == tasks[i])
                    && tasks[i].isNull == false)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the task down one row at a time until PositionOccupied reports a free cell, then
        /// grows the extent to cover the final cell. Example: a task at (2,3) with (2,3) and (2,4)
        /// taken ends at (2,5), and a Height of 4 becomes 5. Width and Height are compared against
        /// the extent passed in, so neither ever shrinks.
        /// </summary>
        private Size SetOnPositionNotOccupied(NetworkDiagramTask[] tasks, NetworkDiagramTask task, Size sizeBlocks)
        {
            Boolean check;
            Size resultSizeBlocks = new Size(sizeBlocks.Width, sizeBlocks.Height);
            do{
                check = false;
                if (PositionOccupied(tasks, task))
                {
                    check = true;
                    task.Position = new Point(task.Position.X, task.Position.Y + 1);
                }
            } while (check);
            if (task.Position.Y > sizeBlocks.Height)
            {
                resultSizeBlocks.Height = task.Position.Y;
            }
            if (task.Position.X > sizeBlocks.Width)
            {
                resultSizeBlocks.Width = task.Position.X;
            }
            return resultSizeBlocks;
        }

        /// <summary>
        /// руками распологаем таски относительно их predecessor'ов
        /// </summary>
        public Size SetPositionAndChildrenForPredecessor(NetworkDiagramTask[] tasks, NetworkDiagramTask task,
            NetworkDiagramTask predecessor, Size sizeBlocks)
        {
            Size resultSizeBlocks = new Size(sizeBlocks.Width, sizeBlocks.Height);

            // Acts only when the predecessor is in the same column or further right. Example:
            // predecessor at X=3 and task at X=2 moves the task to X=4, and a child at X=3 is then
            // pushed to X=5. A child already at X=6 is left alone. Children are shifted before the
            // task is pushed down out of any collision.
            if (predecessor.Position.X >= task.Position.X)
            {
                task.Position = new Point(predecessor.Position.X + 1, task.Position.Y);
                foreach (NetworkDiagramTask child in task.Children)
                {
                    resultSizeBlocks = SetPositionAndChildrenForPredecessor(tasks, child, task, resultSizeBlocks);
                }
                resultSizeBlocks = SetOnPositionNotOccupied(tasks, task, resultSizeBlocks);
            }
            return resultSizeBlocks;
        }

        /// <summary>
        /// Initial Height of -1 makes the first root task land on row 1 + (-1) = 0.
        /// </summary>
        public SwitchViewPacket GetSwitchViewPacket()
        {
            //
            //  вычисляем положение каждой задачи и линков, соединяющих их (которые нужно будет в дальнейшем отрисовать)
            //
            Size sizeBlocks = new Size(0, -1);

            // networkDiagramTasks is indexed in step with tasks. The per-level array holds the
            // last placed task at each outline level, so levels at or above tasks.Count are never
            // recorded.
            IList<Task> tasks = Utils.GetVisibleTasksForView(view);
            NetworkDiagramTask[] networkDiagramTasks = new NetworkDiagramTask[tasks.Count];
            List<NetworkDiagramLine> lines = new List<NetworkDiagramLine>();
            NetworkDiagramTask[] previousNetworkDiagramTasksForOutlineLevel = new NetworkDiagramTask[tasks.Count];
            //  специально для поиска NetworkDiagramTask
            Dictionary<int, NetworkDiagramTask> networkDiagramTasksForUniqueId = new Dictionary<int, NetworkDiagramTask>(tasks.Count);

            // All wrappers are created before any placement so that a predecessor listed later
            // than its successor can still be looked up.
            for (int i = 0; i < tasks.Count; ++i)
            {
                NetworkDiagramTask newtask = new NetworkDiagramTask(view, tasks[i]);
                networkDiagramTasks[i] = newtask;
                networkDiagramTasksForUniqueId.Add(tasks[i].UniqueID, newtask);
            }

            foreach(Task task in tasks)
            {
                NetworkDiagramTask ndTask = networkDiagramTasksForUniqueId[task.UniqueID];
                // IndexOf is a linear search, so this loop costs O(n²) for n visible tasks.
                int taskIndex = tasks.IndexOf(task);

                // Null tasks keep their default position and are not recorded per level or checked
                // for collisions, though they still go into the packet.
                if (ndTask.isNull)
                {
                    continue;
                }

                //
                //  расставляем таск относительно его outline level
                //
                NetworkDiagramTask previousTask = null;
                // A recorded task one outline level up becomes the parent; the task starts one
                // column right of it on the same row.
                if (ndTask.OutlineLevel - 1 >= 0
                    && ndTask.OutlineLevel - 1 < previousNetworkDiagramTasksForOutlineLevel.Length
                    && previousNetworkDiagramTasksForOutlineLevel[ndTask.OutlineLevel - 1] != null)
                {
                    int previousOutlineLevel = ndTask.OutlineLevel - 1;
                    ndTask.Parent = previousNetworkDiagramTasksForOutlineLevel[previousOutlineLevel];
                    previousNetworkDiagramTasksForOutlineLevel[previousOutlineLevel].Children.Add(ndTask);

                        ndTask.Position = new Point(previousNetworkDiagramTasksForOutlineLevel[previousOutlineLevel].Position.X + 1,
                                previousNetworkDiagramTasksForOutlineLevel[previousOutlineLevel].Position.Y);

                    // With earlier siblings, the task moves below the previous sibling's bottom
                    // edge. Example: a sibling at Y=2 with Height 2 puts the task at Y=4 or lower.
                    if (previousNetworkDiagramTasksForOutlineLevel[previousOutlineLevel].Children.Count > 1)
                    {
                        //  второй с конца, потому что последний - это текущий таск
                        previousTask = previousNetworkDiagramTasksForOutlineLevel[previousOutlineLevel].Children[
                            previousNetworkDiagramTasksForOutlineLevel[previousOutlineLevel].Children.Count - 2];
                            ndTask.Position = new Point(ndTask.Position.X,
                                Math.Max(ndTask.Position.Y, previousTask.Position.Y + previousTask.Height));
                    }

                    // Any task but the first is kept at or below the lowest row used so far.
                    if (taskIndex > 0)
                    {
                            ndTask.Position = new Point(ndTask.Position.X, Math.Max(ndTask.Position.Y, sizeBlocks.Height));
                    }
                }
                else
                {
                        // With no recorded parent, the task starts a new row in column 0 just
                        // below everything placed so far.
                        ndTask.Position = new Point(0, 1 + sizeBlocks.Height);
                }

                if (task.UniqueIDPredecessors != null && task.UniqueIDPredecessors.Count > 0)
                {
                    //  список предшественников, уникальных ID
                    List<int> predecessorsUniqueIDList = new List<int>();
                    foreach (MPPRelation predecessor in task.UniqueIDPredecessors)
                    {
                        predecessorsUniqueIDList.Add(predecessor.RelTask.UniqueID);
                    }
                    //  массив для отметки уже проименованных
                    Boolean[] isAssigned = new Boolean[predecessorsUniqueIDList.Count];

                    // Predecessors outside the visible set are not in the dictionary and are
                    // ignored. With several predecessors, each match overwrites Position, so the
                    // last match decides the placement while every match adds a line.
                    for (int i = 0; i < predecessorsUniqueIDList.Count; ++i)
                    {
                        isAssigned[i] = false;

                        if (networkDiagramTasksForUniqueId.ContainsKey(predecessorsUniqueIDList[i]))
                        {
                            NetworkDiagramTask predecessor = networkDiagramTasksForUniqueId[predecessorsUniqueIDList[i]];

                            int identifier = predecessor.TaskId;

                            if (previousTask != null)
                            {
                                //  если identifier предшественника совпадает с любым из 
                                //  identifier-ов двух предыдущих тасков с общим outline level'ом
                                if (identifier == ndTask.TaskId || identifier == previousTask.TaskId)
                                {
                                    ndTask.Position = new Point(previousTask.Position.X + 1, previousTask.Position.Y);
                                    lines.Add(new NetworkDiagramLine(previousTask, ndTask));
                                    isAssigned[i] = true;
                                    continue;
                                }
                            }

                            //  задаем позицию для таска
                            //  если существует предыдущий таск с корректными данными предшественников
                            NetworkDiagramTask networkDiagramTaskBuffer;
                            // When the predecessor is both the task just before this one in the
                            // list and has the TaskId one lower, the task goes to the right of it
                            // on the same row.
                            if (taskIndex - 1 >= 0 
                                && taskIndex - 1 < networkDiagramTasks.Length
                                && networkDiagramTasks[taskIndex - 1].TaskId == identifier
                                && identifier == ndTask.TaskId - 1)
                            {
                                networkDiagramTaskBuffer = networkDiagramTasks[taskIndex - 1];
                                ndTask.Position = new Point(networkDiagramTaskBuffer.Position.X + 1,
                                    networkDiagramTaskBuffer.Position.Y);
                            }
                            else
                            {
                                networkDiagramTaskBuffer = predecessor;
                                // A predecessor with the same parent shares its row. Otherwise
                                // only the column follows the predecessor and the outline-based
                                // row is kept.
                                if (networkDiagramTaskBuffer != null 
                                    && networkDiagramTaskBuffer.Parent == ndTask.Parent )
                                {
                                    ndTask.Position = new Point(networkDiagramTaskBuffer.Position.X + 1,
                                        networkDiagramTaskBuffer.Position.Y);
                                }
                                else
                                {
                                    ndTask.Position = new Point(1 + networkDiagramTaskBuffer.Position.X,
                                        ndTask.Position.Y);
                                }
                            }
                            lines.Add(new NetworkDiagramLine(networkDiagramTaskBuffer, ndTask));
                            isAssigned[i]  = true;
                        }
                    }

                    //  запускаем рекурсивный поиск предшественников-родителей
                    for (int i = 0; i < predecessorsUniqueIDList.Count; ++i)
                    {
                        if (networkDiagramTasksForUniqueId.ContainsKey(predecessorsUniqueIDList[i]))
                        {
                            NetworkDiagramTask predecessor = networkDiagramTasksForUniqueId[predecessorsUniqueIDList[i]];
                            
                            sizeBlocks = SetPositionAndChildrenForPredecessor(networkDiagramTasks, ndTask, predecessor, sizeBlocks);
                            break;
                        }
                    }
                }
                // Resolves any collision for the task and extends sizeBlocks to cover its final
                // cell.
                sizeBlocks = SetOnPositionNotOccupied(networkDiagramTasks, ndTask, sizeBlocks);

                //
                //  запоминаем предыдущий таск для каждого Outline Level
                //
                if (!ndTask.isNull && ndTask.OutlineLevel < previousNetworkDiagramTasksForOutlineLevel.Length)
                {
                    previousNetworkDiagramTasksForOutlineLevel[ndTask.OutlineLevel] = ndTask;
                }
            }

            //  перепыляем на случай перевернутых линков, с учетом линейности наших диаграмм
            Boolean isCorrectLines;
            // Each pass pushes the target of every line that does not run left to right one column
            // past its source, along with the target's children. The loop ends on the first pass
            // in which every line already runs from left to right.
            do{
                isCorrectLines = true;
                foreach (NetworkDiagramLine line in lines)
                {
                    if (line.First.Position.X < line.Last.Position.X)
                    {
                        continue;
                    }
                    sizeBlocks = SetPositionAndChildrenForPredecessor(networkDiagramTasks, line.Last, line.First, sizeBlocks);
                    isCorrectLines = false;
                }
            } while (!isCorrectLines);

            // The zoom defaults to 100 the first time. The cast below needs the session value to
            // be a boxed Int32.
            if (HttpContext.Current.Session["Zoom"] == null)
            {
                HttpContext.Current.Session["Zoom"] = 100;
            }

            NetworkDiagramInitializationPacket packet = 
                new NetworkDiagramInitializationPacket(view.Name, defaultFilterName, (Int32)HttpContext.Current.Session["Zoom"]);
            // Packet tasks follow the order of the visible tasks and include the wrappers of null
            // tasks.
            packet.tasks = new List<NetworkDiagramTask>(networkDiagramTasks);
            packet.lines = lines;

            return packet;
        }
    }
}
