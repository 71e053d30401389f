using Velvario.Web.AJAX;

namespace Velvario.Web.View
{
    /// <summary>
    /// A view the page can switch to: it hands back the packet that initializes its screen.
    /// </summary>
    public interface ISwitchView
    {
        SwitchViewPacket GetSwitchViewPacket();
    }
}
