using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Deployment.WindowsInstaller;

namespace CaldaVel.MiteTia.Install.CustomActions
{
    /// <summary>
    /// Defines custom action to get a value from an XML file 
    /// </summary>
    public class ATS_GetValueFromXmlFileCustomAction
    {
        // Custom action input/output properties
        private const string property_Input = "ATS_GETVALUEFROMXMLFILE_INPUT";         // input property containg necessary input to complete the operation

        // Parameter delimiters
        private const char delimeter = ';';                                        // character used to delimit parameters within a string input

        /// <summary>
        /// XML value gather custom action Returns ActionResult.Success
        /// 
        /// </summary>
        [CustomAction]
        public static ActionResult ATS_GetValueFromXmlFile(Session session)
        {
            string data = null;

            // try to get the input expression from the legacy (non-immediate execution) property
            try
            {
                // There is no CustomActionData fallback here, so input comes only from
                // ATS_GETVALUEFROMXMLFILE_INPUT.
                data = session[property_Input];
            }
            catch
            {
                // swallow any exception that could occur if the non-immediate execution property is not present
            }

            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    Log.Error(session, "ATS_GetValueFromXmlFile: Could not get input property {0}.", property_Input);
                    return ActionResult.Failure;
                }

                // Split string into individual data items
                string[] dataItems = data.Split(delimeter);

                // There should be FOUR data items:
                //      the file path and name
                //      the XPath to reach the specified element
                //      the default output value
                //      the Property that will receive the value
                if (dataItems.Length != 4)
                {
                    Log.Error(session, "ATS_GetValueFromXmlFile: Unexpected input: {0}.", data);
                    return ActionResult.Failure;
                }

                string filePath = dataItems[0];
                if (string.IsNullOrEmpty(filePath))
                {
                    Log.Error(session, "ATS_GetValueFromXmlFile: XML file path is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }

                // The XPath sits between semicolons, so an expression containing ';' changes the
                // item count and is rejected.
                string xPathString = dataItems[1];
                if (string.IsNullOrEmpty(xPathString))
                {
                    Log.Error(session, "ATS_GetRegistryValue: XPath query is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }

                // May be empty, in which case the output property is set to an empty value when
                // nothing is read.
                string defaultValue = dataItems[2];

                string outputProperty = dataItems[3];
                if (string.IsNullOrEmpty(outputProperty))
                {
                    Log.Error(session, "ATS_GetRegistryValue: Output property is missing from input: {0}.", data);
                    return ActionResult.Failure;
                }

                // the default value is used unless a value is read from the file (it can also be empty)
                string outputValue = defaultValue;
                try
                {
                    // A missing file keeps the default without logging anything.
                    if (File.Exists(filePath))
                    {
                        using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        using (StreamReader reader = new StreamReader(fileStream))
                        {
                            // If the XPath matches nothing, XPathSelectElement returns null and
                            // reading Value throws. The catch below then keeps the default.
                            XDocument doc = XDocument.Load(reader);

                            // assume that even if the file exists that it contains the specified XPath query (!)
                            outputValue = doc.XPathSelectElement(xPathString).Value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(session, "ATS_GetValueFromXmlFile: Exception occurred reading XML: {0}", ex.ToString());
                    // if we cannot open the specified XML file, ignore the error and continue
                }

                // outputValue is never null here, so the property is always written, and an empty
                // default or element clears it.
                if (outputValue != null)
                {
                    session[outputProperty] = outputValue;
                }
            }
            catch (Exception ex)
            {
                Log.Error(session, "ATS_GetValueFromXmlFile: Exception occurred: {0}", ex.ToString());
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }
    }
}
