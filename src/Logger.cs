/*
 * Writes diagnostic text files without letting a write error escape. writeLog saves a built-up
 * string under the configured LogsFolder and returns "Success" or "Failure". writeException stores
 * an exception's message, stack trace and inner text in a file named after Data.MFR_NO.
 */
using System;
using System.Text;
using System.IO;
using System.Configuration;
using System.Diagnostics;

namespace Sellerex.DataLayer
{
    public class Logger
    {
        public static string writeLog(StringBuilder mStr, string fileName)
        {
            try
            {
                // The setting and fileName are joined by plain concatenation, so LogsFolder needs
                // its own trailing separator, and an existing file is overwritten.
                File.WriteAllText(ConfigurationManager.AppSettings["LogsFolder"] + fileName, mStr.ToString());
                
            }
            catch (Exception writeException)
            {
                try
                {
                    File.WriteAllText("D:/Dortevia/MFR_App/MFR.Net/Exception.txt",writeException.Message+ writeException.StackTrace);
                }
                catch (Exception)
                {
                }
                return "Failure";
            }
            return "Success";
        }

        public static void writeException(string Message, string stackTrace, string innerException)
        {
            try
            {
                // A null or empty Data.folderPath falls back to a fixed folder, and each call
                // overwrites that MFR_NO's exception file.
                if (Data.folderPath != null && Data.folderPath != string.Empty)
                {
                    File.WriteAllText(Data.folderPath + Data.MFR_NO + "-Exception.txt", Message + "\n" + stackTrace + "\n" + innerException);
                }
                else
                {
                    File.WriteAllText("D:/Dortevia/MFR_App/" + Data.MFR_NO + "-Exception.txt", Message + "\n" + stackTrace + "\n" + innerException);
                }
                
            }
            catch (Exception)
            {
            }
        }
    }
}
