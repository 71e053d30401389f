// Part of the stand-in for the maker's library (Velvario.MPPPCL): namespaces that the code imports with no type of them in use.
namespace Velvario.MPPPCL { internal class __NsMarker_MPPPCL {} }
namespace Velvario.MPPPCL.CloudStorage { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Data { internal class __NsMarker {} }
namespace Velvario.MPPPCL.DataModel { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Export { internal class __NsMarker {} }
namespace Velvario.MPPPCL.FileManagement { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Import { internal class __NsMarker {} }
namespace Velvario.MPPPCL.JSON { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Library { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Message { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Mpp.ExchangeFormats.MetaKernel { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Mpp.File_Interface.Export { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Mpp.View { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Print { internal class __NsMarker {} }
namespace Velvario.MPPPCL.ProjectManagement { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Report { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Resources { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Support { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Support.File { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Support.File_Interface.Convert.ToCalendar { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Support.Graphics { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Support.IO { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Support.Library { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Support.MPXJ { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Support.WindowsForm { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Support.Zip { internal class __NsMarker {} }
namespace Velvario.MPPPCL.TP { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Tools { internal class __NsMarker {} }
namespace Velvario.MPPPCL.UI { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Util { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Xml { internal class __NsMarker {} }
namespace Velvario.MPPPCL.XmlData { internal class __NsMarker {} }
namespace Velvario.MPPPCL.Drawing
{
    public class Api {
    }
}
