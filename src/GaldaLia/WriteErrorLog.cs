/*
 * Appends one line, the message followed by the local time, to AndroidLog.txt in a fixed folder,
 * and creates the folder and the file on first use.
 */
using System;
using System.IO;

namespace GaldaLia
{
    public class WriteErrorLog
    {
        public void GetErrorMessage(string message, String Accno)
        {
            try
            {
                string path = @"C:\tmo\TARAS_MAPP\Mapp_New\ErrorLog";
                string filepath = path + "\\AndroidLog.txt";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (File.Exists(filepath))
                {
                    StreamWriter writer = File.AppendText(filepath);
                    // DateTime.Now.ToString() uses the current culture's short date and long time,
                    // so the stamp format follows the server's culture.
                    writer.WriteLine(message + "  " + DateTime.Now.ToString());
                    writer.Close();
                }
                else
                {
                    StreamWriter writer = File.CreateText(filepath);
                    writer.WriteLine(message + "  " + DateTime.Now.ToString());
                    writer.Close();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
