// Part of the stand-in for the maker's library (Velvario.MPPPCL): compares two versions of a plan (MPPFile.Compare).
using System;
using System.Collections.Generic;
using Velvario.MPPPCL.Support.Collections;

namespace Velvario.MPPPCL.Mpp
{
    internal static class MspdiCompare
    {
        // Fields shown as they are, without a previous value beside them: ID, Unique ID, Indicators.
        static readonly int[] Plain = { 23, 86, 205 };

        /// <summary>
        /// Compares the file with an earlier version (other) on the fields of a task table.
        /// Tasks are matched by unique ID. The Task Sheet view gets one row per task of either
        /// file: a copy of the current task (of the earlier one for a deleted task) whose free Text
        /// fields hold the earlier texts of the compared fields and the kind of change. The table
        /// "{kCompare_Table}{table}" (in file.Tables) shows each compared field, its earlier text
        /// beside it, and the change.
        /// </summary>
        internal static void Compare(MPPFile file, MPPFile other, string tableName)
        {
            Lang lang = file.Lang;
            Table baseTable = FindTable(file, tableName);
            List<int> fields = new List<int>();
            foreach (Column c in baseTable.Columns)
            {
                if (Array.IndexOf(Plain, c.FieldType) < 0 && !fields.Contains(c.FieldType) && MPPFields.Find(c.FieldType, ClassType.Task) != null)
                {
                    fields.Add(c.FieldType);
                }
            }

            // Free text fields (Text30, Text29 ...) for the earlier values and the change.
            List<FieldInfo> free = new List<FieldInfo>();
            for (int i = 30; i >= 1 && free.Count < fields.Count + 1; i--)
            {
                FieldInfo f = MPPFields.Find("Text" + i, ClassType.Task);
                if (f != null && f.Property != null && !fields.Contains(f.Id))
                {
                    free.Add(f);
                }
            }
            while (fields.Count > free.Count - 1 && fields.Count > 0)
            {
                fields.RemoveAt(fields.Count - 1);
            }
            FieldInfo statusField = free.Count > 0 ? free[free.Count - 1] : null;

            int datePattern = file.OptionsViewDate != null ? file.OptionsViewDate.Default : 0;
            ArrayList rows = new ArrayList();
            HashSet<int> matched = new HashSet<int>();
            foreach (Task task in file.AllTasks)
            {
                if (task.IsNull) continue;
                Task earlier = other == null ? null : other.getTaskByUniqueID(task.UniqueID);
                if (earlier != null && earlier.IsNull) earlier = null;
                if (earlier != null) matched.Add(earlier.UniqueID);
                rows.Add(Row(file, task, earlier, fields, free, statusField, datePattern, lang,
                    earlier == null ? "kCompare_Added" : null));
            }
            if (other != null)
            {
                foreach (Task earlier in other.AllTasks)
                {
                    if (earlier.IsNull || matched.Contains(earlier.UniqueID)) continue;
                    rows.Add(Row(file, null, earlier, fields, free, statusField, datePattern, lang, "kCompare_Deleted"));
                }
            }

            Table table = new Table();
            table.Name = Text(lang, "kCompare_Table") + tableName;
            table.ResourceFlag = false;
            table.ShowInMenu = false;
            foreach (Column c in baseTable.Columns)
            {
                if (Array.IndexOf(Plain, c.FieldType) >= 0)
                {
                    table.Columns.Add(new Column(table, c.FieldType, c.Width, c.AlignTitle, c.AlignData, c.Title, c.TextWrapping));
                }
            }
            Dictionary<int, string> titles = file.Column_Titles.TASK_COLUMNS;
            for (int i = 0; i < fields.Count; i++)
            {
                string title;
                if (titles == null || !titles.TryGetValue(fields[i], out title)) title = "";
                table.Columns.Add(new Column(table, fields[i], 12, 2, 1, title + " (" + Text(lang, "kCompare_Current") + ")", false));
                table.Columns.Add(new Column(table, free[i].Id, 12, 2, 1, title + " (" + Text(lang, "kCompare_Previous") + ")", false));
            }
            if (statusField != null)
            {
                table.Columns.Add(new Column(table, statusField.Id, 12, 2, 1, Text(lang, "kCompare_Change"), false));
            }
            for (int i = file.Tables.Count - 1; i >= 0; i--)
            {
                Table t = file.Tables[i] as Table;
                if (t != null && t.Name == table.Name) file.Tables.RemoveAt(i);
            }
            file.Tables.Add(table);
            MPPFile.AddCompareTable(table);
            file.CompareRows = rows;

            ViewData sheet;
            if (file.Views != null && file.Views.TryGetValue(Text(lang, "kView_Task_Sheet"), out sheet))
            {
                sheet.AllTasks = rows;
            }
        }

        static string Text(Lang lang, string key)
        {
            return lang == null ? key : lang.ValueForKey(key);
        }

        // The file's task table of that name, the template's, or ID/Name/Duration/Start/Finish.
        static Table FindTable(MPPFile file, string name)
        {
            if (file.Tables != null)
            {
                foreach (object o in file.Tables)
                {
                    Table t = o as Table;
                    if (t != null && !t.ResourceFlag && t.Name == name) return t;
                }
            }
            Table table = new Table(name, false, file.Lang);
            if (table.Columns.Count == 0)
            {
                foreach (int id in new[] { 23, 14, 29, 35, 36 })
                {
                    table.Columns.Add(new Column(table, id, 12, 2, 1, null, false));
                }
            }
            return table;
        }

        static Task Row(MPPFile file, Task current, Task earlier, List<int> fields, List<FieldInfo> free, FieldInfo statusField,
            int datePattern, Lang lang, string statusKey)
        {
            Task row = (Task)(current ?? earlier).Clone();
            bool changed = false;
            for (int i = 0; i < fields.Count; i++)
            {
                string before = earlier == null ? "" : earlier.GetTaskFieldText(fields[i], datePattern, lang) ?? "";
                string now = current == null ? "" : current.GetTaskFieldText(fields[i], datePattern, lang) ?? "";
                if (current != null && earlier != null && before != now) changed = true;
                free[i].Property.SetValue(row, before, null);
            }
            if (current == null)
            {
                // A deleted task shows nothing as its current values.
                foreach (int id in fields)
                {
                    FieldInfo f = MPPFields.Find(id, ClassType.Task);
                    if (f != null && f.Property != null && f.Property.CanWrite && !f.Property.PropertyType.IsValueType)
                    {
                        f.Property.SetValue(row, f.Property.PropertyType == typeof(string) ? (object)"" : null, null);
                    }
                }
            }
            if (statusKey == null && changed) statusKey = "kCompare_Changed";
            if (statusField != null)
            {
                statusField.Property.SetValue(row, statusKey == null ? "" : Text(lang, statusKey), null);
            }
            row.ParentFile = file;
            return row;
        }
    }
}
