/*
 * Describes the dialog for links between projects: whether external predecessors and successors
 * exist, captions for the dialog and its list columns, and the two lists of rows. The constructor
 * clears the error and starts both lists empty.
 */
namespace Velvario.Web.AJAX
{
	using System;
	using System.Web;

	using Velvario.MPPPCL.Mpp;
	using Velvario.MPPPCL.Support.Collections;
	using EltaVo;

	public class InitLinksBetweenProject : Packet
	{
		public bool hasExternalPredecesors;
		public bool hasExternalSuccesors;

		public string Title;
		public string Close;
		public string Browse;
		public string All;
		public string Accept;
		public string Path;
		public string ExternalSuccesors;
		public string ExternalPredecessors;

		public string ID;
		public String Task;
		public String Type;
		public String Date;
		public String Complete;
		public String Differeces;

		public ArrayList Succesors;
		public ArrayList Predecessors;


		public InitLinksBetweenProject ()
		{
			Error = false;
			ErrorMessage = "";
			Succesors = new ArrayList ();
			Predecessors = new ArrayList ();
		}

	}

	/// <summary>
	/// One list row; its fields match the column captions above and start as empty strings.
	/// </summary>
	public class ExternalLinkListViewItem
	{
		public string ID;
		public string Task;
		public string Type;
		public string Date;
		public string Complete;
		public string Differeces;

		public ExternalLinkListViewItem ()
		{
			ID = "";
			Task = "";
			Type = "";
			Date = "";
			Complete = "";
			Differeces = "";
		}
	}
}
