/*
 * Carries a file properties dialog: a caption for each property, the property values such as
 * subject, author and comments, and the document contents.
 */
namespace Velvario.Web.AJAX
{
	using System.Web;

	/// <summary>
	/// Summary description for FilePropertyPacket.
	/// </summary>
	public class FilePropertiesPacket : Packet
	{
		public string Properties;
		public string Summary;
		public string Contents;

		public string Subject;
		public string Author;
		public string Title;
		public string Manager;
		public string Company;
		public string Category;
		public string Keywords;
		public string Comments;
		public string HyperLink;
		public string Document;
		public string FileName;

		public string SubjectValue;
		public string AuthorValue;
		public string ManagerValue;
		public string CompanyValue;
		public string CategoryValue;
		public string KeywordsValue;
		public string CommentsValue;
		public string HyperLinkValue;
		public string DocumentValue;
		public string DocumentContents;

		/// <summary>
		/// Only the error state is set here; every caption and value starts null.
		/// </summary>
		public FilePropertiesPacket()
		{
			Error = false;
			ErrorMessage = "";
		}
	}
}
