using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using PelriZa;
using PelriZa.Interface;
using SylaTec;

namespace DaldeNix.DAL
{
    public partial class SalaryProcessDB
    {
        #region Net salary and net paid
        /// <summary>
        /// Works out net_sal of the salary rows of one month in the table named by module ("atten"
        /// or "suplimen"): new_basic plus the allowance columns a1..a60 less the deduction columns
        /// d1..d60, rounded as the RoundNetSalary setting (CommonFunctions.RndOffNetSalary) says. emp_code,
        /// supType and batchId narrow the rows when given (0 or empty means all). Runs inside the
        /// caller's transaction objDBTrans. Returns the number of rows updated, or -1 on failure.
        /// </summary>
        public int UpdateNetSalary(int mnth_year, int emp_code, byte roundNetSalary, IDatabase objDBTrans, string module, string supType = "", int batchId = 0)
        {
            try
            {
                DataTable dt = GetNetSalaryRows(mnth_year, emp_code, 0, objDBTrans, module, supType, batchId);
                int count = 0;
                foreach (DataRow row in dt.Rows)
                {
                    double net = Conversion.Val(row["new_basic"] + "") + SumColumns(row, "a", null) - SumColumns(row, "d", null);
                    net = CommonFunctions.RoundOffNetSalary(Math.Round(net, 2), (CommonFunctions.RndOffNetSalary)roundNetSalary);

                    if (UpdateNetSalaryRow(row, mnth_year, objDBTrans, module, "net_sal", net, "", 0) < 0)
                    {
                        return -1;
                    }
                    count++;
                }
                return count;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot update net salary.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.DatabaseException);
                return -1;
            }
        }

        /// <summary>
        /// UpdateNetSalary in a transaction of its own on this instance's database.
        /// </summary>
        public int UpdateNetSalary(int mnth_year, int emp_code, byte roundNetSalary, string module, string supType = "", int batchId = 0)
        {
            objDB.BeginTrans();
            int result = UpdateNetSalary(mnth_year, emp_code, roundNetSalary, objDB, module, supType, batchId);
            if (result < 0)
            {
                objDB.RollbackTrans(true);
            }
            else
            {
                objDB.CommitTrans(true);
            }
            return result;
        }

        /// <summary>
        /// Works out NetPaid of the salary rows of one month in the table named by module: the
        /// net salary less the allowance columns that the grade's col_mast marks as perquisites
        /// (perk = 1), which are not paid out, rounded as the RoundNetSalary setting says. Without
        /// an employee the rows of the grade are taken. roundOffColCode, when it names a salary
        /// column (a.. or d..), receives the rounding difference, so that the columns add up to
        /// the rounded NetPaid. Runs inside objDBTrans; returns the rows updated, or -1.
        /// </summary>
        public int UpdateNetPaid(int mnth_year, int emp_code, int gradeId, byte roundNetSalary, IDatabase objDBTrans, string module, string supType = "", int batchId = 0, string roundOffColCode = "")
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = gradeId;
                DataTable dtPerk = objDBTrans.TransDataSet(" SELECT col_code FROM col_mast WHERE GradeId = ? AND perk = 1 ", mCmd1.Parameters).Tables[0];
                List<string> lstPerk = dtPerk.AsEnumerable().Select(p => Convert.ToString(p["col_code"]).Trim().ToLower()).Where(p => p.StartsWith("a")).ToList();

                string roundOffCol = (roundOffColCode ?? "").Trim().ToLower();
                if (!Regex.IsMatch(roundOffCol, "^[ad][0-9]+$"))
                {
                    roundOffCol = "";
                }

                DataTable dt = GetNetSalaryRows(mnth_year, emp_code, emp_code > 0 ? 0 : gradeId, objDBTrans, module, supType, batchId);
                int count = 0;
                foreach (DataRow row in dt.Rows)
                {
                    double baseAmt = Conversion.Val(row["new_basic"] + "") + SumColumns(row, "a", roundOffCol) - SumColumns(row, "d", roundOffCol);
                    baseAmt -= lstPerk.Where(p => p != roundOffCol && row.Table.Columns.Contains(p)).Sum(p => Conversion.Val(row[p] + ""));
                    baseAmt = Math.Round(baseAmt, 2);
                    double netPaid = CommonFunctions.RoundOffNetSalary(baseAmt, (CommonFunctions.RndOffNetSalary)roundNetSalary);
                    double roundOffAmt = Math.Round(netPaid - baseAmt, 2);

                    if (UpdateNetSalaryRow(row, mnth_year, objDBTrans, module, "NetPaid", netPaid, roundOffCol, roundOffCol.StartsWith("d") ? -roundOffAmt : roundOffAmt) < 0)
                    {
                        return -1;
                    }
                    count++;
                }
                return count;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot update net paid.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.DatabaseException);
                return -1;
            }
        }

        /// <summary>
        /// UpdateNetPaid in a transaction of its own on this instance's database.
        /// </summary>
        public int UpdateNetPaid(int mnth_year, int emp_code, int gradeId, byte roundNetSalary, string module, string supType = "", int batchId = 0, string roundOffColCode = "")
        {
            objDB.BeginTrans();
            int result = UpdateNetPaid(mnth_year, emp_code, gradeId, roundNetSalary, objDB, module, supType, batchId, roundOffColCode);
            if (result < 0)
            {
                objDB.RollbackTrans(true);
            }
            else
            {
                objDB.CommitTrans(true);
            }
            return result;
        }

        /// <summary>
        /// True when a slip of the batch in Atten_Basket has a negative net salary or net paid.
        /// On failure it answers true, so the batch is held back.
        /// </summary>
        public bool IsNegativeSalaryInPaySlip(int batchId)
        {
            try
            {
                DBCommon.GetCommand(ref mCmd1);
                sb = new StringBuilder();
                sb.Append(" SELECT COUNT(*) FROM Atten_Basket WHERE BatchId = ? AND (net_sal < 0 OR NetPaid < 0) ");
                mCmd1.Parameters.Clear();
                mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = batchId;
                DataTable dt = objDB.ExecDataSet(sb.ToString(), mCmd1.Parameters).Tables[0];
                return Convert.ToInt32(dt.Rows[0][0]) > 0;
            }
            catch (Exception ex)
            {
                ExceptionHandler.ExceptionLog("Cannot check negative salary in payslip.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.DatabaseException);
                return true;
            }
        }

        /// <summary>
        /// The salary rows (keys, new_basic, a1..a60, d1..d60) of the month in the module's table.
        /// </summary>
        private DataTable GetNetSalaryRows(int mnth_year, int emp_code, int gradeId, IDatabase objDBTrans, string module, string supType, int batchId)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            sb.Append(" SELECT emp_code, ISNULL(BatchId, 0) AS RowBatchId, ISNULL(SupType, '') AS RowSupType, new_basic, ");
            sb.Append(SalaryStructureDB.GetColForSql("a", "", false, "", "", false, 1, "", false, false));
            sb.Append(", ");
            sb.Append(SalaryStructureDB.GetColForSql("d", "", false, "", "", false, 1, "", false, false));
            sb.Append(" FROM " + module + " WHERE mnth_year = ? ");
            mCmd1.Parameters.Clear();
            mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
            if (emp_code > 0)
            {
                sb.Append(" AND emp_code = ? ");
                mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = emp_code;
            }
            if (gradeId > 0)
            {
                sb.Append(" AND GradeId = ? ");
                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = gradeId;
            }
            if (!string.IsNullOrEmpty(supType))
            {
                sb.Append(" AND SupType = ? ");
                mCmd1.Parameters.Add("@SupType", OleDbType.VarChar).Value = supType;
            }
            if (batchId > 0)
            {
                sb.Append(" AND BatchId = ? ");
                mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = batchId;
            }
            return objDBTrans.TransDataSet(sb.ToString(), mCmd1.Parameters).Tables[0];
        }

        /// <summary>
        /// Sum of the row's columns of one type ("a" or "d", 1..60), leaving out the column named
        /// by except.
        /// </summary>
        private static double SumColumns(DataRow row, string mType, string except)
        {
            double total = 0;
            for (int i = 1; i <= 60; i++)
            {
                if (mType + i != except)
                {
                    total += Conversion.Val(row[mType + i] + "");
                }
            }
            return total;
        }

        /// <summary>
        /// Writes the amount into the column (net_sal or NetPaid) of the one row read by
        /// GetNetSalaryRows, and the round-off amount into roundOffCol when one is given.
        /// </summary>
        private int UpdateNetSalaryRow(DataRow row, int mnth_year, IDatabase objDBTrans, string module, string column, double amount, string roundOffCol, double roundOffAmt)
        {
            DBCommon.GetCommand(ref mCmd1);
            sb = new StringBuilder();
            mCmd1.Parameters.Clear();
            sb.Append(" UPDATE " + module + " SET " + column + " = ? ");
            mCmd1.Parameters.Add("@" + column, OleDbType.Double).Value = amount;
            if (roundOffCol != "")
            {
                sb.Append(", " + roundOffCol + " = ? ");
                mCmd1.Parameters.Add("@" + roundOffCol, OleDbType.Double).Value = roundOffAmt;
            }
            sb.Append(" WHERE emp_code = ? AND mnth_year = ? AND ISNULL(BatchId, 0) = ? AND ISNULL(SupType, '') = ? ");
            mCmd1.Parameters.Add("@emp_code", OleDbType.Integer).Value = Convert.ToInt32(row["emp_code"]);
            mCmd1.Parameters.Add("@mnth_year", OleDbType.Integer).Value = mnth_year;
            mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = Convert.ToInt32(row["RowBatchId"]);
            mCmd1.Parameters.Add("@SupType", OleDbType.VarChar).Value = Convert.ToString(row["RowSupType"]);
            return objDBTrans.ExecTrans(sb.ToString(), mCmd1.Parameters);
        }
        #endregion
    }
}
