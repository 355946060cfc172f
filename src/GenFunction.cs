/*
 * Appends a timestamped line, with the exception's text when one is given, to ErrorLog.txt in the
 * web application's root folder.
 */
using System;

public class GenFunction {
    public void AddToLogFile(string message) {
        AddToLogFile(message, null);
    }

    public void AddToLogFile(string message, Exception ex) {
        System.IO.File.AppendAllText(System.Web.HttpRuntime.AppDomainAppPath + "ErrorLog.txt", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + (ex == null ? "" : " " + ex) + Environment.NewLine);
    }
}
