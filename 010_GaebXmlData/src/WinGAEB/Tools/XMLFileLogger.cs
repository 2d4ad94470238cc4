/*
 * File logger for XML-like tag lines. The base gets LogFormat.Custom with "{0}", so each line is
 * just the message. The tag helpers write through LogInfo, so a tag appears only when Info reaches
 * the configured Level.
 */
using System;
using System.Windows;

namespace WinGAEB.Tools
{
    public class XMLFileLogger : FileLogger
    {
        public XMLFileLogger(String logFilePath, LogLevel logLevel, LogFormat logFormat, Boolean openFileOnFirstWrite, Boolean enableTrace) 
            : base(logFilePath, logLevel, LogFormat.Custom, "{0}", openFileOnFirstWrite, enableTrace)
        {
        }

        /// <summary>
        /// Writes an opening tag with the element's style and FlowDocId as attributes, followed by
        /// info as text.
        /// </summary>
        public void LogTagStart(MarkupElement element, String type, String info)
        {
            LogInfo("", String.Format("<{0} style='{1}' FlowDocID='{2}'>{3}", type, element.Style, element.FlowDocId.ToString(), info));
        }

        public void LogTagStart( String type)
        {
            LogInfo("", String.Format("<{0}>", type));
        }

        public void LogTagEnd(String type)
        {
            LogInfo("", String.Format("</{0}>", type));
        }

        public void LogStandaloneTag(MarkupElement element, String type)
        {
            LogInfo("", String.Format("<{0} style='{1}' FlowDocID='{2}' />", type, element.Style, element.FlowDocId.ToString()));
        }
    }
}
