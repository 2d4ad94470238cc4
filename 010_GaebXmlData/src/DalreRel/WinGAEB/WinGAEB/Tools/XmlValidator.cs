/*
 * Validates an XML file against a set of XSD schemas and collects each validation message as a
 * line of text. AddXsds loads the schemas into the shared XmlSchemaSet and compiles it.
 * CheckXmlWithXmlReader or CheckXmlWithXDocument then runs the file through validation, and
 * MessageCollector appends a "Syntax Error" or "Syntax Warning" line to Results for each event.
 * CheckXML runs this sequence on a fresh instance and returns the collected list, and SaveToFile
 * writes such a list to a text file. Results is never cleared, so messages build up across checks
 * on the same instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Windows.Forms;
using FenveLin.Tools;
using FenveLin;

namespace DalreRel.WinGAEB.WinGAEB.Tools
{
    public class XmlValidator
    {
        /// <summary>
        /// Validation messages in the order the handler received them; CheckXML hands out this same
        /// list object, not a copy.
        /// </summary>
        private List<string> _Results;
        private List<string> Results
        {
          get { return _Results; }
          set { _Results = value; }
        }

        /// <summary>
        /// Schema set used by both check methods, so AddXsds has to be called before either check.
        /// </summary>
        private XmlSchemaSet _XSDs;
        private XmlSchemaSet XSDs
        {
          get { return _XSDs; }
          set { _XSDs = value; }
        }
        /// <summary>
        /// Handler passed to every validation run; events with Error severity become "Syntax Error:
        /// ..." lines, and every other severity becomes a "Syntax Warning: ..." line.
        /// </summary>
        private ValidationEventHandler _MessageCollector;
        private ValidationEventHandler MessageCollector
        {
          get { return _MessageCollector;}
          set { _MessageCollector = value;}
        }

        public XmlValidator()
        {
            XSDs = new XmlSchemaSet();
            Results = new List<string>();

            // The delegate captures this instance, so messages always land in this validator's own
            // Results list.
            MessageCollector = delegate(object o, ValidationEventArgs e)
              {
                  string r = null;
                  if (e.Severity == XmlSeverityType.Error)
                  {
                      r = "Syntax Error: " + e.Message;
                      Results.Add(r);
                  }
                  else
                  {
                      r = "Syntax Warning: " + e.Message;
                      Results.Add(r);
                  }
              };
        }

        /// <summary>
        /// Takes a list of XSD filenames (full path) and adds them into the validation set.
        /// </summary>
        /// <param name="xsdFileNames"></param>
        /// <returns>Returns true if at least one XSD file was found and added.</returns>
        public bool AddXsds(List<string> xsdFileNames)
        {
            XmlReader xsd = null;
            bool ret = false;
            int numProcess = xsdFileNames.Count;
            bool exitLoop;
            foreach (string curFile in xsdFileNames)
            {


                // Paths that do not exist are skipped without a message; if none exists, ret stays
                // false.
                if (File.Exists(curFile))
                    {
                        // Each schema file is opened read-only, and its reader is disposed once
                        // the schema has been added and compiled.
                        using (FileStream xsdFileStream = new FileStream(curFile, FileMode.Open, FileAccess.Read))
                        using (xsd = XmlReader.Create(new StreamReader(xsdFileStream)))
                        {
                        exitLoop = false;
                        // A null target namespace makes the set use the targetNamespace declared
                        // inside the schema; ret becomes true as soon as one Add returns a schema.
                        if (XSDs.Add(null, xsd) != null)
                        {
                            ret = true;
                            numProcess--;
                        }

                        // The set is recompiled after each addition. A compile failure is only
                        // logged as a warning and does not change ret, but exceptions from opening
                        // the file or from Add propagate to the caller.
                        try
                        {
                            XSDs.Compile();
                        } catch (Exception e)
                        {
                            ParserGlobals.Instance.FileLog.LogException(LogLevel.Warning, "XmlValidator::AddXsds()", e);
                            exitLoop = true;
                        }

                        // The loop carries on after each file, so every schema in the list is added.
                        if ((exitLoop == false) && (numProcess > 0))
                        {
                            continue;
                        } else
                        {
                            continue;
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Loads the whole file into memory and then validates it. The result is true whenever the
        /// file exists and loads, even if validation reported errors; those appear only in Results.
        /// </summary>
        public bool CheckXmlWithXDocument(string xmlFileName)
        {
          FileStream xmlFileStream = null;
          StreamReader xmlReader;
          XDocument xDoc;
          XmlReader xmlObj = null;
          bool ret = false;

          if (File.Exists(xmlFileName))
          {
              using (xmlFileStream = new FileStream(xmlFileName, FileMode.Open, FileAccess.Read))
              using (xmlObj = XmlReader.Create(new StreamReader(xmlFileStream)))
              {

                  xDoc = XDocument.Load(xmlObj);
                  xDoc.Validate(XSDs, MessageCollector);
                  ret = true;
              }
          }
          return ret;
        }

        /// <summary>
        /// Moves every element of the document, root included, into namespace ns and keeps its
        /// local name, for example "Award" becomes "{ns}Award". Attributes are untouched, and the
        /// same document instance is changed in place and returned.
        /// </summary>
        private XDocument AddNameSpace(XDocument xDoc, XNamespace ns)
        {

            foreach (XElement xElement in xDoc.Descendants())
            {
                xElement.Name = ns + xElement.Name.LocalName;
            }
            return xDoc;
        }

        /// <summary>
        /// Validates while streaming the file. The return value only says whether any node was
        /// read, not whether the file is valid; a missing file returns false.
        /// </summary>
        public bool CheckXmlWithXmlReader(string xmlFileName)
        {
            FileStream xmlFileStream = null;
            StreamReader xmlReader;
            XmlReader xmlObj = null;
            bool ret = false;

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            // With this flag, warnings also reach MessageCollector and are recorded as warning
            // lines.
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            settings.Schemas = this.XSDs;
            settings.ValidationEventHandler += MessageCollector;

            if (File.Exists(xmlFileName))
            {
                using (xmlFileStream = new FileStream(xmlFileName, FileMode.Open, FileAccess.Read))
                using (xmlObj = XmlReader.Create(new StreamReader(xmlFileStream), settings))
                {

                    // Reading to the end is what drives validation. Schema violations go to the
                    // handler, but well-formedness errors throw XmlException out of this method.
                    while (xmlObj.Read()) { ret = true; }
                }
            }

            return ret;
        }

        /// <summary>
        /// CreateText creates or overwrites the file. An empty list produces the single line
        /// "Syntax check ok.". Any exception, including a null list, is caught and returned through
        /// exception with a false result.
        /// </summary>
        public static bool SaveToFile(string fileName, List<string> resultsToSave, out Exception exception)
        {
            exception = null;
            try
            {
                FileInfo logFile = new FileInfo(fileName);
                using (StreamWriter fileWriter = logFile.CreateText())
                {
                    if (resultsToSave.Count > 0)
                    {
                        foreach (string line in resultsToSave)
                        {
                            fileWriter.WriteLine(line);
                        }
                    }
                    else
                    {
                        fileWriter.WriteLine("Syntax check ok.");
                    }
                    fileWriter.Close();
                }
                return true;
            }
            catch (Exception exc)
            {
                exception = exc;
                return false;
            }
        }

        /// <summary>
        /// Uses a new validator, so the returned list holds only this file's messages. Exceptions
        /// from either step are logged and then thrown again. The boolean results of both steps are
        /// not used, so a missing XML file returns an empty list.
        /// </summary>
        public static List<string> CheckXML(string xmlFileName, List<string> xsdFileNames)
        {
            List<string> resultMessages;

            XmlValidator validator = new XmlValidator();
            try
            {
                validator.AddXsds(xsdFileNames);
            }
            catch (Exception exc)
            {
                ParserGlobals.Instance.FileLog.Log(LogLevel.Blather, "CheckXML: Exception calling AddXsds()", exc?.ToString());
                throw exc;
            }

            try
            {
                validator.CheckXmlWithXmlReader(xmlFileName);
            }
            catch (Exception exc)
            {
                ParserGlobals.Instance.FileLog.Log(LogLevel.Blather, "CheckXML: Exception calling CheckXmlWithXmlReader()", exc?.ToString());
                throw exc;
            }

            resultMessages = validator.Results;
            return resultMessages;
        }
    }
}
