/*
 * Reads XML message files from an inbound folder, picks a handler from the lower-cased file-name
 * prefix (t1_, t3_, t4_, t41_, t5_, t7_, t17_, unknown_), and turns each message into calls on the
 * factory and bound-action classes, built with the client state captured at construction. Each
 * Initiate method deserializes the already open stream, maps it, makes the remote calls and passes
 * back a key value and a list of RestfulResponse objects through out parameters.
 * StartMessageProcessing then closes the file, moves it to Processed or to an Error subfolder
 * chosen by exception type, and writes one status row per response through the shared DBFacade.
 * Order numbers from the files are translated through the OrderNumberMapping and BcMessageStorage
 * tables before any lookup. Shipping confirmations also push an order status to an integration
 * endpoint, which UpdateMagento can repeat later for orders whose status column is still empty.
 */
using ValsaTor.BC;
using ValsaTor.BC.FactoryClasses;
using ValsaTor.Connections;
using ValsaTor.Helpers;
using ValsaTor.Wms.Models.Apport.ApportItemJounal;
using CCUtilities.Helpers;
using CCUtilities.Logging.EventCategories;
using MongoDB.Driver;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace ValsaTor.Handlers
{
    /// <summary>
    /// One instance processes either a single named file or a sweep of a whole folder, depending on
    /// the filename given to the constructor; the DBFacade and client state it holds are reused for
    /// every file in that run.
    /// </summary>
    public class FromApportMessageHandler
    {
     
        /// <summary>
        /// Used by StartMessageProcessing for status rows and by the mapping and lookup helpers for
        /// their queries; the T4 handler opens a second DBFacade only for the status rows it writes
        /// itself.
        /// </summary>
        private Helpers.DBFacade dBFacade;
        /// <summary>
        /// Null or empty switches StartMessageProcessing into sweep mode; any other value is the
        /// file name searched for under the FromApport tree.
        /// </summary>
        private string currentFilename;
        /// <summary>
        /// Read once when the object is created, so a later change to the static value does not
        /// reach this instance. It is passed to every factory here except the TransferOrderFactory
        /// in FinishTransferOrderReceipt, which reads the static value directly.
        /// </summary>
        private string currentClientState = Common.StaticVariables.CurrentHqClientState;
        public FromApportMessageHandler(string filename)
        {
            currentFilename = filename;
            dBFacade = new Helpers.DBFacade(false);
        }

        /// <summary>
        /// Moves files whose name contains searchPattern and whose extension is .xml in any letter
        /// case from path\subPath up into path, keeping the file name, so they sit beside the other
        /// inbound files again.
        /// </summary>
        public void CheckForErrorT4Telegrams(string path, string subPath, string searchPattern)
        {
            // GetFileSystemInfos returns subdirectories as well as files; sorting by CreationTime
            // moves the oldest entries first.
            var Files = new DirectoryInfo(Path.Combine(path, subPath)).GetFileSystemInfos()
                 .OrderBy(fi => fi.CreationTime).ToList();

            for (int i = 0; i < Files.Count; i++)
            {
                string filename = Path.GetFileName(Files[i].FullName);

                //Check only t4_ files
                if (filename.Contains(searchPattern) && Path.GetExtension(filename).ToLower() == ".xml")
                {
                    string newFullName = Path.Combine(path, filename);
                    // File.Move without an overwrite flag throws when a file of that name already
                    // exists in path, and the exception ends the loop for the remaining entries.
                    File.Move(Files[i].FullName, newFullName);
                }
            }
        }

        /// <summary>
        /// Handles the selected files one after another. For each .xml file it opens an exclusive
        /// stream, dispatches on the name prefix, and on success moves the file to Processed and
        /// writes "0"/"OK" rows; on an exception it moves the file to an Error subfolder and writes
        /// failure rows. Exceptions inside the dispatch are caught per file, so one bad file does
        /// not stop the others, but an exception while opening the stream is outside that try and
        /// ends the whole run.
        /// </summary>
        public async Task StartMessageProcessing()
        {
            string path;
            List<FileInfo> files = new List<FileInfo>();
            // Search root used only when a specific file name was given; sweep mode replaces it
            // with the configured folder below.
            path = Path.Combine(Common.StaticVariables.FromApportMessagesToBC, "FromApport");

            if (string.IsNullOrEmpty(currentFilename))
            {
                Logging.GetInstance().LogInformation("Startig cleanup in : " + path, "");
                path = System.Configuration.ConfigurationManager.AppSettings["ApportListenerHqFromApportFolder"];
                // Sweep mode takes only top-level files of the configured folder that were created
                // more than a minute before the run, oldest first. A file created 40 seconds
                // before the run is left for a later run.
                files = new DirectoryInfo(path).GetFiles()
                    .Where(fi => fi.CreationTime < DateTime.Now.AddMinutes(-1))
                    .OrderBy(fi => fi.CreationTime)
                    .ToList();
                Logging.GetInstance().LogInformation(files.Count.ToString() + " Files found", "");
            }
            else
            {
                //Check for file in directory, including sub dirs
                string path1 = Directory.GetFiles(path, currentFilename, SearchOption.AllDirectories).FirstOrDefault();

                files.Add(new FileInfo(path1));
            }

            Logging.GetInstance().LogInformation(files.Count.ToString() + " Files found", "");
            foreach (var file in files)
            {
                // Files with any other extension are neither read, moved nor recorded, and stay
                // where they are.
                if (file.Extension.ToLower() == ".xml")
                {
                    // docType is forwarded to the status row only in the T4 branch, where the
                    // handler overwrites it through its out parameter with a subtype.
                    string docType = "";
                    string keyValue = "";
                    // FileShare.None keeps other processes from opening the file while it is read.
                    // Every branch closes the stream explicitly before moving the file, because
                    // the open handle would otherwise still hold it; the using blocks dispose the
                    // stream again afterwards, which does nothing on a closed stream.
                    using (FileStream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.None))
                    using (StreamReader xmlStream = new StreamReader(fs, Encoding.UTF8))
                    {
                        // Filled through each handler's out parameter. Out arguments write
                        // straight into this variable, so whatever list a handler had assigned
                        // before it threw is still here in the catch blocks, which then write one
                        // row per response instead of a single generic row.
                        List<RestfulResponse> responses = new List<RestfulResponse>();
                        try
                        {
                            // The prefix tests are separate ifs rather than else-ifs, but the
                            // trailing underscore keeps them apart: "t41_a.xml" does not start
                            // with "t4_" and "t17_a.xml" does not start with "t1_", so at most one
                            // branch matches a file.
                            if (file.Name.ToLower().StartsWith("t3_"))
                            {
                                docType = "T3";
                                Logging.GetInstance().LogInformation("Received T3 from Apport", file.Name);
                                // T3 goes through InitiatePurchaseOrderreceiptBroker, which
                                // finishes the receipt through the transfer order path.
                                if (InitiatePurchaseOrderreceiptBroker(fs, xmlStream, out keyValue, out responses))
                                {
                                    fs.Close();
                                    HelperFunctions.MoveFileToFolder(file.FullName, "Processed");
                                    Logging.GetInstance().LogInformation("Moving T3 file to processed", file.Name);
                                    foreach (var response in responses)
                                    {
                                        // Status "0" with "OK" for each response, keyed by the
                                        // bare file name; the T4 handler uses the same key through
                                        // fs.Name, so its rows and these refer to the same file.
                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "0", "OK", "", response, keyValue, "", "");
    
                                    }
                                }
                                else
                                {
                                    // Sends the notification mail before throwing; the plain
                                    // Exception then reaches the general catch, so the file goes
                                    // to Error with status -1.
                                    SendErrorMail(keyValue, "", file.Name, "T3");
                                    throw new Exception();
                                }
                            }

                            if (file.Name.ToLower().StartsWith("t4_"))
                            {
                                docType = "T4";
                                Logging.GetInstance().LogInformation("Received T4 from Apport", file.Name);
                                // The fifth argument overwrites docType with "T4", "T4return",
                                // "T4cancel" or "T4returnCancel", or with an empty string when no
                                // message kind matched, and that value is written to the success
                                // rows below.
                                if (InitiateWarehouseShipmentReceiptBroker(fs, xmlStream, out keyValue, out responses, out docType))
                                {
                                    fs.Close();
                                    HelperFunctions.MoveFileToFolder(file.FullName, "Processed");
                                    Logging.GetInstance().LogInformation("Moving T4 file to processed", file.Name);
                                    foreach (var response in responses)
                                    {
                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "0", "OK", "", response, keyValue, docType, "");
                                    }
                                }
                                else
                                {
                                    // A false result, such as an unrecognised Typename or a failed
                                    // shipment receipt call, becomes an exception so the file ends
                                    // in the Error folder through the general catch.
                                    throw new Exception();
                                }
                            }

                            if (file.Name.ToLower().StartsWith("t41_"))
                            {
                                docType = "T41";
                                Logging.GetInstance().LogInformation("Received T41 from Apport", file.Name);
                                // T41 cancel requests; the handler returns false for any State
                                // other than "3", which lands here and sends the file to Error.
                                if (InitiateWarehouseShipmentReceiptCancelBroker(fs, xmlStream, out keyValue, out responses))
                                {
                                    fs.Close();
                                    HelperFunctions.MoveFileToFolder(file.FullName, "Processed");
                                    Logging.GetInstance().LogInformation("Moving T41 file to processed", file.Name);
                                    foreach (var response in responses)
                                    {
                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "0", "OK", "", response, keyValue, "", "");
                                    }
                                }
                                else
                                {
                                    throw new Exception();
                                }
                            }

                            if (file.Name.ToLower().StartsWith("t1_"))
                            {
                                docType = "T1";
                                Logging.GetInstance().LogInformation("Received T1 from Apport", file.Name);
                                // T1 item master data; success needs every response returned by
                                // the item factory to succeed.
                                if (InitiateMasterdataBroker(fs, xmlStream, out keyValue, out responses))
                                {
                                    fs.Close();
                                    HelperFunctions.MoveFileToFolder(file.FullName, "Processed");
                                    Logging.GetInstance().LogInformation("Moving T1 file to processed", file.Name);
                                    foreach (var response in responses)
                                    {
                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "0", "OK", "", response, keyValue, "", "");
                                    }
                                }
                                else
                                {
                                    throw new Exception();
                                }
                            }

                            if (file.Name.ToLower().StartsWith("t5_"))
                            {
                                docType = "T5";
                                Logging.GetInstance().LogInformation("Received T5 from Apport", file.Name);
                                // T5 item journals; the handler itself swallows per-journal
                                // exceptions and reports them only through its return value.
                                if (InitiateItemjournalBroker(fs, xmlStream, out keyValue, out responses))
                                {
                                    fs.Close();
                                    HelperFunctions.MoveFileToFolder(file.FullName, "Processed");
                                    Logging.GetInstance().LogInformation("Moving T5 file to processed", file.Name);
                                    foreach (var response in responses)
                                    {
                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "0", "OK", "", response, keyValue, "", "");
                                    }
                                }
                                else
                                {
                                    // T5 is the only type whose failure is handled without an
                                    // exception: the file goes straight to Error and each response
                                    // is recorded with status "0" and "Error", so none of the
                                    // catch blocks run and no -1 row is written for it.
                                    fs.Close();
                                    HelperFunctions.MoveFileToFolder(file.FullName, "Error");
                                    Logging.GetInstance().LogInformation("Moving T5 file to Error", file.Name);
                                    foreach (var response in responses)
                                    {
                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "0", "Error", "", response, keyValue, "", "");
                                    }
                                }
                            }

                            //Assemblyorder
                            if(file.Name.ToLower().StartsWith("t7_"))
                            {
                                docType = "T7";
                                Logging.GetInstance().LogInformation("Received T7 from Apport", file.Name);
                                // T7 pick confirmations for assembly orders; a failure mails and
                                // throws with a message naming the handler.
                                if (InitiateAssemblyOrderPickConfirmBroker(fs, xmlStream, out keyValue, out responses))
                                {
                                    fs.Close();
                                    HelperFunctions.MoveFileToFolder(file.FullName, "Processed");
                                    Logging.GetInstance().LogInformation("Moving T7 file to processed", file.Name);
                                    foreach (var response in responses)
                                    {
                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "0", "OK", "", response, keyValue, "", "");
                                    }
                                }
                                else
                                {
                                    SendErrorMail(keyValue, "", file.Name, "T7");
                                    throw new Exception("Error in InitiateAssemblyOrderPickConfirmBroker");
                                }
                            }

                            if (file.Name.ToLower().StartsWith("t17_"))
                            {
                                docType = "T17";
                                Logging.GetInstance().LogInformation("Received T17 from Apport", file.Name);
                                // T17 assembly order completion; a false result mails and then
                                // throws into the general catch.
                                if (InitiateAssemblyOrderConfirmBroker(fs, xmlStream, out keyValue, out responses))
                                {
                                    fs.Close();
                                    HelperFunctions.MoveFileToFolder(file.FullName, "Processed");
                                    Logging.GetInstance().LogInformation("Moving T17 file to processed", file.Name);
                                    foreach (var response in responses)
                                    {
                                        dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "0", "OK", "", response, keyValue, "", "");
                                    }
                                }
                                else
                                {
                                    SendErrorMail(keyValue, "", file.Name, "T17");
                                    throw new Exception();
                                }
                            }

                            // Files of unknown type are only renamed here, not processed, and no
                            // status row is written. The text is scanned for the Type attribute
                            // and "unknown" in the path is replaced, so "unknown_a.xml" with
                            // Type="4" becomes "T4_a.xml". The file list of this run is already
                            // fixed, so a later run picks the renamed file up, where the
                            // lower-cased prefix test matches "t4_".
                            if (file.Name.ToLower().StartsWith("unknown_"))
                            {
                                docType = "unknown";
                                // Closed first so File.ReadAllText and File.Move are not blocked
                                // by this method's own exclusive handle.
                                fs.Close();
                                string filecontent = File.ReadAllText(file.FullName);
                                // Plain substring tests on the raw text that include the closing
                                // quote, so Type="41" does not match the Type="4" test and
                                // Type="17" does not match Type="7".
                                if (filecontent.Contains("Type=\"4\""))
                                {
                                    File.Move(file.FullName, file.FullName.Replace("unknown", "T4"));
                                }
                                if (filecontent.Contains("Type=\"17\""))
                                {
                                    File.Move(file.FullName, file.FullName.Replace("unknown", "T17"));
                                }
                                if (filecontent.Contains("Type=\"7\""))
                                {
                                    File.Move(file.FullName, file.FullName.Replace("unknown", "T7"));
                                }
                            }
                        }
                        catch (Exceptions.DeadlockException de)
                        {
                            fs.Close();
                            HelperFunctions.MoveFileToFolder(file.FullName, "Error\\Deadlocked", de.Message, de.StackTrace);
                            Logging.GetInstance().LogInformation("Moving file to Error-deadlocked", file.Name);
                            if (responses.Count > 0)
                            {
                                foreach (var response in responses)
                                {
                                    dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "-15", response.BrokerMessage, "", response, keyValue, "", "");
                                }
                            }
                            else
                            {
                                dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "-15", de.Message, "", null, keyValue, "", "");
                            }
                           
                            Logging.GetInstance().LogError("Error: " + de.Message + Environment.NewLine + de.StackTrace, keyValue);
                        }
                        catch (Exceptions.OrderNumberNotFoundInMapping ond)
                        {
                            fs.Close();
                            HelperFunctions.MoveFileToFolder(file.FullName, "Error\\orderNumberNotFoundInMapping", ond.Message, ond.StackTrace);
                            Logging.GetInstance().LogInformation("Moving file to Error-orderNumberNotFoundInMapping", file.Name);
                            if (responses.Count > 0)
                            {
                                foreach (var response in responses)
                                {
                                    dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "-1", response.BrokerMessage, "", response, keyValue, "", "");
                                }
                            }
                            else
                            {
                                dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "-1", ond.Message, "", null, keyValue, "", "");
                            }
                            Logging.GetInstance().LogError("Error: " + ond.Message + Environment.NewLine + ond.StackTrace, keyValue);
                        }
                        catch (Exceptions.WarehouseDocumentNotFound wdnf)
                        {
                            fs.Close();
                            HelperFunctions.MoveFileToFolder(file.FullName, "Error\\whsdocnotfound", wdnf.Message, wdnf.StackTrace);
                            Logging.GetInstance().LogInformation("Moving file to Error-whsdocnotfound", file.Name);
                            if (responses.Count > 0)
                            {
                                foreach (var response in responses)
                                {
                                    dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "-1", response.BrokerMessage, "", response, keyValue, "", "");
                                }
                            }
                            else
                            {
                                dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "-1", wdnf.Message, "", null, keyValue, "", "");
                            }
                            Logging.GetInstance().LogError("Error: " + wdnf.Message + Environment.NewLine + wdnf.StackTrace, keyValue);
                        }
                        catch (Exceptions.OrderLinesNotPostedException olp)
                        {
                            fs.Close();
                            HelperFunctions.MoveFileToFolder(file.FullName, "Error\\orderNotFullyPosted", olp.Message, olp.restfulResponse.Content);
                            Logging.GetInstance().LogInformation("Moving file to Error-orderNotFullyPosted", file.Name);
                            if (responses.Count > 0)
                            {
                                foreach (var response in responses)
                                {
                                    dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "-1", response.BrokerMessage, "", response, keyValue, "", "");
                                }
                            }
                            else
                            {
                                dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "-1", olp.Message, "", null, keyValue, "", "");
                            }
                            Logging.GetInstance().LogError("Error: " + olp.Message + Environment.NewLine + olp.StackTrace, keyValue);
                        }
                        catch (Exception ex)
                        {
                            fs.Close();
                            HelperFunctions.MoveFileToFolder(file.FullName, "Error", ex.Message, ex.StackTrace);
                            Logging.GetInstance().LogInformation("Moving file to Error", file.Name);
                            if (responses.Count > 0)
                            {
                                foreach (var response in responses)
                                {
                                    // Only this general handler also stores each response's
                                    // Content in the fourth argument; the specific handlers above
                                    // pass an empty string there.
                                    dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "-1", response.BrokerMessage, response.Content, response, keyValue, "", "");
                                }
                            }
                            else
                            {
                                // With no responses collected, a single row carries the exception
                                // message with a null response and whatever keyValue the handler
                                // set before failing.
                                dBFacade.UpdateMessageBrokerMessage(Path.GetFileName(file.FullName), "-1", ex.Message, "", null, keyValue, "", "");
                            }
                            Logging.GetInstance().LogError("Error: " + ex.Message + Environment.NewLine + ex.StackTrace, keyValue);
                        }
                    }
                }
            }
        }


      #region PostInformationFromApport

        /// <summary>
        /// Builds a mail whose subject holds the message type and order number and whose body is a
        /// details link for the file name followed by errormsg. Any exception from sending is
        /// swallowed, so a mail failure never changes how the file itself is handled.
        /// </summary>
        private void SendErrorMail(string orderno, string errormsg, string filename, string msgtype)
        {
            // Create e-mail message
            MailMessage msg = new MailMessage("messagebroker@company.example", "orders@company.example");
            msg.Subject = @"Error posting " + msgtype + " orderno: " + orderno;
            msg.Bcc.Add("it@company.example");
            msg.Body = @"https://tools.example/Tools/IT/MessageBrokerDetails?filename=" + filename;
            msg.Body += Environment.NewLine;
            msg.Body += errormsg;

            // Send e-mail
            MailSender sender = new MailSender();
            try
            {
                sender.SendMail(msg);
            }
            catch (Exception)
            {
                // No mail can be sent so doing nothing
            }
        }

        /// <summary>
        /// Same shape as SendErrorMail, with a different recipient list and two Bcc entries, and a
        /// body holding only the details link for the file name.
        /// </summary>
        private void SendMailToPlanning(string orderno, string errormsg, string filename, string msgtype)
        {
            // Create e-mail message
            MailMessage msg = new MailMessage("messagebroker@company.example", "planning@company.example");
            msg.Subject = @"Error posting " + msgtype + " orderno: " + orderno;
            msg.Body += @"https://tools.example/Tools/IT/MessageBrokerDetails?filename=" + filename;
            msg.Bcc.Add("it@company.example");
            msg.Bcc.Add("orders@company.example");

            // Send e-mail
            MailSender sender = new MailSender();
            try
            {
                sender.SendMail(msg);
            }
            catch (Exception)
            {
                // No mail can be sent so doing nothing
            }
        }

        /// <summary>
        /// Returns the XML re-serialized by XDocument.ToString, which indents it; input that does
        /// not parse is returned unchanged instead of throwing.
        /// </summary>
        private string FormatXml(string xml)
        {
            try
            {
                var doc = System.Xml.Linq.XDocument.Parse(xml);
                return doc.ToString();
            }
            catch (Exception)
            {
                return xml;
            }
        }



        /// <summary>
        /// Handles T3: deserializes the received header, replaces its Order with the
        /// reverse-formatted order number from the first detail line, and finishes the receipt
        /// through FinishTransferOrderReceipt. Returns true only when that produced at least one
        /// response and every response succeeded, so an empty list counts as failure, unlike
        /// InitiateMasterdataBroker where no responses still means success.
        /// </summary>
        public bool InitiatePurchaseOrderreceiptBroker(FileStream fs, StreamReader xmlStream, out string keyValue, out List<RestfulResponse> responses)
        {
            keyValue = "";
            responses = new List<RestfulResponse>();
            Logging.GetInstance().LogInformation("Parsing doc", "");

            XmlSerializer serializer = new XmlSerializer(typeof(Wms.Models.ApportPurchaseOrderRecieved.Header));
            // The serializer reads through the StreamReader that wraps the caller's FileStream; a
            // document that does not fit the type throws InvalidOperationException, which reaches
            // the caller's general catch.
            Wms.Models.ApportPurchaseOrderRecieved.Header InDocument = (Wms.Models.ApportPurchaseOrderRecieved.Header)serializer.Deserialize(xmlStream);
            Logging.GetInstance().LogInformation("Done... Parsing doc", "");
            if (InDocument == null)
            {
                throw new Exception("Empty in document");
            }
            bool IsSuccessStatusCode = true;
            string ordercounter = "";
            // Only the first detail line's Order is used; with no detail lines ordercounter stays
            // empty and is passed through the mapper as it is.
            if (InDocument.Detail.Count > 0)
            {
                ordercounter = InDocument.Detail.First().Order;

            }

            // Constructed with null here and used only for ReverseFormatOrderNumber.
            var mapper = new Wms.Mappers.ApportWarehouseTOReceiptMapper(null);
            string orderno = mapper.ReverseFormatOrderNumber(ordercounter);
            InDocument.Order = orderno;

            //If transferorder update on posting
            responses = FinishTransferOrderReceipt(InDocument, out keyValue);
            Logging.GetInstance().LogInformation("Finish transfer order: " + keyValue, keyValue);
            if (responses.Count == 0)
            {
                IsSuccessStatusCode = false;
            }
            foreach (var response in responses)
            {
                if (!response.IsSuccessStatusCode)
                {
                    IsSuccessStatusCode = false;
                }
            }
            return IsSuccessStatusCode;
        }

        /// <summary>
        /// Maps a purchase header to a receipt document, creates the warehouse receipt and, only
        /// when that call succeeds, posts the purchase order using the Guid from the create
        /// response. Both responses are returned in call order, and keyValue is the mapped order
        /// number when the mapping has one.
        /// </summary>
        private List<RestfulResponse> FinishPurchaseOrderReceipt(Wms.Models.ApportPurchaseOrder.ApportPurchaseHeader InDocument, out string keyValue)
        {
            keyValue = "";
            List<RestfulResponse> list = new List<RestfulResponse>();
            var mapper = new Wms.Mappers.BCWarehouseReceiptMapper(InDocument);
            Wms.Models.Apport.BCPurchaseReciept OutDocument = mapper.DoMapping();

            if (OutDocument == null)
            {
                throw new Exception("Empty out document");
            }
            Logging.GetInstance().LogInformation("OUT Doc is not empty....", "");

            if (OutDocument.order != null)
            {
                keyValue = OutDocument.order;
            }

            Logging.GetInstance().LogInformation("Contacting BC", "");
            Logging.GetInstance().LogInformation("Done... Contacting BC", keyValue);
            PurchaseOrderFactory purchaseorderfactory = new PurchaseOrderFactory(currentClientState);
            try
            {
                Logging.GetInstance().LogInformation("Creating WR in BC ", keyValue);
                RestfulResponse response = purchaseorderfactory.CreateWarehouseReceipt(OutDocument);
                list.Add(response);
                if (response.IsSuccessStatusCode)
                {
                    Logging.GetInstance().LogInformation("Response code: " + response.HttpStatusCode.ToString(), keyValue);
                    BC.BoundActions.BCPostPurchaseOrderAction postaction = new BC.BoundActions.BCPostPurchaseOrderAction(currentClientState);
                    RestfulResponse postresponse = postaction.PostPurchaseOrder(response.Guid);
                    list.Add(postresponse);
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return list;
        }


        /// <summary>
        /// Finish transferorder on receipt
        /// </summary>
        /// <param name="InDocument"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        private List<RestfulResponse> FinishTransferOrderReceipt(Wms.Models.ApportPurchaseOrderRecieved.Header InDocument, out string keyValue)
        {
            // Maps the header to a transfer order receipt, checks that a warehouse receipt exists
            // for the order, creates the receipt with deviations and, only when every create
            // response succeeded, posts the transfer order. The returned list holds the create
            // responses and then the post response, if one was made.
            keyValue = "";
            List<RestfulResponse> list = new List<RestfulResponse>();
            var mapper = new Wms.Mappers.BCTransferOrderReceiptMapper(InDocument);
            bool IsOverdelivery = false;
            BC.Models.Responses.BCWarehouseTOReceipt OutDocument = mapper.DoMapping(out IsOverdelivery);

            // A null mapping result throws before any remote call, so the caller's list stays
            // empty and a single error row is written.
            if (OutDocument == null)
            {
                throw new Exception("Empty out document");
            }
            Logging.GetInstance().LogInformation("OUT Doc is not empty....", "");

            // keyValue is set before the remote calls so that any later exception still carries
            // the order number back to StartMessageProcessing and into the error mail below.
            if (OutDocument.order != null)
            {
                keyValue = OutDocument.order;
            }

            Logging.GetInstance().LogInformation("Contacting BC", "");
            Logging.GetInstance().LogInformation("Done... Contacting BC: " + currentClientState, keyValue);

            // Built from the static client state directly rather than the currentClientState field
            // used elsewhere in this method.
            TransferOrderFactory transferorderfactory = new TransferOrderFactory(Common.StaticVariables.CurrentHqClientState);
            IsOverdelivery = true;
            if (IsOverdelivery)
            {
                try
                {
                    Logging.GetInstance().LogInformation("Creating WR in BC with deviations ", keyValue);

                    //Get warehouse receipts
                    var warehouseReceipt = transferorderfactory.LookupWarehouseTOReceiptFromOrderno(OutDocument.order);

                    //Check if warehouse receipt exists, else try with purchaseorderno
                    if (warehouseReceipt.value.Count == 0)
                    {
                        warehouseReceipt = transferorderfactory.LookupWarehouseTOReceiptFromPurchaseOrderno(OutDocument.order);
                        if (warehouseReceipt.value != null && warehouseReceipt.value.Count == 0)
                        {
                            throw new Exception("No warehouse receipt/transfer found for this ordernumber: " + OutDocument.order);
                        }
                    }

                    List<RestfulResponse> responses = transferorderfactory.CreateWarehouseReceiptWithDeviations(OutDocument);
                    list.AddRange(responses);
                    // Posting runs only when no create response failed, and it posts the id of the
                    // first receipt from the lookup, so with several matching receipts the first
                    // one returned is used.
                    if (!responses.Any(m => m.IsSuccessStatusCode == false))
                    {
                        //Release transferorderas well
                        BC.BoundActions.BCPostPurchaseOrderAction postaction = new BC.BoundActions.BCPostPurchaseOrderAction(currentClientState);
                        RestfulResponse postresponse = postaction.PostTransferOrder(warehouseReceipt.value.First().id);
                        list.Add(postresponse);
                    }
                }
                catch (Exception e)
                {
                    // Every exception from this block, the not-found case included, sends a mail
                    // with type "PO" and no file name and is then rethrown to the caller.
                    SendErrorMail(keyValue, $"Check {keyValue} itemnumber on Apport telegrm, may no longer be awailable on PO ({e.Message})", "", "PO");

                    throw e;
                }

            }
            else
            {
                try
                {
                    Logging.GetInstance().LogInformation("Creating WR in BC ", keyValue);
                    RestfulResponse response = transferorderfactory.CreateWarehouseReceipt(OutDocument);
                    list.Add(response);
                    if (response.IsSuccessStatusCode)
                    {
                        Logging.GetInstance().LogInformation("Response code: " + response.HttpStatusCode.ToString(), keyValue);
                        BC.BoundActions.BCPostPurchaseOrderAction postaction = new BC.BoundActions.BCPostPurchaseOrderAction(currentClientState);
                        RestfulResponse postresponse = postaction.PostTransferOrder(response.Guid);
                        list.Add(postresponse);
                    }
                }
                catch (Exception)
                {

                }
            }
            return list;
        }

        #endregion PostInformationFromApport

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL string literal: ab'c
        /// becomes ab''c. A null value returns null, which adds nothing when concatenated into a
        /// query.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Translates an order number from a file into the HQ order number and, through whsdoc, the
        /// warehouse shipment number, both from the newest matching OrderNumberMapping row. Throws
        /// OrderNumberNotFoundInMapping when no row matches, which StartMessageProcessing routes to
        /// its own error folder.
        /// </summary>
        private string MapOrdernumberToHqOrdernumber(string Ordernumber, out string whsdoc)
        {
            whsdoc = "";
            int whsnumber = 0;
            string DATOrdernumber = Ordernumber;
            if (Ordernumber.Contains("-"))
            {
                // "12345-02" gives DATOrdernumber "12345" and counter 2. Any other part count,
                // such as no dash or "1-2-3", keeps the whole string with no counter. A
                // non-numeric second part makes Convert.ToInt32 throw FormatException.
                string[] ordernos = Ordernumber.Split("-", StringSplitOptions.RemoveEmptyEntries);
                if (ordernos.Length == 2)
                {
                    whsnumber = Convert.ToInt32(ordernos[1]);
                    DATOrdernumber = ordernos[0];
                }
            }

            string query = @"  SELECT top(1) *
                        FROM [ValsaTor].[msgbroker].[OrderNumberMapping]
                        WHERE SalesOrdernumber = '" + EscapeSqlValue(DATOrdernumber) + @"' 
                       ";

            // The counter filter is added only for values above zero, so "12345-00" searches by
            // "12345" alone and takes the newest row of any counter.
            if (whsnumber > 0)
            {
                query = query + "and WhsCounter =" + whsnumber.ToString();
            }
            query += "order by timestamp desc";

            // The query orders by timestamp descending under TOP(1), so the row read below is the
            // most recent mapping.
            DataTable dt = dBFacade.GetDataTable(query, null);
            if (dt.Rows.Count == 0)
            {
                throw new Exceptions.OrderNumberNotFoundInMapping("Ordernumber not found in mappingtable: orderno: " + Ordernumber);
            }


            whsdoc = dt.Rows[0]["WarehouseShipmentNumber"].ToString();
            return dt.Rows[0]["HqOrdernumber"].ToString();
        }

        /// <summary>
        /// Looks up the newest BcMessageStorage row whose OrigMessageKey equals the order number
        /// exactly as given, with no dash splitting, and returns its HQMessageKey; no row throws
        /// OrderNumberNotFoundInMapping.
        /// </summary>
        private string MapReturnOrdernumberToHqOrdernumber(string Ordernumber)
        {
            string query = @"  SELECT TOP (1) *
                      FROM [ValsaTor].[msgbroker].[BcMessageStorage]
                      WHERE OrigMessageKey='" + EscapeSqlValue(Ordernumber) + @"'
                      order BY Timestamp desc
                       ";

            DataTable dt = dBFacade.GetDataTable(query, null);
            if (dt.Rows.Count == 0)
            {
                throw new Exceptions.OrderNumberNotFoundInMapping("Ordernumber not found in mappingtable: orderno: " + Ordernumber);
            }


            var OrderField = dt.Rows[0]["Json"].ToString();
            return dt.Rows[0]["HQMessageKey"].ToString();
        }

        /// <summary>
        /// Splits the order number the same way as MapOrdernumberToHqOrdernumber but returns only
        /// the WarehouseShipmentNumber of the newest matching row, read through ExecuteScalar.
        /// </summary>
        private string MapOrdernumberToHqWarehouseShipment(string Ordernumber)
        {
            int whsnumber = 0;
            string DATOrdernumber = Ordernumber;
            if (Ordernumber.Contains("-"))
            {
                string[] ordernos = Ordernumber.Split("-", StringSplitOptions.RemoveEmptyEntries);
                if (ordernos.Length == 2)
                {
                    whsnumber = Convert.ToInt32(ordernos[1]);
                    DATOrdernumber = ordernos[0];
                }
            }

            string query = @"  SELECT top(1)
	                        [WarehouseShipmentNumber]
                        FROM [ValsaTor].[msgbroker].[OrderNumberMapping]
                        WHERE SalesOrdernumber = '" + EscapeSqlValue(DATOrdernumber) + @"' ";

            if (whsnumber > 0)
            {
                query = query + "and WhsCounter =" + whsnumber.ToString();
            }
            query += " ORDER BY Timestamp desc  ";

            object result = dBFacade.ExecuteScalar(query, null, true);
            // null covers the case with no row and DBNull a row whose column is NULL; both throw.
            // The cast afterwards requires the column to come back as a string.
            if (result == null || result == DBNull.Value)
            {
                throw new Exceptions.OrderNumberNotFoundInMapping("Ordernumber not found in mappingtable: orderno: " + Ordernumber);
            }

            return (string)result;
        }

        /// <summary>
        /// Same parsing and filter as above, but it returns the HqOrdernumber column of the newest
        /// matching row.
        /// </summary>
        private string MapOrdernumberToHqWarehouseDoc(string Ordernumber)
        {
            int whsnumber = 0;
            string DATOrdernumber = Ordernumber;
            if (Ordernumber.Contains("-"))
            {
                string[] ordernos = Ordernumber.Split("-", StringSplitOptions.RemoveEmptyEntries);
                if (ordernos.Length == 2)
                {
                    whsnumber = Convert.ToInt32(ordernos[1]);
                    DATOrdernumber = ordernos[0];
                }
            }

            string query = @"  SELECT top(1)
	                        [HqOrdernumber]
                        FROM [ValsaTor].[msgbroker].[OrderNumberMapping]
                        WHERE SalesOrdernumber = '" + EscapeSqlValue(DATOrdernumber) + @"' ";

            if (whsnumber > 0)
            {
                query = query + "and WhsCounter =" + whsnumber.ToString();
            }
            query += " ORDER BY Timestamp desc  ";

            object result = dBFacade.ExecuteScalar(query, null, true);
            if (result == null || result == DBNull.Value)
            {
                throw new Exceptions.OrderNumberNotFoundInMapping("Ordernumber not found in mappingtable: orderno: " + Ordernumber);
            }

            return (string)result;
        }

        /// <summary>
        /// Returns its input unchanged, so the order number used by its caller stays the one from
        /// the file.
        /// </summary>
        private string GetMigrationOrderNumber(string DATordernumber)
        {
            return DATordernumber;

        }
     

            #region PollingFromWarehouse
            /// <summary>
            /// Post Shipment to BC
            /// </summary>
            /// <param name="keyValue"></param>
            /// <returns></returns>
        public bool InitiateWarehouseShipmentReceiptBroker(FileStream fs, StreamReader xmlStream, out string keyValue, out List<RestfulResponse> responses, out string T4type)
        {
            // Handles T4: deserializes the header, decides from Typename, State, confirmed
            // quantities and the order prefix which kind of message it is, and runs exactly one of
            // four branches: cancel a return order, cancel an order, post a shipment receipt, or
            // finalize a return order. The kind is reported through T4type. A message matching
            // none of them returns false.
            keyValue = "";
            T4type = "";
            responses = new List<RestfulResponse>();
            // A separate DBFacade used only for the status rows this method writes before
            // rethrowing; StartMessageProcessing then writes its own row for the same file through
            // the shared instance.
            DBFacade messageDbFacade = new DBFacade(false);

            XmlSerializer serializer = new XmlSerializer(typeof(Wms.FromApport.T4.SalesOrderInformationHeader));
        Wms.FromApport.T4.SalesOrderInformationHeader InDocument = (Wms.FromApport.T4.SalesOrderInformationHeader)serializer.Deserialize(xmlStream);
            // Set right after deserializing so every later failure, including ones thrown before
            // any remote call, reports the order number.
            keyValue = InDocument.Order;

                // Stays true when no detail line has Qtyconf above zero, including when there are
                // no detail lines at all.
                bool NoItemsShipped = true;
                if (InDocument.Detail.Count>0)
                {
                    string state = "3";
                    bool IsCancelled = true;
                    // Two lines both in State "5" leave IsCancelled true, so the header State
                    // becomes "5"; lines "5" and "3" clear IsCancelled and keep the header State
                    // from the file. state only changes to "5", and it is written only when every
                    // line had "5", so the value written is "5".
                    foreach(var line in InDocument.Detail)
                    {
                       
                        if(line.State =="5")
                        {
                            state = line.State;
                        }
                        else
                        {
                            IsCancelled = false;
                        }
                        if (line.Qtyconf > 0 )
                        {
                        //one or more lines is confirmed, so it is not cancelled
                            NoItemsShipped = false;
                        }
                    }

                    if (IsCancelled)
                    {
                        InDocument.State = state;
                    }
                }



                // Precedence: a return Typename sets the return flag, a normal Typename the normal
                // flag, and State "5" then turns either into a cancel. For example, "Normalordre"
                // with all lines in State "5" becomes "T4cancel". The cancel branch below ends in
                // a return or a throw, so the return flag it leaves set is never reached.
                bool IsCancelOrderResponse = false;
                bool IsReturnOrderResponse = false;
                bool IsNormalOrderResponse = false;
                bool IsCancelReturnOrderResponse = false;
                if (InDocument.Typename=="Varemodtagelse (RO)")
                {
                    IsReturnOrderResponse = true;
                    IsCancelOrderResponse = false;
                    T4type = "T4return";
                }
                if (InDocument.Typename == "Normalordre" || InDocument.Typename == "Grosistordre" || InDocument.Typename == "Butiksordre")
                {
                IsNormalOrderResponse = true;
                    IsCancelOrderResponse = false;
                    IsReturnOrderResponse = false;
                T4type = "T4";
                }
                if(InDocument.State=="5")
                {
                    IsCancelOrderResponse = true;
                IsNormalOrderResponse = false;
                T4type = "T4cancel";
            }

            // A return with nothing confirmed and an order number starting with "R" overrides all
            // of the above: "R100" with every Qtyconf at zero becomes "T4returnCancel" even when
            // State is "5", while order "100" under the same conditions stays "T4return".
            if (InDocument.Typename=="Varemodtagelse (RO)" && NoItemsShipped && InDocument.Order.StartsWith("R") )
            {
                IsReturnOrderResponse = false;
                IsCancelReturnOrderResponse = true;
                IsCancelOrderResponse = false;
                T4type = "T4returnCancel";
            }

            //Check for cancel av returnorder
            if (IsCancelReturnOrderResponse)
            {
                try
                {
                    // MapOrdernumberToHqWarehouseDoc returns the HqOrdernumber column, used here
                    // as the return order number; First() throws InvalidOperationException when
                    // the lookup returns no orders.
                    string BCReturnOrderNumber = MapOrdernumberToHqWarehouseDoc(InDocument.Order);

                    BC.FactoryClasses.SalesOrderReturnFactory salesReturnOrderFactory = new BC.FactoryClasses.SalesOrderReturnFactory(currentClientState);

                    string BCReturnOrderInternalGuid = salesReturnOrderFactory.LookupReturnOrderFromOrderno(BCReturnOrderNumber).value.First().id;



                    BC.BoundActions.BCCancelOrderAction cancelAction = new BC.BoundActions.BCCancelOrderAction(currentClientState);
                    

                    RestfulResponse restresponse = cancelAction.HandleCancelReturnOrderResponse(BCReturnOrderInternalGuid);
                        // The local cancel entry is written before the response is checked, so it
                        // exists whether or not the cancel call succeeded.
                        dBFacade.InsertCancelMessageToLocalStorage(keyValue, currentClientState, "Apport", "T4 - cancellation accepted");
                        responses.Add(restresponse);
                        if (restresponse.IsSuccessStatusCode)
                        {
                            return true;
                        }
                        else
                        {
                            // A failed cancel is recorded with status -20 and docType
                            // "CancelOrder", then thrown, so the caller moves the file to Error
                            // and writes its own row as well.
                            messageDbFacade.UpdateMessageBrokerMessage(Path.GetFileName(fs.Name), "-20", "InitiateWarehouseShipmentReceiptBroker (Cancelorder) " + restresponse.BrokerMessage, restresponse.Content, restresponse, keyValue, "CancelOrder", "");
                            throw new Exception($"Error on Cancel order in Apport, orderno:{keyValue} pickno:{BCReturnOrderNumber} ");
                        }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            //New T4type cancelled => cancel order on WR, WS
            if (IsCancelOrderResponse)
            {
                try
                {
                    // The order cancel finds the warehouse shipment from the pick note in the file
                    // rather than through the order number mapping.
                    string pickno = InDocument.Picknote;
                    OrderFactory ofac = new OrderFactory(currentClientState);
                    BC.Models.Responses.BCWarehouseShipment shipmentfromPickno = ofac.LookupWarehouseShipmentReceiptFromWHSDocNo(pickno);
                    keyValue = InDocument.Order;
                    string BCPurchaseOrderInternalGuid = shipmentfromPickno.id;
                    BC.BoundActions.BCCancelOrderAction cancelAction = new BC.BoundActions.BCCancelOrderAction(currentClientState);
                    RestfulResponse restresponse = cancelAction.HandleCancelOrderResponse(BCPurchaseOrderInternalGuid);
                    dBFacade.InsertCancelMessageToLocalStorage(keyValue, currentClientState, "Apport", "T4 - cancellation accepted");
                    responses.Add(restresponse);
                    if (restresponse.IsSuccessStatusCode)
                    {
                        return true;
                    }
                    else
                    {
                        messageDbFacade.UpdateMessageBrokerMessage(Path.GetFileName(fs.Name), "-20", "InitiateWarehouseShipmentReceiptBroker (Cancelorder) " + restresponse.BrokerMessage, restresponse.Content, restresponse, keyValue, "CancelOrder", "");
                        throw new Exception($"Error on Cancel order in Apport, orderno:{keyValue} pickno:{pickno} ");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }

            }

            //Normal t4 confirmed with stock - Post response to BC
            if (IsNormalOrderResponse)
            {
                OrderFactory factory = new OrderFactory(currentClientState);
                try
                {
                    string DATordernumber = keyValue.ToString();
                    string newDATordernumber = GetMigrationOrderNumber(DATordernumber);
                    // The first of two lookups in the same mapping table; this warehouse shipment
                    // number goes only into the order-flow event below, and a missing row already
                    // throws here, giving status -14.
                    string hqWhsdoc = MapOrdernumberToHqWarehouseShipment(newDATordernumber);

                    keyValue = InDocument.Order;
                    string mappedWhsdoc = "";
                    string actualpickno = InDocument.Picknote;

                    // Supplies the HQ order number for the shipment lookup and mappedWhsdoc for
                    // the mapper.
                    string hqOrderNumber = MapOrdernumberToHqOrdernumber(newDATordernumber, out mappedWhsdoc);

                    CCUtilities.Logging.Events.LoggingEventOrderFlow orderFlowEvent = new CCUtilities.Logging.Events.LoggingEventOrderFlow("Packing done", OrderFlowEventCategoryEnum.PackingStation, keyValue, "", false, "");
                    orderFlowEvent.EventData.Add("WarehouseOrderNumber", hqWhsdoc);
                    orderFlowEvent.EventData.Add("DATOrderNumber", DATordernumber);
                    orderFlowEvent.EventData.Add("HQOrderNumber", hqOrderNumber);
                    Logging.GetInstance().LogCustomEvent(orderFlowEvent);

                    // The shipment is looked up by HQ order number together with the pick note
                    // from the file.
                    BC.Models.Responses.BCWarehouseShipment ws = factory.LookupWarehouseShipmentReceiptFromOrderNo(hqOrderNumber, actualpickno);


                    Wms.Mappers.ApportWarehouseShipmentReceiptMapper shipmentmapper = new Wms.Mappers.ApportWarehouseShipmentReceiptMapper(InDocument,ws);
                    bool updatedescription = false;
                    BC.Models.Responses.BCWarehouseShipment OutDocument = shipmentmapper.DoMapping(hqOrderNumber, mappedWhsdoc, out updatedescription);

                    // Distinct material numbers of all detail lines, so a material shipped on
                    // several lines is passed once.
                    var itemnumbers = InDocument.Detail.Select(x => x.Material).Distinct().ToArray();
                    CheckAndUpdateDropshipInfo(currentClientState, ws.salesEntityCustNo, ws.salesEntityExternalDocumentNo, DATordernumber, itemnumbers, hqOrderNumber);

                    string jsonString;
                    jsonString = JsonConvert.SerializeObject(OutDocument);

                    // Wrapped in its own try so a failed status push is only logged and the
                    // shipment receipt below is still created; the push is sent before that
                    // receipt exists.
                    try
                    {
                        NotifyMagento(InDocument.Order);
                    }
                    catch (Exception)
                    {
                        Logging.GetInstance().LogError("Cannot close order in Magento...", null);
                    }

                    // The response is added before its status is checked, so the caller records it
                    // on both success and failure.
                    RestfulResponse actionResponseHQ = factory.CreateWarehouseShipmentReceipt(OutDocument, hqOrderNumber);
                    responses.Add(actionResponseHQ);
                    //Add orderconfirmation to Ilasernet shipping file
                    Shipping.ShippingBroker shippingbroker = new Shipping.ShippingBroker();
                    // Runs before the status check, so the message is added to the shipping
                    // document whether or not the receipt call succeeded.
                    shippingbroker.AddT4ToLasernetDocument(newDATordernumber, InDocument);

                    if (actionResponseHQ.IsSuccessStatusCode)
                    {
                        return true;
                    }
                    if (!actionResponseHQ.IsSuccessStatusCode)
                    {
                        return false;
                    }

                    return false;


                }
                catch (Exceptions.DeadlockException ddkex)
                {
                    messageDbFacade.UpdateMessageBrokerMessage(Path.GetFileName(fs.Name), "-15", "InitiateWarehouseShipmentReceiptBroker (Deadlocked) " + ddkex.Message, ddkex.StackTrace, new RestfulResponse(), keyValue, "", "");
                    throw ddkex;
                }
                catch (Exceptions.OrderNumberNotFoundInMapping onfm)
                {
                    messageDbFacade.UpdateMessageBrokerMessage(Path.GetFileName(fs.Name), "-14", "InitiateWarehouseShipmentReceiptBroker: " + onfm.Message, onfm.StackTrace, new RestfulResponse(), keyValue, "", "");
                    throw onfm;
                }
                catch (Exceptions.OrderLinesNotPostedException olp)
                {
                    messageDbFacade.UpdateMessageBrokerMessage(Path.GetFileName(fs.Name), "-13", "InitiateWarehouseShipmentReceiptBroker: " + olp.Message, olp.StackTrace, olp.restfulResponse, keyValue, "", "");
                    throw olp;
                }
                catch (Exceptions.OrderNotPostedException np)
                {
                    messageDbFacade.UpdateMessageBrokerMessage(Path.GetFileName(fs.Name), "-11", "InitiateWarehouseShipmentReceiptBroker: " + np.Message, np.StackTrace, np.restfulResponse, keyValue, "", "");
                    throw np;
                }
                catch (Exceptions.WarehouseDocumentNotFound wdnf)
                {
                    messageDbFacade.UpdateMessageBrokerMessage(Path.GetFileName(fs.Name), "-12", "InitiateWarehouseShipmentReceiptBroker: " + wdnf.Message, wdnf.StackTrace, new RestfulResponse(), keyValue, "", "");

                    throw wdnf;
                }
                catch (Exception ex)
                {
                    messageDbFacade.UpdateMessageBrokerMessage(Path.GetFileName(fs.Name), "-1", "InitiateWarehouseShipmentReceiptBroker: " + ex.Message, ex.StackTrace, new RestfulResponse(), keyValue, "", "");
                    throw ex;
                }
            }
            //Return t4 => Return order (2)
            else if(IsReturnOrderResponse)
            {
                // Return confirmations are mapped through BcMessageStorage rather than
                // OrderNumberMapping. This branch has no local catch, so a lookup or mapping
                // exception reaches the caller without a status row from this method.
                BC.FactoryClasses.SalesOrderReturnFactory salesReturnOrderFactory = new BC.FactoryClasses.SalesOrderReturnFactory(currentClientState);

                string origmessagekey = InDocument.Order;
               string BCReturnOrderNumber=  MapReturnOrdernumberToHqOrdernumber(origmessagekey);
                BC.Models.Responses.BCWarehouseReceiptSalesReturns returnorder = salesReturnOrderFactory.LookupReturnOrderFromOrderno(BCReturnOrderNumber);
                    Wms.Mappers.ApportWarehouseShipmentReceiptMapper shipmentmapper = new Wms.Mappers.ApportWarehouseShipmentReceiptMapper(InDocument, returnorder);

                    BC.Models.Responses.BCWarehouseShipment OutDocument = shipmentmapper.DoMappingReturn(BCReturnOrderNumber);

                    // The mapped document is patched onto the return order and finalized in a
                    // single call, which yields the only response this branch checks.
                    RestfulResponse restresponse = salesReturnOrderFactory.PatchAndFinalizeReturnOrder(OutDocument);
                    
                    if (restresponse.IsSuccessStatusCode)
                    {
                        return true;
                    }    
                    else
                    {
                    // A failed finalize is recorded with status -30 and docType "ReturnOrder"
                    // before the exception is thrown.
                    messageDbFacade.UpdateMessageBrokerMessage(Path.GetFileName(fs.Name), "-30", "InitiateWarehouseShipmentReceiptBroker (ReturnOrder) " + restresponse.BrokerMessage, restresponse.Content, restresponse, keyValue, "ReturnOrder", "");

                    throw new Exception("Error on return order in Apport, orderno:" + keyValue +"  ");
                    }
                
            }
            // Reached only when no flag was set: an unknown Typename, a State other than "5", and
            // the return-cancel rule not met. The caller turns false into an exception.
            return false;
        }

        /// <summary>
        /// Cancels the shipment for a warehouse document number outside the file flow; the cancel
        /// response is neither checked nor recorded.
        /// </summary>
        public void ManualCancelWhsdoc(string whsdoc)
        {

            OrderFactory orderfactory = new OrderFactory(currentClientState);

            BC.Models.Responses.BCWarehouseShipment ws = orderfactory.LookupWarehouseShipmentReceiptFromWHSDocNo(whsdoc);
            string BCPurchaseOrderInternalGuid = ws.id;

            BC.BoundActions.BCCancelOrderAction cancelAction = new BC.BoundActions.BCCancelOrderAction(currentClientState);
            cancelAction.HandleCancelOrderResponse(BCPurchaseOrderInternalGuid);
        }

        public void UpdateMagento()
        {
            // Selects orders that appear in a shipping document from the last seven days
            // (getdate()-7 subtracts seven days), have a matching inbound order message, and have
            // no MagentoStatus yet, up to 100000 rows. NotifyMagento fills that column once it
            // makes a call, so those orders drop out of later runs.
            string query = @"SELECT TOP (100000)
	                  onm.ApportOrderNumber, m.*
                  FROM [ValsaTor].[shippingbroker].[LasernetShippingDocument] ls
                  join [ValsaTor].msgbroker.OrderNumberMapping onm on ls.SalesEntityOrderNo=onm.ApportOrderNumber
                  join [ValsaTor].orderbroker.Message m on onm.SalesOrdernumber=m.Keyvalue1 and m.MessageType='Magento-inbound-order'
                  where ls.Timestamp>getdate()-7
                  and m.MagentoStatus is null
				  --and onm.ApportOrderNumber='5300152410-01'";

            DataTable dt = dBFacade.GetDataTable(query, null);

            foreach (DataRow row in dt.Rows)
            {
                // There is no try around the call, so an exception for one row ends the loop for
                // the remaining rows.
                NotifyMagento(row["ApportOrderNumber"].ToString());
            }

        }

        private void NotifyMagento(string ordernumber)
        {
            if (ordernumber == null)
            {
                return;
            }
            // Keeps the part before the first dash: "12345-01" becomes "12345", the key the
            // inbound order messages are stored under.
            string tmpOrderno = ((ordernumber.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries)

                .ToList())).FirstOrDefault();

            string token = "<magento-integration-token>";
            // The endpoint is the URL from the secrets connector followed by the orderupdate path
            // and the token.
            string prodEndpoint = VaultConnector.SecretsConnector.GetSecretValue("Magento-IntegrationUrl") + "orderupdate?token=" + token;

            // Only orders with a matching inbound message get a call; for all others nothing is
            // sent or written.
            if (CheckIfOrderIsFromWeb(tmpOrderno))
            {
                string httpEndpoint = prodEndpoint + "&id=" + tmpOrderno + "&status=complete";

                // The tracking lookup uses the full order number including the dash suffix, while
                // the status call and the update use the shortened one.
                string trackAndTraceLinks = GetTrackAndTraceLinks(ordernumber);
                // No links yet means no call and no status write, so the order stays in
                // UpdateMagento's selection and is tried again on a later run within the seven
                // days.
                if (string.IsNullOrEmpty(trackAndTraceLinks))
                {
                    return;

                }
                httpEndpoint += "&tracking_link=" + trackAndTraceLinks;

                // A new HttpClient for each call, with the complete URL, query included, set as
                // its base address.
                HttpClient handler = new HttpClient();
                handler.BaseAddress = new Uri(httpEndpoint);

                string queryParameters = "";
                string responseTypeFormat = "json";

                RestfulResponse response = Restful.RestGET(handler, queryParameters, null, responseTypeFormat, null);

                //Update flag
                string query = $"update [ValsaTor].[orderbroker].[Message] set [MagentoStatus]='{response.HttpStatusCode}', [MagentoStatusTimestamp]=getdate() where messagetype='Magento-inbound-order' and Keyvalue1='{EscapeSqlValue(tmpOrderno)}'";
                Int32 rowsAffected = dBFacade.ExecuteNonQuery(query, null, true);

                System.Console.WriteLine("Order updated: " + ordernumber);
            }
        }

        /// <summary>
        /// Returns the distinct non-empty tracking URLs for an order joined with commas, or an
        /// empty string when there are none.
        /// </summary>
        private string GetTrackAndTraceLinks(string ordernumber)
        {

            string trackAndTraceLinks = "";

            // GROUP BY on the concatenated URL removes duplicate parcels; if either part is NULL
            // the concatenation is NULL.
            string query = @"SELECT [TTLinkPickup] + ParcelNumber AS URL
                    FROM [DatahubMaster].[dbo].[vTabellaeTrackAndTraceV2]
                    WHERE Orderno = '" + EscapeSqlValue(ordernumber) + @"'
                    GROUP BY [TTLinkPickup] + ParcelNumber ";

            DataTable dt = dBFacade.GetDataTable(query, null);
            foreach (DataRow row in dt.Rows)
            {
                string value = row["URL"].ToString();
                // NULL results come back as DBNull, whose ToString is empty, so they are skipped
                // together with empty strings.
                if (!string.IsNullOrEmpty(value))
                {
                    trackAndTraceLinks = trackAndTraceLinks + "," + value;
                }
            }
            // The loop puts a comma before each value, so rows "a", "" and "b" build ",a,b" and
            // stripping the first character gives "a,b".
            if (trackAndTraceLinks.StartsWith(","))
            {
                trackAndTraceLinks = trackAndTraceLinks.Substring(1, trackAndTraceLinks.Length - 1);
            }

            return trackAndTraceLinks;
        }




        /// <summary>
        /// True when an inbound order message of that type exists with Keyvalue1 equal to the order
        /// number; TOP (1) limits the result to zero or one row.
        /// </summary>
        private bool CheckIfOrderIsFromWeb(string ordernumber)
        {
            string query = @"SELECT TOP (1) [ID]
                  FROM [ValsaTor].[orderbroker].[Message]
                  where MessageType='Magento-inbound-order' and Keyvalue1='" + EscapeSqlValue(ordernumber) + @"'
                  order by Timestamp desc";

            DataTable dt = dBFacade.GetDataTable(query, null);
            if (dt.Rows.Count == 1)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Passes the shipment's customer number, external document number, order numbers and
        /// shipped materials to ShippingAutomations in a single call.
        /// </summary>
        private void CheckAndUpdateDropshipInfo(string clientstate, string customerNumber, string yourRef, string salesentityOrdernumber, string[] shippedItemnumbers, string hqOrdernumber)
        {
            Shipping.ShippingAutomations sh = new Shipping.ShippingAutomations();
            sh.UpdateWebapiWmscompletedFromOrdernumber(clientstate, customerNumber, yourRef, salesentityOrdernumber, shippedItemnumbers, hqOrdernumber);

        }


        #endregion PollingFromWarehouse

        #region PollFromArchive


        public bool InitiateWarehouseShipmentReceiptCancelBroker(FileStream fs, StreamReader xmlStream, out string keyvalue, out List<RestfulResponse> responses)
        {
            // Handles T41 cancel requests: only State "3" is acted on. After the order is resolved
            // to a shipment, the request is either voided because the order was already cancelled
            // once, rejected when the order is already in the warehouse activity table, or carried
            // out as a cancel; each outcome writes a local cancel entry and returns true.
            keyvalue = "";
            responses = new List<RestfulResponse>();

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Wms.FromApport.T4.SalesOrderInformationHeader));
                Wms.FromApport.T4.SalesOrderInformationHeader InDocument = (Wms.FromApport.T4.SalesOrderInformationHeader)serializer.Deserialize(xmlStream);


                // Any other State falls through to return false, which the caller turns into an
                // exception and an Error move.
                if (InDocument.State == "3")
                {      
                keyvalue = InDocument.Order;
 
                    string DATordernumber ="";
                    // "12345-02" gives "12345"; an order number that does not split into exactly
                    // two parts leaves DATordernumber empty.
                    string[] ordernos = InDocument.Order.Split("-", StringSplitOptions.RemoveEmptyEntries);
                    if (ordernos.Length == 2)
                    {
                        DATordernumber = ordernos[0];
                        int whsnumber = Convert.ToInt32(ordernos[1]);
                    }


                    OrderFactory factory = new OrderFactory(currentClientState);

                   
                    string whsdoc = "";
                    // Throws OrderNumberNotFoundInMapping when the base order number has no
                    // mapping row, which sends the file to that error folder.
                    string hqOrderNumber = MapOrdernumberToHqOrdernumber(DATordernumber,out whsdoc);
                    // This lookup uses the full order number with its counter suffix, so the
                    // counter filter applies.
                    string pickno = MapOrdernumberToHqWarehouseShipment(keyvalue);
                    BC.Models.Responses.BCWarehouseShipment ws = factory.LookupWarehouseShipmentReceiptFromWHSDocNo(pickno);
                    string BCPurchaseOrderInternalGuid = ws.id;
 


                
                    bool IsAlreadyinApportSystem = CheckIfOrderIsInApport(keyvalue);

                    BC.BoundActions.BCCancelOrderAction cancelAction = new BC.BoundActions.BCCancelOrderAction(currentClientState);
                    //if order  is already set to status = cancel, then exit
                    if (dBFacade.CheckIfOrderHasBeenCancelledOnce(keyvalue))
                    {
                        dBFacade.InsertCancelMessageToLocalStorage(keyvalue, currentClientState, "Apport", "T41-cancel rejected voided, order is already cancelled");
                        return true;
                    }
                    if (IsAlreadyinApportSystem)
                {
                    // Orders already in the warehouse activity table get a reject response instead
                    // of a cancel; its status is not checked, and the method returns true either
                    // way.
                    RestfulResponse response = cancelAction.HanldeCancelOrderRejectResponse(BCPurchaseOrderInternalGuid);
                        responses.Add(response);
                        dBFacade.InsertCancelMessageToLocalStorage(keyvalue, currentClientState, "Apport", "T41-cancel rejected");


                        return true;
                    }


                // The cancel response is kept for the caller's status rows but not checked, so the
                // method reports success whatever it contains.
                RestfulResponse actionResponseHQ = cancelAction.HandleCancelOrderResponse(BCPurchaseOrderInternalGuid);
                responses.Add(actionResponseHQ);
                    dBFacade.InsertCancelMessageToLocalStorage(keyvalue, currentClientState, "Apport", "T41-cancelled order is not in apport");
                    return true;

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return false;
        }

        /// <summary>
        /// Returns true when at least one row of type 1 in the warehouse ActivityHeader table has
        /// this order number as ActivityID. It uses its own connection from ConnectionManager with
        /// a timeout argument of 600 and reads with nolock.
        /// </summary>
        private bool CheckIfOrderIsInApport(string orderno)
        {
            string query = @"SELECT TOP (1000) [ActivityNo]
                      ,[ActivityID]
                  FROM [ApportSynoTecSql].[dbo].[ActivityHeader] with (nolock)
                  WHERE ActivityID='" + EscapeSqlValue(orderno) + @"' AND type=1";

            Connections.ConnectionManager cm = new Connections.ConnectionManager();
            DataTable dt = HelperFunctions.GetDataTable(query, cm.GetApportConnection(), 600, null);

            if (dt.Rows.Count> 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles T1: deserializes the item master data, maps it and sends it through the item
        /// factory; keyvalue is the material number. Returns true when no returned response failed,
        /// which includes an empty list.
        /// </summary>
        public bool InitiateMasterdataBroker(FileStream fs, StreamReader xmlStream, out string keyvalue, out List<RestfulResponse> responses)
        {
            keyvalue = "";
            responses = new List<RestfulResponse>();
            XmlSerializer serializer = new XmlSerializer(typeof(Wms.Models.ApportMasterdata.Header));
            Wms.Models.ApportMasterdata.Header InDocument = (Wms.Models.ApportMasterdata.Header)serializer.Deserialize(xmlStream);



            var mapper = new Wms.Mappers.BCMasterdataMapper(InDocument);
            Wms.Models.BC.BCApportItem OutDocument = mapper.DoMapping();
            keyvalue = InDocument.Material;

            ItemFactory factory = new ItemFactory(currentClientState);
            try
            {
                responses = factory.UpdateApportItem(OutDocument);
                bool IsSuccessStatusCode = true;
                foreach (var response in responses)
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        IsSuccessStatusCode = false;
                    }
                }
                return IsSuccessStatusCode;
            }
            catch (Exception ex)
            {


                throw ex;
            }

        }


        /// <summary>
        /// Handles T5: sends each mapped journal on its own and catches per-journal exceptions, so
        /// one failure does not stop the rest. With three journals where the second throws, the
        /// third is still sent, the list holds two responses and the result is false. keyvalue ends
        /// as the item number of the last journal attempted.
        /// </summary>
        public bool InitiateItemjournalBroker(FileStream fs, StreamReader xmlStream, out string keyvalue, out List<RestfulResponse> responses)
        {
            keyvalue = "";
            responses = new List<RestfulResponse>();
            XmlSerializer serializer = new XmlSerializer(typeof(Wms.Models.Apport.ApportItemJounal.Header));
            Wms.Models.Apport.ApportItemJounal.Header InDocument = (Wms.Models.Apport.ApportItemJounal.Header)serializer.Deserialize(xmlStream);


            var mapper = new Wms.Mappers.ApportItemJournalMapper(InDocument);
            List<Wms.Models.BC.BCItemJournal> OutDocuments = mapper.DoMapping();
            ItemFactory factory = new ItemFactory(currentClientState);
            bool IsSuccessStatusCode = true;
            foreach (Wms.Models.BC.BCItemJournal OutDocument in OutDocuments)
            {
                try
                {
                    keyvalue = OutDocument.itemNo;
                    string quantity = OutDocument.quantity.ToString();
                    RestfulResponse response = factory.UpdateItemJournal(OutDocument);
                    responses.Add(response);
                    if (!response.IsSuccessStatusCode)
                    {
                        IsSuccessStatusCode = false;
                    }

                }
                catch (Exception)
                {
                    IsSuccessStatusCode = false;
                }

            }
            return IsSuccessStatusCode;
        }

        /// <summary>
        /// Handles T7: maps the assembly order pick confirmation into DTOs and updates the assembly
        /// order through the factory. Returns true when no returned response failed; exceptions go
        /// to the caller.
        /// </summary>
        public bool InitiateAssemblyOrderPickConfirmBroker(FileStream fs, StreamReader xmlStream, out string keyvalue, out List<RestfulResponse> responses)
        {
            keyvalue = "";
            responses = new List<RestfulResponse>();
            XmlSerializer serializer = new XmlSerializer(typeof(Wms.Models.Apport.ApportAssemblyOrderConfirmedHeader));
            Wms.Models.Apport.ApportAssemblyOrderConfirmedHeader InDocument = (Wms.Models.Apport.ApportAssemblyOrderConfirmedHeader)serializer.Deserialize(xmlStream);

            var mapper = new Wms.Mappers.ApportAssemblyOrderConfirmedMapper(InDocument);
            List<Wms.Models.BC.BCAssemblyOrderConfirmed> assemblyOrderconfirmDTOs = mapper.DoMapping();

            keyvalue = InDocument.Order;

            BC.FactoryClasses.AssemblyOrderFactory factory = new AssemblyOrderFactory(currentClientState);

            try
            {
                responses = factory.UpdateAssemblyOrder(assemblyOrderconfirmDTOs);
                bool IsSuccessStatusCode = true;
                foreach (var response in responses)
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        IsSuccessStatusCode = false;
                    }
                }
                return IsSuccessStatusCode;
            }
            catch (Exception ex)
            {


                throw ex;
            }

        }

        //T17
        public bool InitiateAssemblyOrderConfirmBroker(FileStream fs, StreamReader xmlStream, out string keyvalue, out List<RestfulResponse> responses)
        {
            // Handles T17: maps the same confirmation format as T7 but completes the assembly
            // order with quantities in a single call. Returns that response's success, and an
            // exception goes to the caller with the list still empty.
            keyvalue = "";
            responses = new List<RestfulResponse>();
            XmlSerializer serializer = new XmlSerializer(typeof(Wms.Models.Apport.ApportAssemblyOrderConfirmedHeader));
            Wms.Models.Apport.ApportAssemblyOrderConfirmedHeader InDocument = (Wms.Models.Apport.ApportAssemblyOrderConfirmedHeader)serializer.Deserialize(xmlStream);

            var mapper = new Wms.Mappers.ApportAssemblyOrderConfirmedMapper(InDocument);
            List<Wms.Models.BC.BCAssemblyOrderConfirmed> assemblyOrderconfirmDTOs = mapper.DoMapping();

            keyvalue = InDocument.Order;

            BC.FactoryClasses.AssemblyOrderFactory factory = new AssemblyOrderFactory(currentClientState);

            try
            {
                RestfulResponse response = factory.PostAssemblyOrderCompleteWithQuantity(assemblyOrderconfirmDTOs);
                responses.Add(response);
                if (response.IsSuccessStatusCode)
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return false;
           
        }
        #endregion
    }
}
