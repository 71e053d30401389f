namespace Velvario.Web.Print
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Velvario.MPPPCL.Mpp;
	using Velvario.MPPPCL.util;
	using Velvario.MPPPCL;

	/// <summary>
	/// Sends the opened project's active view by email as an HTML message. It uses SMTP settings
	/// and content stored in session and inherits the mppfile and mpp members that Page_Load
	/// assigns.
	/// </summary>
	public class Migrated_SendEmail : Velvario.Web.Print.SendEmail
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;

		/// <summary>
		/// Picks one of three modes from session keys: a changes summary, a share link, or a plain
		/// view with a PDF attachment. It builds a matching subject and body, sends the message,
		/// and then registers a startup script. On success or failure, that script shows an alert
		/// and asks the parent window to close its dialog.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
            Velvario.MPPPCL.Mpp.Lang l = null;
            // Declared outside the try so that finally can dispose the stream; the attachment
            // reads from it only when Send runs.
            System.IO.MemoryStream ms = null;

            try {
                mppfile = Request.QueryString["mppfile"];
                
                l = Utils.LoadLanguage();
                mpp = Utils.OpenMppFile(mppfile, string.Empty, l);
                // A missing session key throws on ToString or on the unboxing casts below, and the
                // catch block turns that error into the alert text.
                string szMailSender = Session["MailSender"].ToString();
                string szMailBCC = Session["MailBCC"].ToString();
                string szMailCustomerBody = Session["MailBody"].ToString();

                string szSMTP = Session["SMTP"].ToString();
                int nSMTPPort = (int)Session["SMTPPort"];
                bool bSMTPSSL = (bool)Session["SMTPSSL"];
                string szSMTPUser = Session["SMTPUser"].ToString();
                string szSMTPPass= Session["SMTPPass"].ToString();

                string szMailSubj;
                // Uses the project header's tab name when it is non-empty and otherwise the file
                // name. For example, ProjectTab "Plan" gives "Plan", while an empty tab falls back
                // to mFileName.
                string szFileName = mpp.ProjectHeader != null && !String.IsNullOrEmpty(mpp.ProjectHeader.ProjectTab) ? mpp.ProjectHeader.ProjectTab : mpp.mFileName;
                // These branches match the body branches below, and the order decides the mode: a
                // changes summary takes priority even when a share link is also set.
                if (Session["EmailChangesSummary"] != null)
                {
                    szMailSubj = Global.ProductName + " - " + szFileName + " ";
                    object userObj = Session["TaskUpdateUser"];
                    // A missing or empty user picks the "was updated" text; otherwise the "was
                    // updated by" text is followed by the user.
                    szMailSubj += userObj != null && userObj.ToString() != "" ? (Utils.LangValue(l, "kEmailChanges_WasUpdatedBy") + " " + userObj) : Utils.LangValue(l, "kEmailChanges_WasUpdated");
                }
                else if (Session["ShareLinkForEmail"] == null || Session["ShareLinkForEmail"].ToString() == "")
                {
                    // Only the plain-view mode puts the active view's name in the subject.
                    szMailSubj = Global.ProductName + " - " + szFileName + " - " + mpp.ActiveViewData.Name;
                }
                else
                {
                    szMailSubj = Global.ProductName + " - " + szFileName;
                }
                // Request[...] looks in the query string, form, cookies and server variables in
                // turn.
                string szMailAddress = Request["emailaddress"];

                Velvario.MPPPCL.util.StringBuilder2 sbMailBody = new StringBuilder2("<FONT face='Verdana' size='2'>");

                if (Session["EmailChangesSummary"] != null)
                {
                    sbMailBody += Utils.LangValue(l, "kEmailChanges_FirstLine");
                    sbMailBody += "<br><br>";

                    sbMailBody += Session["TaskUpdateSummaryContent"].ToString();
                }
                else if (Session["ShareLinkForEmail"] == null || Session["ShareLinkForEmail"].ToString() == "")
                {
                    sbMailBody += "Hello,";
                    sbMailBody += "<br><br>Attached please find the ";
                    sbMailBody += "<I>" + mpp.ActiveViewData.Name + "</I>";
                    sbMailBody += " view from the file ";
                    sbMailBody += "<I>" + szFileName + "</I>.";
                }
                else
                {
                    sbMailBody += Utils.LangValue(l, "kEmailLink_Invitation");
                    sbMailBody += "<br><br><a href='" + Session["ShareLinkForEmail"] + "'>" + szFileName + "</a>";
                    // The format's placeholder receives the opening anchor, and the closing tag is
                    // appended after it. The link is the share link with "tViews" replaced by
                    // "pViews", so ".../tViews/x" becomes ".../pViews/x".
                    sbMailBody += "<br><br>" + String.Format(Utils.LangValue(l, "kEmailLink_Small_Screen"), "<a href='" + Session["ShareLinkForEmail"].ToString().Replace("tViews", "pViews") + "'>") + "</a>.<br><br>";
                }

    	        // The footer is appended in every mode but is dropped along with the rest of the
    	        // generated body when a customer body is set.
    	        sbMailBody += "<br><br>This email message was sent by Velvario Project Viewer Free.";
    	        sbMailBody += "<br><br>For more info on Velvario Project Collaboration Tools please visit our company website at <a href='http://www.vendor.example'>www.vendor.example</a>";
    	        sbMailBody += "<br><br>To purchase go to <a href='http://www.store.example/purchase/index.html'>http://www.store.example/purchase/index.html</a> or email us at <a href='mailto:sales@store.example'>sales@store.example</a>";
	            sbMailBody += "<br><br><br>Have a wonderful day!";
    	        sbMailBody += "<br><br>Example Software, Inc.";
    	        sbMailBody += "<br><br>PO Box 100, Sampletown, ST 00000, USA";
	            sbMailBody += "<br><br>Email: <a href='mailto:sales@store.example'>sales@store.example</a>";
	            sbMailBody += "<br><br>Phone: + 1 555 010 0000";
                sbMailBody += "</FONT>";

                System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient(szSMTP, nSMTPPort);
                System.Net.Mail.MailMessage mailMessage = new System.Net.Mail.MailMessage();

                smtpClient.EnableSsl = bSMTPSSL;
                mailMessage.From = new System.Net.Mail.MailAddress(szMailSender);
                mailMessage.Subject = szMailSubj;
                // A non-empty session MailBody replaces the whole generated body, footer included,
                // but the subject still comes from the mode chosen above.
                mailMessage.Body = szMailCustomerBody != string.Empty ? szMailCustomerBody : (string)sbMailBody;
                mailMessage.IsBodyHtml = true;
                // MailAddressCollection.Add accepts a comma-separated list and throws on a null or
                // empty address, which lands in the catch block.
                mailMessage.To.Add(szMailAddress);
                if (szMailBCC != string.Empty)
                {
                    mailMessage.Bcc.Add(szMailBCC);
                }

                // The PDF is attached only in plain-view mode. Here an empty-string
                // EmailChangesSummary counts as absent, while the subject and body branches test
                // only for null.
                if (this.Page.Session["PrintPDFContent"] != null)
                {
                    if (Session["ShareLinkForEmail"] == null || Session["ShareLinkForEmail"].ToString() == "")
                    {
                        if (Session["EmailChangesSummary"] == null || Session["EmailChangesSummary"].ToString() == "")
                        {
                            // The as cast yields null for a non-byte-array value, and the
                            // MemoryStream constructor then throws into the catch block.
                            byte[] pdfContent = this.Page.Session["PrintPDFContent"] as byte[];
                            ms = new System.IO.MemoryStream(pdfContent);
                            // For example, tab "Plan" and view "Gantt Chart" give "Plan_Gantt
                            // Chart.pdf".
                            string fileNameToAttach = szFileName + "_" + mpp.ActiveViewData.Name + ".pdf";
                            mailMessage.Attachments.Add(new System.Net.Mail.Attachment(ms, fileNameToAttach, "application/pdf"));
                        }
                    }
                }

                // Credentials are set only when both user and password are non-empty; otherwise
                // the client keeps its default credential settings.
                if (szSMTPUser != "" && szSMTPPass != "")
                {
                    System.Net.NetworkCredential cred = new System.Net.NetworkCredential(szSMTPUser, szSMTPPass);
                    smtpClient.UseDefaultCredentials = false;
                    smtpClient.Credentials = cred;
                }

                smtpClient.Send(mailMessage);
                Session["ShareLinkForEmail"] = null;
                Session["EmailChangesSummary"] = null;
                Session["TaskUpdateSummaryContent"] = null;
                Session["TaskUpdateUser"] = null;

                System.Web.UI.Page page = this.Page;
                // postMessage is given the page's own origin as its target, so the
                // CloseModalDialog command reaches the parent only when the parent shares that
                // origin.
                page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Postback", "<SCRIPT LANGUAGE=\"JavaScript\">alert('" + mpp.Lang.ValueForKey("kFile_SendByEmail_Message") + "');var curDomain = location.protocol + '//' + location.host; var commandString = 'CloseModalDialog'; parent.postMessage(commandString,curDomain);</Script>");
            }
			catch(System.Exception exc) {
				// JavaScriptStringEncode escapes quotes so the text can sit inside alert('...').
				// Carriage returns become spaces, and a literal \n escape separates the outer
				// message from the inner one.
				string client_script = "";
				try {
					if (exc.Message != null) { client_script += HttpUtility.JavaScriptStringEncode(exc.Message.Replace("\r", " ")) + @"\n"; }
					if (exc.InnerException != null && exc.InnerException.Message != null) { client_script += HttpUtility.JavaScriptStringEncode(exc.InnerException.Message.Replace("\r", " ")); }
				}
				catch {
                    // If encoding fails, a localized generic error is used instead, but only when
                    // the file and its language were loaded.
                    if (mpp != null && mpp.Lang != null) {
                        client_script += mpp.Lang.ValueForKey("kSendMail_Error"); 
                    }
				}
                System.Web.UI.Page page = this.Page;
                // The same type and key as the success script are used, and only one of the two
                // registrations runs per request.
                page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "Postback", "<SCRIPT LANGUAGE=\"JavaScript\">alert('" + client_script + "');var curDomain = location.protocol + '//' + location.host; var commandString = 'CloseModalDialog'; parent.postMessage(commandString,curDomain);</Script>");
			}
            finally {
                if (ms != null) {
                    ms.Dispose();
                }

                // The four mode keys are cleared whether or not sending succeeded, so a failed
                // send cannot carry a share link or summary into the next email.
                Session["ShareLinkForEmail"] = null;
                Session["EmailChangesSummary"] = null;
                Session["TaskUpdateSummaryContent"] = null;
                Session["TaskUpdateUser"] = null;
            }
		}

        /// <summary>
        /// InitializeComponent is empty, so this override only forwards to the base OnInit.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{    
		}

	}
}
