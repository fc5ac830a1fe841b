/*
 * Receives a multipart form upload as a raw stream, stores each file part on disk in a folder per
 * account and employee, records the part's file name against an expense item, fuel entry or credit
 * card record, and answers with JSON listing a public URL for each stored file. Each upload method
 * first builds a nested MyParser over the stream. The parser reads every byte, splits the body on
 * the boundary taken from its first line, and copies each file part's bytes into a MyContent. Only
 * after parsing has finished does the method loop over those contents, writing files and updating
 * records.
 */
using Common;
using ErrorHandler;
using Jayrock.Json.Conversion;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using TarasExpense;

namespace GaldaLia
{
    /// <summary>
    /// The three upload methods follow the same steps and differ only in root folder, URL segment
    /// and which record update they call.
    /// </summary>
    public class wcfUploadExpDoc : IwcfUploadExpDoc
    {
        /// <summary>
        /// These fields are replaced at the start of each upload call with objects built for that
        /// request's AccountId.
        /// </summary>
        Exp_Manager ocExpMng;
        ExpDataHelper ocExpDBH;
        ErrorHandlerClass ocErrror = new ErrorHandlerClass();
        clsComman ocCom;
        /// <summary>
        /// Serializes with Jayrock. It is used both for the result list and for the error text, so
        /// a caller receives a JSON array on success and a JSON string on error.
        /// </summary>
        private string giveJson(Object convertme)
        {
            string json = JsonConvert.ExportToString(convertme);
            return json;
        }
        public string UploadExpDoc(System.IO.Stream stream, int UserId, int EmpId, int AccountId, int ExpItemDetId)
        {
            try
            {
                ocCom = new clsComman(AccountId);
                ocExpMng = new Exp_Manager(AccountId);
                string strPic = String.Empty;
                List<Dictionary<string, string>> ocEtStatementList = new List<Dictionary<string, string>>();
                Dictionary<string, string> ocEtStatement = null;
                // Read the message body into a byte array
                MyParser parser = new MyParser(stream);
                string ImgRootPath = @"C:\tmo\SYSTARAS\\Expense/";
                ocEtStatement = new Dictionary<string, string>();

                // This entry is added before parsing, so a response for two files reads
                // [{"Success":"1"},{"FileName":...},{"FileName":...}].
                ocEtStatement.Add("Success", "1");
                ocEtStatementList.Add(ocEtStatement);
                // When parsing found no file part or threw, Success is false and the method
                // returns an empty string rather than JSON.
                if (parser != null && parser.Success)
                {
                    foreach (MyParser.MyContent vc in parser.MyContents)
                    {
                        ocEtStatement = new Dictionary<string, string>();
                        // Files are kept in one folder per account, with a subfolder per employee.
                        // CreateDirectory also creates any missing parent folders.
                        string ImgLocName = ImgRootPath + "//" + AccountId + "//" + EmpId;
                        //Create Directory if it doesn't exist
                        if (!Directory.Exists(ImgLocName))
                        {
                            Directory.CreateDirectory(ImgLocName);
                        }
                        // PropertyName is already reduced to a bare file name by the parser. A
                        // file with the same name in this folder is replaced by WriteAllBytes.
                        string ImgFileName = Path.Combine(ImgLocName, vc.PropertyName);
                        string ImgFileNameDB = vc.PropertyName;
                        // Every part updates the same ExpItemDetId, so when several parts arrive,
                        // the name of the last part is the one left stored. The update runs before
                        // the write, so if the write throws, the stored name points to a file that
                        // was not written.
                        ocExpMng.UpdateExpItemDetFileName(ExpItemDetId, ImgFileNameDB);
                        System.IO.File.WriteAllBytes(ImgFileName, vc.Data);
                        // The URL is built from the same account, employee and file name as the
                        // disk path, so it mirrors the folder layout.
                        ImgFileName = "https://sys1.files.example/Expense//" + AccountId + "//" + EmpId + "//" + ImgFileNameDB;
                        ocEtStatement.Add("FileName", ImgFileName);
                        ocEtStatementList.Add(ocEtStatement);
                    }
                    strPic = giveJson(ocEtStatementList);
                    return strPic;
                }
                else
                {
                    return strPic;
                }
            }
            catch (System.Exception ex)
            {
                // Any exception ends the loop. Files already written stay on disk, and the caller
                // receives only the error string, not the partial list.
                ocErrror.GetErrorMessage("ErrorLog :" + ex.Message, "Taras_" + AccountId);
                return giveJson("Error :" + ex.Message);
            }
        }

        /// <summary>
        /// Same flow as UploadExpDoc, but it stores files under the fuel root and records each name
        /// against FuelId through Exp_Manager.
        /// </summary>
        public string UploadFuelDoc(System.IO.Stream stream, int UserId, int EmpId, int AccountId, int FuelId)
        {
            try
            {
                ocCom = new clsComman(AccountId);
                ocExpMng = new Exp_Manager(AccountId);
                string strPic = String.Empty;
                List<Dictionary<string, string>> ocEtStatementList = new List<Dictionary<string, string>>();
                Dictionary<string, string> ocEtStatement = null;
                // Read the message body into a byte array
                MyParser parser = new MyParser(stream);
                string ImgRootPath = @"C:\tmo\SYSTARAS\Fuel\";
                ocEtStatement = new Dictionary<string, string>();

                ocEtStatement.Add("Success", "1");
                ocEtStatementList.Add(ocEtStatement);
                if (parser != null && parser.Success)
                {
                    foreach (MyParser.MyContent vc in parser.MyContents)
                    {
                        ocEtStatement = new Dictionary<string, string>();
                        string ImgLocName = ImgRootPath + "//" + AccountId + "//" + EmpId;
                        //Create Directory if it doesn't exist
                        if (!Directory.Exists(ImgLocName))
                        {
                            Directory.CreateDirectory(ImgLocName);
                        }
                        string ImgFileName = Path.Combine(ImgLocName, vc.PropertyName);
                        string ImgFileNameDB = vc.PropertyName;
                        ocExpMng.UpdateFuelFileName(FuelId, ImgFileNameDB);
                        System.IO.File.WriteAllBytes(ImgFileName, vc.Data);
                        ImgFileName = "https://sys1.files.example/Fuel//" + AccountId + "//" + EmpId + "//" + ImgFileNameDB;
                        ocEtStatement.Add("FileName", ImgFileName);
                        ocEtStatementList.Add(ocEtStatement);
                    }
                    strPic = giveJson(ocEtStatementList);
                    return strPic;
                }
                else
                {
                    return strPic;
                }
            }
            catch (System.Exception ex)
            {
                ocErrror.GetErrorMessage(" UploadFuelDoc :ErrorLog :" + ex.Message, "Taras_" + AccountId);
                return giveJson("Error :" + ex.Message);
            }
        }

        /// <summary>
        /// Same flow again, but it stores files under the credit card root and records each name by
        /// the CreditCard id through ExpDataHelper.
        /// </summary>
        public string UploadCrediCardDoc(System.IO.Stream stream, int UserId, int EmpId, int AccountId, int CreditCard)
        {
            try
            {
                ocCom = new clsComman(AccountId);
                ocExpDBH = new ExpDataHelper(AccountId);
                string strPic = String.Empty;
                List<Dictionary<string, string>> ocEtStatementList = new List<Dictionary<string, string>>();
                Dictionary<string, string> ocEtStatement = null;
                // Read the message body into a byte array
                MyParser parser = new MyParser(stream);
                string ImgRootPath = @"C:\tmo\SYSTARAS\CreditCard\";
                ocEtStatement = new Dictionary<string, string>();

                ocEtStatement.Add("Success", "1");
                ocEtStatementList.Add(ocEtStatement);
                if (parser != null && parser.Success)
                {
                    foreach (MyParser.MyContent vc in parser.MyContents)
                    {
                        ocEtStatement = new Dictionary<string, string>();
                        string ImgLocName = ImgRootPath + "//" + AccountId + "//" + EmpId;
                        //Create Directory if it doesn't exist
                        if (!Directory.Exists(ImgLocName))
                        {
                            Directory.CreateDirectory(ImgLocName);
                        }
                        string ImgFileName = Path.Combine(ImgLocName, vc.PropertyName);
                        string ImgFileNameDB = vc.PropertyName;
                        ocExpDBH.UpdateFileNameById(CreditCard, ImgFileNameDB);
                        System.IO.File.WriteAllBytes(ImgFileName, vc.Data);
                        ImgFileName = "https://sys1.files.example/CreditCard//" + AccountId + "//" + EmpId + "//" + ImgFileNameDB;
                        ocEtStatement.Add("FileName", ImgFileName);
                        ocEtStatementList.Add(ocEtStatement);
                    }
                    strPic = giveJson(ocEtStatementList);
                    return strPic;
                }
                else
                {
                    return strPic;
                }
            }
            catch (System.Exception ex)
            {
                ocErrror.GetErrorMessage(" UploadFuelDoc :ErrorLog :" + ex.Message, "Taras_" + AccountId);
                return giveJson("Error :" + ex.Message);
            }
        }

        /// <summary>
        /// Parses the whole request body inside its constructor. Results are exposed through
        /// Success and MyContents, and ContentType keeps the type of the last file part read.
        /// </summary>
        public class MyParser
        {
            ErrorHandlerClass ocErrror = new ErrorHandlerClass();
            public MyParser(Stream stream)
            {
                this.Parse(stream, Encoding.UTF8);
            }
            public bool Success
            {
                get;
                private set;
            }
            public string ContentType
            {
                get;
                private set;
            }
            public string Filename
            {
                get;
                private set;
            }
            public byte[] FileContents
            {
                get;
                private set;
            }

            /// <summary>
            /// Returns true even when no part was found, so callers test Success instead. Success
            /// stays false until the first part that has both a content type and a name.
            /// </summary>
            private bool Parse(Stream stream, Encoding encoding)
            {
                try
                {
                    this.Success = false;

                    // Read the stream into a byte array
                    byte[] data = ToByteArray(stream);

                    MyContents = new List<MyContent>();

                    // The text form is used only to find the boundary and the headers. Content
                    // offsets are searched again in the raw bytes, because character positions in
                    // decoded binary data need not match byte positions.
                    String asciiData = Encoding.UTF8.GetString(data);
                    int x = 0;
                    // The first line should contain the delimiter
                    int endindex = asciiData.IndexOf("\r\n");
                    if (endindex > -1)
                    {
                        // For example, a body beginning "------abc\r\n" gives the delimiter
                        // "------abc".
                        string delimiter = asciiData.Substring(0, asciiData.IndexOf("\r\n"));

                        // Each resulting string is one part. The "--\r\n" tail after the closing
                        // boundary has no content-type header, so the check below skips it.
                        String[] arry = asciiData.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (String str in arry)
                        {
                            // Captures the header value up to the end of its line. The
                            // case-insensitive option matches "Content-Type" as browsers send it.
                            Regex re = new Regex(@"(?<=content\-type:)(.*?)(?=\r\n)", RegexOptions.IgnoreCase);
                            Match contentTypeMatch = re.Match(str);
                            // Captures the text between the quotes after filename=.
                            re = new Regex(@"(?<=filename\=\"")(.*?)(?=\"")", RegexOptions.IgnoreCase);
                            Match filenameMatch = re.Match(str);
                            // Because of the lookbehind, this also matches inside filename=, and
                            // it captures the rest of the line with its closing quote, which
                            // TrimEnd below removes.
                            re = new Regex(@"(?<=name\=\"")(.*)", RegexOptions.IgnoreCase);
                            Match nameMatch = re.Match(str);
                            re = new Regex(@"(?<=content\-disposition:)(.*?)(?=\r\n\r\n)");
                            Match contentDispostionMatch = re.Match(str);

                            // Did we find the required values?
                            if (contentTypeMatch.Success && nameMatch.Success)
                            {
                                String[] ImgPathArr;
                                // The quoted filename is preferred, with name as the fallback.
                                // Splitting on backslash keeps the last segment, so
                                // "C:\Docs\bill.jpg" becomes "bill.jpg".
                                ImgPathArr = (filenameMatch.Success ? filenameMatch.Value : nameMatch.Value).Split('\\');
                                var ImgFileName = ImgPathArr[ImgPathArr.Length - 1];
                                // Set properties
                                this.ContentType = contentTypeMatch.Value.Trim();


                                // Content ends where the line break before the next boundary
                                // begins, so that line break is not copied into the file.
                                byte[] delimiterBytes = encoding.GetBytes("\r\n" + delimiter);
                                int endIndex = 0;
                                int startIndex = 0;

                                // Extract the file contents: they start after the part's blank line, found in the bytes from x, where this part starts
                                int offset = IndexOf(data, encoding.GetBytes("\r\n\r\n"), x) + "\r\n\r\n".Length - x;
                                // offset is measured from x. For example, with x = 0 and the blank
                                // line at byte 100, offset is 104 and the content starts at byte
                                // 104.
                                startIndex = offset + x;
                                endIndex = IndexOf(data, delimiterBytes, startIndex);
                                // If no boundary follows, endIndex is -1 and the length is
                                // negative. The array allocation then throws, and the catch
                                // returns false.
                                int contentLength = endIndex - startIndex;
                                byte[] fileContent = new byte[contentLength];
                                Buffer.BlockCopy(data, startIndex, fileContent, 0, contentLength);
                                // Decoded text of the part, meaningful only when the part is text.
                                string valueStr = Encoding.UTF8.GetString(fileContent);
                                MyContent ocData = new MyContent();
                                ocData.Data = fileContent;
                                // The trim, quote strip and GetFileName together leave a bare name
                                // with no quotes or directory.
                                ocData.PropertyName = Path.GetFileName(ImgFileName.Trim().TrimEnd('"'));
                                ocData.StringData = valueStr;
                                MyContents.Add(ocData);

                                // We got file successfully, yay!
                                this.Success = true;
                                // This leaves x at endIndex + 2, where the boundary text itself
                                // begins. Continuing the example, with the boundary's line break
                                // at 150, contentLength is 46 and x becomes 46 + 104 + 2 = 152.
                                x = x + contentLength + offset + "\r\n".Length;
                            }
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    // Failures are logged under a fixed key rather than per account, and parsing
                    // stops at the failing part.
                    ocErrror.GetErrorMessage("parser:" + ex.Message, "Wedding");
                    return false;
                }
            }
            // Helper method that finds the index of one array within another
            private int IndexOf(byte[] searchWithin, byte[] serachFor, int startIndex)
            {
                int index = 0;
                int startPos = Array.IndexOf(searchWithin, serachFor[0], startIndex);

                if (startPos != -1)
                {
                    while ((startPos + index) < searchWithin.Length)
                    {
                        if (searchWithin[startPos + index] == serachFor[index])
                        {
                            index++;
                            if (index == serachFor.Length)
                            {
                                return startPos;
                            }
                        }
                        else
                        {
                            // After a mismatch, the search for the first byte resumes from the
                            // byte that failed to match, and the count restarts at zero.
                            startPos = Array.IndexOf(searchWithin, serachFor[0], startPos + index);
                            if (startPos == -1)
                            {
                                return -1;
                            }
                            index = 0;
                        }
                    }
                }

                return -1;
            }


            /// <summary>
            /// Reads in 32 KB chunks until Read returns 0, so the whole stream is consumed. The
            /// stream itself is not closed here.
            /// </summary>
            private byte[] ToByteArray(Stream stream)
            {
                byte[] buffer = new byte[32768];
                using (MemoryStream ms = new MemoryStream())
                {
                    while (true)
                    {
                        int read = stream.Read(buffer, 0, buffer.Length);
                        if (read <= 0)
                            return ms.ToArray();
                        ms.Write(buffer, 0, read);
                    }
                }
            }

            /// <summary>
            /// Assigned only after the body has been read. If reading throws, it stays null, but
            /// Success is then false, so the upload methods never iterate it.
            /// </summary>
            public List<MyContent> MyContents { get; set; }

            /// <summary>
            /// One uploaded part: its raw bytes, its bare file name and its UTF-8 text.
            /// </summary>
            public class MyContent
            {
                public byte[] Data { get; set; }

                public string PropertyName { get; set; }

                public string StringData { get; set; }
            }
        }
    }
}
