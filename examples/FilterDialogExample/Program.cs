using System;
using System.IO;
using System.Windows.Forms;
using EltaVo;
using Velvario.MPPPCL.Mpp;
using ArrayList = Velvario.MPPPCL.Support.Collections.ArrayList;

// Reads a plan, asks the values of its interactive filters Date Range and Using Resource with
// EltaVo's FilterValuesDialog, prints the tasks that pass, fills the date-format pick list and
// shows an error box. Usage: FilterDialogExample.exe [plan.xml], default tests/data/Sample.xml.
class Program
{
  [STAThread]
  static void Main(string[] args)
  {
    ErrorHandler.product = "EltaVo example";
    string bin = AppDomain.CurrentDomain.BaseDirectory;
    var lang = new Lang();
    using (Stream s = File.OpenRead(Path.Combine(bin, "English.lang")))
      lang.LoadLangFile(s);
    // The standard views and filters come from the template, as in the site's TViews.SetGlobals.
    string template = Path.Combine(bin, "startENG.dat");
    var global = new MPPFile(template, 0, lang);
    global.OptionsViewDate = new OptionsViewDate(lang);
    global.Reprocess(StreamUtils.GetReadStream(template));
    MPPFile.Global = new GlobalXml(global);
    string path = args.Length > 0 ? args[0] : "tests/data/Sample.xml";
    var file = new MPPFile(StreamUtils.GetReadStream(path), path, lang, false);

    // Date Range: the dialog through ControlUtils, then the filter with the values typed.
    string dateRangeName = lang.ValueForKey("kFRMFilter_Filters_DateRange");
    ArrayList tasks = file.AllTasks;
    foreach (Filter f in file.Filters)
      if (f.Name == dateRangeName && ControlUtils.ShowDialog(new FilterValues(f, file)) == DialogResult.OK)
        tasks = f.FilterList(file.AllTasks, false, "");
    // Using Resource: FilterListValues asks its value and applies it in one call.
    tasks = FilterValuesDialog.FilterListValues(file, lang.ValueForKey("kFRMFilter_Filters_UsingResource"), tasks, ClassType.Task);
    Console.WriteLine("Tasks that pass: " + tasks.Count);
    foreach (Task t in tasks)
      Console.WriteLine("  " + t.ID + " " + t.Name + "  " + t.Start.Date.ToShortDateString() + " - " + t.Finish.Date.ToShortDateString() + "  " + t.GetTaskFieldText(49, 0, lang));

    var combo = new ComboBox();
    ControlUtils.Fill(file, file.OptionsViewDate, combo, 0xff, true);
    Console.WriteLine("Date formats: " + combo.Items.Count + ", selected: " + combo.Text);
    foreach (object item in combo.Items)
      Console.WriteLine("  " + item);

    // A binary .mpp is refused by the reader; its message is shown as EltaVo's callers show errors.
    try { new MPPFile(new MemoryStream(new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 }), "Old plan.mpp", lang, false); }
    catch (Exception e) { ErrorHandler.ShowMessage(e.Message); }
  }
}
