/*
 * Print settings that never touch a physical printer: the constructor flags physical printers as
 * ignored before running the shared initialisation, the printer and margin getters return null,
 * and every setter and clone method does nothing.
 */
using Velvario.MPPPCL.Mpp;
using System.Drawing;
using System.Drawing.Printing;

namespace Velvario.Web.Print
{
    public class AdvancedPrintSettings_NoPrinter : AdvancedPrintSettings
    {
        public Size PageSizePixels = new Size(300, 200);

        public AdvancedPrintSettings_NoPrinter(SettingType SType, ScreenTypes mSType, ViewData View)
        {
            // Set before Init so that Init already runs with the flag set.
            IgnorePhysicalPrinters = true;
            Init(SType, mSType, View);
        }

        public override PrinterSettings GetPrinterSettings()
        {
            // Callers must handle a null result.
            return null;
        }

        public override void ResetFromClone()
        {

        }

        public override void SetClone()
        {

        }

        public override void SetPageSettings(PageSettings ps)
        {

        }

        public override void SetPrinterSettings(PrinterSettings p)
        {
        }

        public override void SetMargins(Margins m)
        {
        }


        public override void ConstructSettingsAndMargins(int margins)
        {
        }

        public override Margins GetMargins()
        {
            // Null rather than empty margins, so callers must check.
            return null;
        }
    }
}
