namespace Velvario.Web.AJAX
{
    /// <summary>
    /// Kind of value a filter dialog entry asks for.
    /// </summary>
    public enum FilterValueType
    {
        NotSpecified,
        Strings,
        Dates,
        Integers,
        Decimals
    }
}
