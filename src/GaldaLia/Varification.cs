/*
 * Handles one encrypted request in order: DecryptCipherText turns the payload into JSON text,
 * CheckAndValidateJson copies its fields onto the public properties, the caller reads those
 * properties, and GetEncryptedJson encrypts the reply. Each of the three clears the error state
 * first. On failure each returns null or false with the method name in ErrorLog. Properties keep
 * their values between calls, so a reused object still holds fields that an earlier payload set.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Reflection;
using Jayrock.Json;
using Jayrock.Json.Conversion;

namespace GaldaLia
{
    /// <summary>
    /// Decrypts the app's encryptedJson (AES, key from Web.config), fills the request fields from it
    /// and encrypts the answers.
    /// </summary>
    public class Varification
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        /// <summary>
        /// One AES instance serves both directions, always with the Key setting.
        /// </summary>
        AES objAES = new AES();
        /// <summary>
        /// Accepted date texts for the DateTime properties. A value matching none of them fails the
        /// whole import, for example a day-first date with hours and minutes but no seconds.
        /// </summary>
        static readonly string[] DateFormats = { "dd-MM-yyyy", "dd/MM/yyyy", "dd-MM-yyyy HH:mm:ss", "dd/MM/yyyy HH:mm:ss", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss", "o" };

        public Varification(int AccountId)
        {
            vAccountId = AccountId;
        }

        public bool ErrorFlag
        {
            get { return vErrorFlag; }
            set { vErrorFlag = value; }
        }

        public string ErrorLog
        {
            get { return vErrorLog; }
            set { vErrorLog = value; }
        }

        public void ClearErrors()
        {
            vErrorFlag = false;
            vErrorLog = string.Empty;
        }

        #region Request fields (filled from the JSON fields of the same names)

        public string Func { get; set; }
        /// <summary>
        /// Filled only from the JSON. It is separate from the vAccountId given to the constructor,
        /// and neither changes the other.
        /// </summary>
        public int AccountId { get; set; }
        public int AdminStatus { get; set; }
        public string AttMOde { get; set; }
        public int AttRegId { get; set; }
        public string BaseImage { get; set; }
        public string BranchCSV { get; set; }
        public int BranchId { get; set; }
        public int CarId { get; set; }
        public int CreditCardId { get; set; }
        public string CurrentJson { get; set; }
        public double Days { get; set; }
        public string DocName { get; set; }
        public string EmpCode { get; set; }
        public int EmpId { get; set; }
        public string EmpLike { get; set; }
        public string EmpName { get; set; }
        public string EmployeeHolidayTab { get; set; }
        public int ExpFuelReqId { get; set; }
        public int ExpId { get; set; }
        public int ExpItemDetId { get; set; }
        public string FileType { get; set; }
        public int Flag { get; set; }
        public int FlagHrs { get; set; }
        public DateTime FromDate { get; set; }
        public int FuelId { get; set; }
        public string FunctionArr { get; set; }
        public int FunctionId { get; set; }
        public string Hashkey { get; set; }
        public int HistoryId { get; set; }
        public double Hours { get; set; }
        public int HrAmt { get; set; }
        public string IdString { get; set; }
        public string ImagePart { get; set; }
        public string IpAddress { get; set; }
        public int IsFirst { get; set; }
        public int JobroleId { get; set; }
        public string Json { get; set; }
        public int LRId { get; set; }
        public int LastRecId { get; set; }
        public string Latitude { get; set; }
        public int LeaveId { get; set; }
        public int LeaveReqId { get; set; }
        public int Limit { get; set; }
        public string Logitude { get; set; }
        public string MAData { get; set; }
        public int MWFlag { get; set; }
        public string Mode { get; set; }
        public int ModuleId { get; set; }
        public int Month { get; set; }
        public int NotificationId { get; set; }
        public int OffSet { get; set; }
        public string OrderCol { get; set; }
        public int PageNo { get; set; }
        public string Password { get; set; }
        public int PeriodId { get; set; }
        public string Pin { get; set; }
        public string Process { get; set; }
        public string Remark { get; set; }
        public int ReqStatus { get; set; }
        public int ReqType { get; set; }
        public int RoleId { get; set; }
        public string SearchString { get; set; }
        public string Shift { get; set; }
        public int Status { get; set; }
        public int TaxYear { get; set; }
        public DateTime ToDate { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public int WGId { get; set; }
        public int Year { get; set; }
        public DateTime cTimeStamp { get; set; }

        #endregion

        string Key
        {
            // Read on every call; a missing setting yields null, which is handed to AES unchanged.
            get { return ConfigurationManager.AppSettings["EncryptionKey"]; }
        }

        public string DecryptCipherText(string Encryptedjson)
        {
            try
            {
                ClearErrors();
                // Null here means failure, so callers must check for it before passing the text to
                // CheckAndValidateJson.
                return objAES.Decrypt(Encryptedjson, Key);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DecryptCipherText:- " + ex.Message;
                return null;
            }
        }

        public string GetEncryptedJson(string vResult)
        {
            try
            {
                ClearErrors();
                // A null answer is encrypted as an empty string instead.
                return objAES.Encrypt(vResult ?? string.Empty, Key);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEncryptedJson:- " + ex.Message;
                return null;
            }
        }

        public bool CheckAndValidateJson(string decryptedJson)
        {
            string vField = string.Empty;
            try
            {
                ClearErrors();
                // Text that cannot be read as a JSON object throws here, before any property name
                // is taken, so the log reads "CheckAndValidateJson:- : " followed by the message.
                JsonObject objJson = JsonConvert.Import<JsonObject>(decryptedJson);
                // Covers every public property by reflection, so renaming a property changes which
                // JSON key fills it. A failure partway through leaves the properties already
                // processed set.
                foreach (PropertyInfo objProp in GetType().GetProperties())
                {
                    vField = objProp.Name;
                    // ErrorFlag and ErrorLog are never taken from the payload; absent keys and
                    // null values leave the property as it was.
                    if (vField == "ErrorFlag" || vField == "ErrorLog" || !objJson.Contains(vField) || objJson[vField] == null)
                        continue;
                    object vValue = objJson[vField];
                    if (objProp.PropertyType == typeof(DateTime))
                        objProp.SetValue(this, DateTime.ParseExact(vValue.ToString(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None));
                    else if (objProp.PropertyType == typeof(string))
                        objProp.SetValue(this, Convert.ToString(vValue, CultureInfo.InvariantCulture));
                    else
                        objProp.SetValue(this, Convert.ChangeType(vValue, objProp.PropertyType, CultureInfo.InvariantCulture));
                }
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CheckAndValidateJson:- " + vField + ": " + ex.Message;
                return false;
            }
        }
    }
}
