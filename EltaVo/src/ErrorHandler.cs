/*
 * Shows modal error and message boxes whose captions come from the static product and version
 * fields, which callers must set before use. ShowError builds its text from the caller's class and
 * method names, the exception message and the stack trace.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace EltaVo {

	public class ErrorHandler {

		public static bool HPPMode = false;
		public static string appPath = "";
		public static string version = "";
		public static string product = "";

		internal static string OSversion = Environment.OSVersion.ToString();
		internal static string NETversion = Environment.Version.ToString();
		/// <summary>
		/// Uses fixed US English date formatting, so it does not follow the user's regional
		/// settings.
		/// </summary>
		internal static DateTimeFormatInfo dtfi = new CultureInfo("en-us").DateTimeFormat;

		private ErrorHandler() {
		}

		public static void ShowError(string mClass, string mMethod, Exception e) {

			string error = "Contact Velvario support with the below error details\n\n";

			error += "Class: " + mClass + " Method: " + mMethod + "\n";

			error += e.Message;
			error += "\n\nStack trace:\n";
			error += e.StackTrace;

			// The caption puts the version in brackets after the product, e.g. product "Planner"
			// and version "2.1" give "Planner [2.1]".
			MessageBox.Show(error, product + " [" + version + "]", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static void ShowMessage(string message, MessageBoxIcon icon = MessageBoxIcon.Error, MessageBoxButtons buttons = MessageBoxButtons.OK) {
			MessageBox.Show(message, product, buttons, icon);
		}


		internal static void LogSOAP(string mText) {
		}
	}
}
