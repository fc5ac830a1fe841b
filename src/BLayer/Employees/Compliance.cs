/*
 * Holds one compliance record's answers as typed ValueField properties, together with the same
 * per-account ClsSQLHelper and error flag and log pattern used by the other classes. No method in
 * this class reads or writes the database, so callers fill and read the properties themselves.
 * Every property starts as a new ValueField, so a caller can set vValue straight away unless it
 * has replaced the property with null through the public setter.
 */
using System;
using Core;

namespace Employees
{
    public class Compliance
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public Compliance(int vAccountId)
        {
            this.vAccountId = vAccountId;
            objSql = new ClsSQLHelper(vAccountId);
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

        /// <summary>
        /// Identifier of the compliance record.
        /// </summary>
        public ValueField<int> ComplianceId { get; set; } = new ValueField<int>();
        /// <summary>
        /// First group of ten int answers, ListAQues1 to ListAQues10.
        /// </summary>
        public ValueField<int> ListAQues1 { get; set; } = new ValueField<int>();
        public ValueField<int> ListAQues2 { get; set; } = new ValueField<int>();
        public ValueField<int> ListAQues3 { get; set; } = new ValueField<int>();
        public ValueField<int> ListAQues4 { get; set; } = new ValueField<int>();
        public ValueField<int> ListAQues5 { get; set; } = new ValueField<int>();
        public ValueField<int> ListAQues6 { get; set; } = new ValueField<int>();
        public ValueField<int> ListAQues7 { get; set; } = new ValueField<int>();
        public ValueField<int> ListAQues8 { get; set; } = new ValueField<int>();
        public ValueField<int> ListAQues9 { get; set; } = new ValueField<int>();
        public ValueField<int> ListAQues10 { get; set; } = new ValueField<int>();
        /// <summary>
        /// Group BG1 has four int answers and group BG2, starting at ListBG2Ques1, has three.
        /// </summary>
        public ValueField<int> ListBG1Ques1 { get; set; } = new ValueField<int>();
        public ValueField<int> ListBG1Ques2 { get; set; } = new ValueField<int>();
        public ValueField<int> ListBG1Ques3 { get; set; } = new ValueField<int>();
        public ValueField<int> ListBG1Ques4 { get; set; } = new ValueField<int>();
        public ValueField<int> ListBG2Ques1 { get; set; } = new ValueField<int>();
        public ValueField<int> ListBG2Ques2 { get; set; } = new ValueField<int>();
        public ValueField<int> ListBG2Ques3 { get; set; } = new ValueField<int>();
        /// <summary>
        /// Six int answers, Step2Ques1 to Step2Ques6.
        /// </summary>
        public ValueField<int> Step2Ques1 { get; set; } = new ValueField<int>();
        public ValueField<int> Step2Ques2 { get; set; } = new ValueField<int>();
        public ValueField<int> Step2Ques3 { get; set; } = new ValueField<int>();
        public ValueField<int> Step2Ques4 { get; set; } = new ValueField<int>();
        public ValueField<int> Step2Ques5 { get; set; } = new ValueField<int>();
        public ValueField<int> Step2Ques6 { get; set; } = new ValueField<int>();
        /// <summary>
        /// Two int fields for step 3, chkStep3Copy1 and chkStep3Copy2.
        /// </summary>
        public ValueField<int> chkStep3Copy1 { get; set; } = new ValueField<int>();
        public ValueField<int> chkStep3Copy2 { get; set; } = new ValueField<int>();
        /// <summary>
        /// The only date-valued field in this class.
        /// </summary>
        public ValueField<DateTime> FollowUpDate { get; set; } = new ValueField<DateTime>();
        public ValueField<int> CompList { get; set; } = new ValueField<int>();
    }
}
