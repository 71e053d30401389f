// Part of the Project Server stand-in: the plans it serves, read from Microsoft Project XML (MSPDI) files in a folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ProjectServerStandIn
{
    /// <summary>One MSPDI element (the project, a task, a resource, an assignment or a baseline) with typed readers.</summary>
    internal sealed class Item
    {
        public readonly XElement Element;

        public Item(XElement element)
        {
            Element = element;
        }

        private XElement Child(string name)
        {
            return Element == null ? null : Element.Element(Element.Name.Namespace + name);
        }

        public bool Has(string name)
        {
            XElement e = Child(name);
            return e != null && e.Value.Length > 0;
        }

        public string Text(string name)
        {
            XElement e = Child(name);
            return e == null ? "" : e.Value;
        }

        public int Int(string name, int fallback = 0)
        {
            return Has(name) ? (int)Math.Round(Number(name)) : fallback;
        }

        public double Number(string name, double fallback = 0)
        {
            return Has(name) ? double.Parse(Text(name), NumberStyles.Float, CultureInfo.InvariantCulture) : fallback;
        }

        public bool Bool(string name, bool fallback = false)
        {
            if (!Has(name)) return fallback;
            string v = Text(name);
            return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The date, or DateTime.MinValue when the plan has none.</summary>
        public DateTime Date(string name)
        {
            return Has(name) ? XmlConvert.ToDateTime(Text(name), XmlDateTimeSerializationMode.Unspecified) : DateTime.MinValue;
        }

        /// <summary>An MSPDI duration (PT8H0M0S); zero when the plan has none.</summary>
        public TimeSpan Span(string name)
        {
            return Has(name) ? XmlConvert.ToTimeSpan(Text(name)) : TimeSpan.Zero;
        }

        /// <summary>The baseline with that number (MSPDI Baseline child element), empty when there is none.</summary>
        public Item Baseline(int number)
        {
            if (Element != null)
            {
                foreach (XElement b in Element.Elements(Element.Name.Namespace + "Baseline"))
                {
                    if (new Item(b).Int("Number") == number) return new Item(b);
                }
            }
            return new Item(null);
        }
    }

    internal sealed class Link
    {
        public Guid Uid;
        public Item Predecessor;
        public Item Successor;
        public int Type;
        public int Lag;
        public int LagFormat;
    }

    /// <summary>A plan file as a server project: its header, tasks, resources, assignments and links.</summary>
    internal sealed class Plan
    {
        public int Id;
        public Guid Uid;
        public string Name;
        public string Path;
        public Item Header;
        public readonly List<Item> Tasks = new List<Item>();
        public readonly List<Item> Resources = new List<Item>();
        public readonly List<Item> Assignments = new List<Item>();
        public readonly List<Link> Links = new List<Link>();
        public readonly List<Item> Calendars = new List<Item>();

        public DateTime LastSaved
        {
            get { return Header.Has("LastSaved") ? Header.Date("LastSaved") : File.GetLastWriteTime(Path); }
        }

        public DateTime Created
        {
            get { return Header.Has("CreationDate") ? Header.Date("CreationDate") : LastSaved; }
        }

        public string Title
        {
            get { return Header.Has("Title") ? Header.Text("Title") : Name; }
        }

        public string CalendarName
        {
            get
            {
                Item c = Calendars.FirstOrDefault(x => x.Int("UID") == Header.Int("CalendarUID", 1));
                return c != null ? c.Text("Name") : "Standard";
            }
        }

        /// <summary>The default start or finish time (MSPDI hh:mm:ss) on the project's start date.</summary>
        public DateTime DefaultTime(string name, string fallback)
        {
            DateTime day = Header.Has("StartDate") ? Header.Date("StartDate").Date : LastSaved.Date;
            string text = Header.Has(name) ? Header.Text(name) : fallback;
            return day + TimeSpan.Parse(text, CultureInfo.InvariantCulture);
        }

        public int FiscalYearStartMonth
        {
            get { return Header.Int("FYStartDate", 1); }
        }

        public Guid TaskUid(Item task)
        {
            return MakeGuid(Uid + "/task/" + task.Int("UID"));
        }

        public Guid ResourceUid(Item resource)
        {
            return MakeGuid(Uid + "/resource/" + resource.Int("UID"));
        }

        public Guid AssignmentUid(Item assignment)
        {
            return MakeGuid(Uid + "/assignment/" + assignment.Int("UID"));
        }

        public Item TaskByUid(int uid)
        {
            return Tasks.FirstOrDefault(t => t.Int("UID") == uid);
        }

        public Item ResourceByUid(int uid)
        {
            return Resources.FirstOrDefault(r => r.Int("UID") == uid);
        }

        /// <summary>The kind of a custom field (Text, Number, Flag, Date, Start, Finish, Duration, Cost...) from the plan's definitions.</summary>
        public string CustomFieldKind(int fieldId)
        {
            XNamespace ns = Header.Element.Name.Namespace;
            XElement definitions = Header.Element.Element(ns + "ExtendedAttributes");
            if (definitions == null) return null;
            foreach (XElement d in definitions.Elements(ns + "ExtendedAttribute"))
            {
                Item definition = new Item(d);
                if (definition.Int("FieldID") == fieldId) return definition.Text("FieldName").TrimEnd("0123456789".ToCharArray());
            }
            return null;
        }

        /// <summary>A fixed Guid for a name, so that every run gives the same ids.</summary>
        public static Guid MakeGuid(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        public static Plan Load(string path, int id)
        {
            XElement root = XElement.Load(path);
            if (root.Name.LocalName != "Project") throw new XmlException(path + " is not a Microsoft Project XML file.");
            XNamespace ns = root.Name.Namespace;
            Plan plan = new Plan();
            plan.Id = id;
            plan.Path = path;
            plan.Name = System.IO.Path.GetFileNameWithoutExtension(path);
            // The project uid is derived from the file name alone, so renaming a plan file gives
            // it a new uid. A real server keeps a project's uid when the project is renamed.
            plan.Uid = MakeGuid("plan/" + plan.Name);
            plan.Header = new Item(root);
            XElement calendars = root.Element(ns + "Calendars");
            if (calendars != null) plan.Calendars.AddRange(calendars.Elements(ns + "Calendar").Select(e => new Item(e)));
            XElement tasks = root.Element(ns + "Tasks");
            if (tasks != null) plan.Tasks.AddRange(tasks.Elements(ns + "Task").Select(e => new Item(e)));
            // A server keeps the rolled-up dates of its summary tasks, which a plan file may leave out: the earliest start
            // and the latest finish of the tasks under the summary.
            for (int i = plan.Tasks.Count - 1; i >= 0; i--)
            {
                Item summary = plan.Tasks[i];
                List<Item> under = plan.Tasks.Skip(i + 1).TakeWhile(t => t.Int("OutlineLevel") > summary.Int("OutlineLevel")).ToList();
                if (!summary.Bool("Summary") || under.Count == 0) continue;
                if (!summary.Has("Start") && under.Any(t => t.Has("Start"))) summary.Element.Add(new XElement(ns + "Start", under.Where(t => t.Has("Start")).Min(t => t.Date("Start"))));
                if (!summary.Has("Finish") && under.Any(t => t.Has("Finish"))) summary.Element.Add(new XElement(ns + "Finish", under.Where(t => t.Has("Finish")).Max(t => t.Date("Finish"))));
            }
            // Resource 0 is Project's "unassigned" placeholder; servers do not list it.
            XElement resources = root.Element(ns + "Resources");
            if (resources != null)
            {
                plan.Resources.AddRange(resources.Elements(ns + "Resource").Select(e => new Item(e))
                    .Where(r => r.Int("UID") > 0 && !r.Bool("IsNull")));
            }
            XElement assignments = root.Element(ns + "Assignments");
            if (assignments != null)
            {
                plan.Assignments.AddRange(assignments.Elements(ns + "Assignment").Select(e => new Item(e))
                    .Where(a => plan.TaskByUid(a.Int("TaskUID")) != null && plan.ResourceByUid(a.Int("ResourceUID", -1)) != null));
            }
            foreach (Item successor in plan.Tasks)
            {
                foreach (XElement p in successor.Element.Elements(ns + "PredecessorLink"))
                {
                    Item link = new Item(p);
                    Item predecessor = plan.TaskByUid(link.Int("PredecessorUID"));
                    if (predecessor == null || link.Bool("CrossProject")) continue;
                    plan.Links.Add(new Link
                    {
                        Uid = MakeGuid(plan.Uid + "/link/" + predecessor.Int("UID") + "/" + successor.Int("UID")),
                        Predecessor = predecessor,
                        Successor = successor,
                        Type = link.Int("Type", 1),
                        Lag = link.Int("LinkLag"),
                        LagFormat = link.Int("LagFormat", 7)
                    });
                }
            }
            return plan;
        }
    }

    /// <summary>The plans folder: every *.xml file in it, numbered 1..n in name order.</summary>
    internal sealed class PlanStore
    {
        private readonly string folder;

        public PlanStore(string folder)
        {
            this.folder = folder;
        }

        public List<Plan> All()
        {
            List<Plan> plans = new List<Plan>();
            if (!Directory.Exists(folder)) return plans;
            string[] files = Directory.GetFiles(folder, "*.xml");
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                try
                {
                    plans.Add(Plan.Load(file, plans.Count + 1));
                }
                catch (XmlException)
                {
                    // Not a plan: skipped.
                }
            }
            return plans;
        }

        public Plan ByUid(Guid uid)
        {
            return All().FirstOrDefault(p => p.Uid == uid);
        }

        public Plan ByName(string name)
        {
            return All().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
