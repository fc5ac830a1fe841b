/*
 * Runs SQL commands and stored procedures against the database named in the application
 * configuration. ExecuteScalar, ExecuteNonQuery and ExecuteDataTable open and close a connection
 * per call. ExecuteReader runs on a connection the caller opened with OpenDatabaseConnection and
 * must close with CloseDatabaseConncetion. Every execute method records the failed command text in
 * ErrorLog and then rethrows, so callers handle the exception themselves.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace Core
{
    public class ClsSQLHelper
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;

        public ClsSQLHelper(int AccountId)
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

        public string connString()
        {
            // The value is read from configuration on every call; if the named entry is missing,
            // the indexer gives null and this line throws.
            return ConfigurationManager.ConnectionStrings["GaldaLiaDb"].ConnectionString;
        }

        public SqlConnection OpenDatabaseConnection()
        {
            SqlConnection objSqlCon = new SqlConnection(connString());
            objSqlCon.Open();
            return objSqlCon;
        }

        public void CloseDatabaseConncetion(SqlConnection objSqlCon)
        {
            // Accepts null so finally blocks can call it even when opening failed.
            if (objSqlCon != null && objSqlCon.State != ConnectionState.Closed)
                objSqlCon.Close();
        }

        SqlCommand CreateCommand(SqlConnection objSqlCon, CommandType commandType, string vSqlQuery, SqlParameter[] vSqlParameter)
        {
            SqlCommand objCmd = new SqlCommand(vSqlQuery, objSqlCon);
            objCmd.CommandType = commandType;
            // Null array entries are skipped. Each parameter joins this command's collection, and
            // ADO.NET lets a parameter belong to only one collection, so an array cannot be passed
            // to a second command.
            if (vSqlParameter != null)
                foreach (SqlParameter objPara in vSqlParameter)
                    if (objPara != null)
                    {
                        // A null Value would make the parameter count as not supplied, so input
                        // parameters get DBNull and send NULL. The caller's parameter object is
                        // changed in place.
                        if (objPara.Value == null && objPara.Direction == ParameterDirection.Input)
                            objPara.Value = DBNull.Value;
                        objCmd.Parameters.Add(objPara);
                    }
            return objCmd;
        }

        public static SqlParameter Param(string vName, SqlDbType vType, object vValue)
        {
            SqlParameter objPara = new SqlParameter(vName, vType);
            // Null becomes DBNull here too, so values built with Param send NULL without relying
            // on CreateCommand.
            objPara.Value = vValue ?? DBNull.Value;
            return objPara;
        }

        // the whole answer of a command, read into a table on a connection of its own
        public DataTable ExecuteDataTable(CommandType commandType, string vSqlQuery, SqlParameter[] vSqlParameter)
        {
            SqlConnection objSqlCon = null;
            try
            {
                objSqlCon = OpenDatabaseConnection();
                DataTable dt = new DataTable();
                // The reader is disposed before finally closes the connection.
                using (SqlDataReader objRead = ExecuteReader(objSqlCon, commandType, vSqlQuery, vSqlParameter))
                    dt.Load(objRead);
                return dt;
            }
            finally
            {
                CloseDatabaseConncetion(objSqlCon);
            }
        }

        public SqlDataReader ExecuteReader(SqlConnection vCon, CommandType commandType, string vStrSql)
        {
            return ExecuteReader(vCon, commandType, vStrSql, null);
        }

        public SqlDataReader ExecuteReader(SqlConnection objSqlCon, CommandType commandType, string vSqlQuery, SqlParameter[] vSqlParameter)
        {
            try
            {
                ClearErrors();
                // The reader is left open and tied to the caller's connection, which the caller
                // must close.
                return CreateCommand(objSqlCon, commandType, vSqlQuery, vSqlParameter).ExecuteReader();
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                // The message starts with the command text. The error is rethrown, so the caller
                // also records it under its own method name.
                vErrorLog = vSqlQuery + ":- " + ex.Message;
                throw;
            }
        }

        public object ExecuteScalar(string connString, CommandType commandType, string vSqlStr, SqlParameter[] vSqlParams)
        {
            try
            {
                ClearErrors();
                using (SqlConnection objSqlCon = new SqlConnection(connString))
                {
                    objSqlCon.Open();
                    // Answers the first column of the first row, or null when there are no rows.
                    // The using block closes the connection even when the command throws.
                    return CreateCommand(objSqlCon, commandType, vSqlStr, vSqlParams).ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = vSqlStr + ":- " + ex.Message;
                throw;
            }
        }

        public int ExecuteNonQuery(string connString, CommandType commandType, string SPQry, SqlParameter[] spars)
        {
            try
            {
                ClearErrors();
                using (SqlConnection objSqlCon = new SqlConnection(connString))
                {
                    objSqlCon.Open();
                    return CreateCommand(objSqlCon, commandType, SPQry, spars).ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = SPQry + ":- " + ex.Message;
                throw;
            }
        }
    }
}
