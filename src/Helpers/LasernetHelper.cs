/*
 * Writes a label request as an XML file into a folder read from app settings, either the test
 * folder or the normal one. The document has a Report root with the label type, printer and a
 * fixed UncMaster value. It holds a Header element carrying the copy count as the AMOUNT attribute
 * and one child element for each public property of the model. Any failure returns false instead
 * of throwing.
 */
using System.Xml;
using System.Text;
using System.Reflection;

namespace ValsaTor.Helpers
{
    public class LasernetHelper
    {
        public LasernetHelper()
        {
        }

        public bool CreateLasernetDocument(string labelType, string printer, object model, string? filenameuid = null, int count = 1, bool testprint = false)
        {
            DateTime now = System.DateTime.Now;
            string formattedDate = now.ToString("dd-MM-HH hh.mm.ss");

            // Define output settings
            XmlWriterSettings outputSettings = new XmlWriterSettings
            {
                OmitXmlDeclaration = false, // Include the xml declaration
                Encoding = Encoding.UTF8, // Set encoding
                ConformanceLevel = ConformanceLevel.Document, // Set protocol to enforce a valid XML
                CloseOutput = false, // Do not close the stream
                Indent = true // Allow indent
            };
            using var memoryStream = new MemoryStream();

            try
            {
                // The file name carries a timestamp with seconds. Two calls in the same second
                // with the same label type and uid therefore target the same path, and
                // XmlWriter.Create overwrites the earlier file.
                string filename = (string.IsNullOrEmpty(filenameuid)) ? labelType + "_" + formattedDate : $"{labelType}_{filenameuid}_{formattedDate}";
    
                string path;

                if (testprint) 
                {
                    path = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["LasernetTestLabelFolder"], filename + ".xml");
                }
                else
                {
                    path = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["LasernetLabelFolder"], filename + ".xml");
                }
                // A missing app setting makes Path.Combine throw before this line, and the catch
                // then returns false.
                Directory.CreateDirectory(Path.GetDirectoryName(path));


                using (XmlWriter writer = XmlWriter.Create(path))
                {
                    // Write the declaration
                    writer.WriteStartDocument(true);

                    // Report
                    writer.WriteStartElement("Report");

                    //report header
                    writer.WriteElementString("LabelType", labelType);
                    writer.WriteElementString("Print", printer);
                    writer.WriteElementString("UncMaster", "Example_IT");

                    // Header
                    //amount needs to be an attribute
                    writer.WriteStartElement("Header");
                    writer.WriteAttributeString("AMOUNT", count.ToString());
                    // Each property value is written with ToString, so a null property value
                    // throws and the method returns false. A partly written file may remain.
                    foreach (PropertyInfo prop in model.GetType().GetProperties())
                        writer.WriteElementString(prop.Name, prop.GetValue(model).ToString());

                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }


                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
