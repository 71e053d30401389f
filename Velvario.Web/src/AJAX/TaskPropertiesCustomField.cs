/*
 * Name and value of one task custom field, both starting as empty strings.
 */
namespace Velvario.Web.AJAX
{
    public class TaskPropertiesCustomField
    {
        public string CustomFieldName;
        public string Value;
        public TaskPropertiesCustomField()
        {
            Value = "";
            CustomFieldName = "";
        }
    }
}
