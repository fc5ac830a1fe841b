/*
 * Reads branch data for one account from stored procedures. Table queries go through LoadTable,
 * which returns null on failure. The two count queries go through Count, which returns 0 on
 * failure. Both helpers clear the error state before running, and on an exception they set
 * ErrorFlag and log the caller's name with the message. A null table or a zero count must
 * therefore be checked against ErrorFlag to tell a failure from an empty result. Param comes from
 * the static import of ClsSQLHelper.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Core;
using static Core.ClsSQLHelper;

namespace Organization
{
    public class Branch
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public Branch(int vAccountId)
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
        /// vName is only the label written to ErrorLog, for example "GetGridBranches:- " followed
        /// by the exception message.
        /// </summary>
        DataTable LoadTable(string SPName, SqlParameter[] spars, string vName)
        {
            try
            {
                ClearErrors();
                return objSql.ExecuteDataTable(CommandType.StoredProcedure, SPName, spars);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = vName + ":- " + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Both public counts share this single procedure, spTotalBranchCount; they differ only in
        /// the search text and the logged name.
        /// </summary>
        int Count(string vSearch, int vStatus, int vUserId, string vName)
        {
            try
            {
                ClearErrors();
                object vResult = objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, "spTotalBranchCount", new SqlParameter[] {
                    Param("@Status", SqlDbType.Int, vStatus), Param("@Search", SqlDbType.NVarChar, vSearch), Param("@UserId", SqlDbType.Int, vUserId) });
                // An empty scalar, null or DBNull, counts as 0. That makes 0 ambiguous between "no
                // branches" and a failure, which only ErrorFlag settles.
                return (vResult == null || vResult == DBNull.Value) ? 0 : Convert.ToInt32(vResult);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = vName + ":- " + ex.Message;
                return 0;
            }
        }

        public DataTable GetBranchInfoAll(int vTRBranchId)
        {
            return LoadTable("spGetBranchInfo", new SqlParameter[] { Param("@BranchId", SqlDbType.Int, vTRBranchId) }, "GetBranchInfoAll");
        }

        public DataTable GetBranchMasterInfo(int vBranch_id)
        {
            return LoadTable("spGetBranchInfo", new SqlParameter[] { Param("@BranchId", SqlDbType.Int, vBranch_id) }, "GetBranchMasterInfo");
        }

        public DataTable GetBranchNameByBranchId(int vBranchId)
        {
            return LoadTable("spGetBranchInfo", new SqlParameter[] { Param("@BranchId", SqlDbType.Int, vBranchId) }, "GetBranchNameByBranchId");
        }

        public DataTable GetGridBranches(int vStatus, int vBranchid, int vLimit, string vMode, string vSearchString, string vOrderCol, int vUserId)
        {
            return LoadTable("spGetGridBranches", new SqlParameter[] {
                Param("@Status", SqlDbType.Int, vStatus), Param("@BranchId", SqlDbType.Int, vBranchid),
                Param("@vLimit", SqlDbType.Int, vLimit), Param("@Mode", SqlDbType.NVarChar, vMode),
                Param("@Search", SqlDbType.NVarChar, vSearchString), Param("@OrderCol", SqlDbType.NVarChar, vOrderCol),
                Param("@UserId", SqlDbType.Int, vUserId) }, "GetGridBranches");
        }

        public DataTable PopulateBranchLikewise(string vBranchValue, int SUserId)
        {
            return LoadTable("spPopulateBranchLikewise", new SqlParameter[] {
                Param("@BranchValue", SqlDbType.NVarChar, vBranchValue), Param("@UserId", SqlDbType.Int, SUserId) }, "PopulateBranchLikewise");
        }

        public int TotalBranchCount(int vStatus, int vUserId)
        {
            // Passes an empty search string, so the result equals TotalSearchBranchCount called
            // with no filter text.
            return Count("", vStatus, vUserId, "TotalBranchCount");
        }

        public int TotalSearchBranchCount(int vStatus, string vSearchString, int vUserId)
        {
            return Count(vSearchString, vStatus, vUserId, "TotalSearchBranchCount");
        }
    }
}
