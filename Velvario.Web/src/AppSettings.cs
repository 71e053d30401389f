/*
 * Loads the application's web.config into memory with its whitespace kept, and lets callers read,
 * change, add and remove appSettings "add" entries by key. Nothing reaches disk until Save writes
 * the whole document back. The constructor needs a current HttpContext. Insert places a new entry
 * after a comment node, such as one returned by GetComment or CreateComment.
 */
using System.Web;
using System.Xml;

namespace Velvario.Web
{
	//Wrapper around web.config for easy update of AppSettings
	public class AppSettings
	{
		private string Name;
		private XmlDocument cfgDoc;
		private XmlNode node;
		private XmlWhitespace mNewLine;
		
		public AppSettings()
		{
			this.Name = HttpContext.Current.Server.MapPath("~/web.config"); 
			this.cfgDoc = new XmlDocument();
			// Keeping whitespace means Save writes the file back with its existing indentation and
			// line breaks.
			this.cfgDoc.PreserveWhitespace = true;
			this.cfgDoc.Load(Name); 
			// SelectSingleNode returns only the first appSettings element, so any later ones are
			// never used.
			this.node = cfgDoc.SelectSingleNode("//appSettings"); 
			// This is a template that is cloned for each insertion, because an XmlNode can have
			// only one parent.
			this.mNewLine = cfgDoc.CreateWhitespace("\r\n\t\t");
		
		}
		
		public void Set(string key, string value)
		{
			XmlElement el = (XmlElement) node.SelectSingleNode("//add[@key='" + key + "']");
			// When no entry matches, el is null and SetAttribute throws, so Set only updates
			// existing keys.
			el.SetAttribute("value",value);
		}
		
		public string Get(string key)
		{
			XmlElement el = (XmlElement) node.SelectSingleNode("//add[@key='" + key + "']");
			if (el == null)
			{
				// A missing key gives an empty string, the same as an entry whose value is empty.
				return "";
			}
			return el.GetAttribute("value");
		}
		
		public bool Remove(string key)
		{
			
			XmlElement el = (XmlElement) node.SelectSingleNode("//add[@key='" + key + "']");
			
			if (el != null)
			{
		           // Removing the whitespace before the entry as well keeps the file from gaining
		           // a blank line.
		           if (el.PreviousSibling.NodeType == XmlNodeType.Whitespace)
		           {
			         node.RemoveChild(el.PreviousSibling); 
		           }
		           node.RemoveChild(el);
			}
			return (el != null);
		}
		
		public void Insert(string key, string value, object comment)
		{
			XmlElement add = cfgDoc.CreateElement("add");
			add.SetAttribute("key",key);
			add.SetAttribute("value",value);
			
			
			// The comment node must be a child of appSettings, because it is the reference node.
			// The result is comment, newline, then the new entry.
			XmlNode copyNewLine = node.InsertAfter(mNewLine.Clone(), (XmlNode) comment); 
			node.InsertAfter(add, copyNewLine); 
			
		}
		
		public XmlComment GetComment(string comment)
		{
			XmlComment c  = null;
			
			foreach (XmlNode n in node.ChildNodes)
			{
				// OuterXml includes the comment delimiters, so the text is matched anywhere inside
				// the comment. The result is null when no comment matches.
				if (n.NodeType == XmlNodeType.Comment && n.OuterXml.IndexOf(comment) != -1)
				{
					c = (XmlComment) n;
					break;
				}
			}
			
			return c;
			
		}
		
		public XmlComment CreateComment(string comment)
		{
			XmlComment c;
			XmlComment newComment = cfgDoc.CreateComment(comment); 
			
			//Format node with blank space before adding comment 
			node.AppendChild(cfgDoc.CreateWhitespace("\t"));
			c = (XmlComment) node.AppendChild(newComment);
			node.AppendChild(mNewLine.Clone()); 
			// Ending with a newline and one tab indents the closing appSettings tag one level.
			node.AppendChild(cfgDoc.CreateWhitespace("\r\n\t")); 
			
			return c; 
			
		}


		public void Save()
		{
			cfgDoc.Save(Name);
		}
		
		
	}
}
