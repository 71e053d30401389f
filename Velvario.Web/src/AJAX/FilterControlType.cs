namespace Velvario.Web.AJAX
{
    /// <summary>
    /// Control the page shows for a filter dialog entry.
    /// </summary>
    public enum FilterControlType
    {
        NotSpecified,
        Textbox,
        Combo,
        DatetimePicker
    }
}
