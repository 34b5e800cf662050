/*
 * Sums the bal4 column for one quarter and year, and counts the rows read. The constructor reads
 * the connection string and provider name stored in configuration under the company code, then
 * builds the database object that GrossTotalIncome queries. The command and reader live in fields,
 * so calls on one instance share them.
 */
using System;
using System.Text;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;
using System.Configuration;

using DraroTro.BO.Tax;

namespace DaldeNix.DAL.Tax
{
    public class Form24QDB
    {
        /// <summary>
        /// Passed to Type.GetType when logging a failure; if no type by that name loads, the log
        /// gets null.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.DAL.Tax.Form16DB";

        public object DbCommon {get; private set;}
 
        private StringBuilder sb = null;
        private PelriZa.Interface.IDatabase objDB = null;
        private OleDbCommand mCmd1 = null;
        private DbDataReader dr = null;

        private string mCompanyCode = "";
        private string mProvider = "";
        private int mGDatabaseType = 0;
        public Form24QDB(string mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = SylaTec.GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = SylaTec.GlobalFunctions.EncodeData(mProvider);
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        // This is for Quaterly record count
        public double GrossTotalIncome(int quarter,int ForYear,ref int recordCount)
        {
            double  GrossIncome = 0;
            try
            {
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT bal4 as TotIncome ");
                sb.Append(" FROM ");
                sb.Append(" ((empinfo INNER JOIN form16Q ON empinfo.emp_code = form16Q.emp_code)"); 
                sb.Append(" INNER JOIN form24Q ON form16Q.emp_code = form24Q.emp_code)");
                sb.Append(" LEFT JOIN DesigMaster ON empinfo.DesigId = DesigMaster.DesigId");
                // OleDb placeholders are positional, so the parameters below must be added in this
                // same order.
                sb.Append(" WHERE form16Q.DataQuarter = ?");
                sb.Append(" AND form24Q.DataQuarter = ?");
                sb.Append(" AND ForYear = ?");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@quarter1", OleDbType.Integer).Value = quarter;
                mCmd1.Parameters.Add("@quarter2", OleDbType.Integer).Value = quarter;
                mCmd1.Parameters.Add("@ForYear", OleDbType.Integer).Value = ForYear;

                dr = objDB.ExecReader(mCmd1.CommandText,mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            // recordCount is added to, not reset: passing 5 in with 3 matching
                            // rows leaves 8.
                            recordCount = recordCount + 1;
                            // Appending "" turns DBNull into an empty string, which Val reads as
                            // 0; Val also takes only the leading number, so "12.5x" counts as
                            // 12.5.
                            GrossIncome = GrossIncome + Microsoft.VisualBasic.Conversion.Val((dr["TotIncome"]) + "");
                        }
                    }
                    dr.Close();
                }

                return GrossIncome;
            }
            catch (Exception ex)
            {
                Type objType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch form24Q.", ex, objType, SylaTec.ExceptionHandler.ExceptionType.DataException);
                // After logging, the caller gets 0, but recordCount may already hold a partial
                // count.
                return 0;
            }
            finally
            {
                // Closes the reader if an exception came before the close above.
                if (dr != null) { if (! dr.IsClosed) dr.Close(); }
            }
        }
    }
}
