/*
 * Carries out one-off data and schema repairs for the upgrade layer. One method fills in missing
 * batch codes, one moves a Suplimen_Flag table from another schema into dbo, and one drops the
 * primary key of Emppay_Proposed_Mkr_Ckr. Each method resets the shared mCmd1 command through
 * DBCommon.GetCommand and runs its SQL through objDB or the class's execQuery helper.
 */
using System;
using SpinePayCommon.BO;
using System.Data.OleDb;
using SylaTec;
using PelriZa;
using SpineDBHelper;
using SpinePayCommon.DAL;
using DraroTro.BO;
using System.Data;
using System.Text;
using System.Data.Common;
using DraroTro.BO.Helper.DataUpgrade;
using Microsoft.VisualBasic;
using System.Linq;
using DraroTro.BO.Loan;

namespace DraroTro.DAL
{
    public partial class DataUpgradeDB
    {
        public Boolean PushBatchCodeToBatchMast()
        {
            try
            {
                Int32 iSrNo = 0;
                Int32 iMnthYear = 0;
                Int32 iBatchFor = 0;

                DBCommon.GetCommand(ref mCmd1);

                StringBuilder sb = new StringBuilder();
                sb.Clear();
                // The sort order is what makes the serial numbering work: rows with the same
                // BatchFor and mnth_year arrive one after another.
                sb.Append(" select * from BatchMast where BatchCode is null order by BatchFor, mnth_year, Batchsrno ");

                mCmd1.CommandText = sb.ToString();
                mCmd1.Parameters.Clear();
                DataTable dt = objDB.ExecDataSet(mCmd1.CommandText, mCmd1.Parameters).Tables[0];

                if ((dt != null) && (dt.Rows.Count > 0))
                {
                    sb.Clear();
                    sb.Append(" update BatchMast set ");
                    sb.Append(" BatchCode = ? ");
                    sb.Append(" where BatchId = ? ");

                    foreach (DataRow r in dt.Rows)
                    {
                        String sBatchCode = string.Empty;

                        // The serial number restarts at 1 whenever the month or BatchFor changes.
                        // For example, three rows for BatchFor 0 in one month get serials 1, 2 and
                        // 3, and the next BatchFor 1 row gets 1.
                        if ((Convert.ToInt32(r["mnth_year"]) == iMnthYear) && (Convert.ToInt32(r["BatchFor"]) == iBatchFor))
                            iSrNo++;
                        else
                        {
                            iMnthYear = Convert.ToInt32(r["mnth_year"]);
                            iBatchFor = Convert.ToInt32(r["BatchFor"]);
                            iSrNo = 1;
                        }

                        // A BatchFor of 0 gives prefix P and 1 gives S; any other value gives A.
                        // The month part is formatted text with " - " replaced by "_", and the
                        // serial number is appended at the end.
                        sBatchCode = string.Format("{0}_{1}_{2}", iBatchFor == 0 ? "P" : iBatchFor == 1 ? "S" : "A", CommonFunctions.GetMonthYearName(iMnthYear, "MMM").Replace(" - ", "_"), iSrNo);

                        mCmd1.CommandText = sb.ToString();
                        mCmd1.Parameters.Clear();
                        mCmd1.Parameters.Add("@BatchCode", OleDbType.VarChar).Value = sBatchCode;
                        mCmd1.Parameters.Add("@BatchId", OleDbType.Integer).Value = Convert.ToInt32(r["BatchId"]);
                        objDB.ExecNonQuery(mCmd1.CommandText, mCmd1.Parameters);

                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        public void RepairSuplimen_FlagTablesSchema()
        {
            DBCommon.GetCommand(ref mCmd1);

            StringBuilder sb = new StringBuilder();
            DbDataReader dbReader = null;
            string strTableName = "";

            sb.Append(" SELECT sys.schemas.name + '.Suplimen_Flag' TabName FROM sys.tables ");
            sb.Append(" INNER JOIN sys.schemas ON sys.tables.schema_id = sys.schemas.schema_id ");
            // Schema_id 1 is dbo, so this finds a Suplimen_Flag table in some other schema. Only
            // the first match is read.
            sb.Append(" WHERE sys.tables .name = 'Suplimen_Flag' AND sys.schemas.schema_id != 1 ");

            mCmd1.CommandText = sb.ToString();
            mCmd1.Parameters.Clear();
            dbReader = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
            if (dbReader != null)
            {
                if (dbReader.HasRows)
                {
                    dbReader.Read();
                    strTableName = Convert.ToString(dbReader[0]);
                }
                dbReader.Close();
            }

            if (!string.IsNullOrEmpty(strTableName))
            {
                // The repair runs only when the dbo copy holds no rows, so no data is lost by
                // dropping it.
                if (!IsRecordExist(" SELECT * FROM dbo.Suplimen_Flag ", null))
                {
                    sb.Clear();
                    sb.Append(" DROP TABLE dbo.Suplimen_Flag ");
                    // The dbo copy must be dropped before the transfer, because the moved table
                    // would otherwise clash with its name.
                    execQuery(sb.ToString(), null);

                    // This adds 140 MONEY columns, v61 through v200, to the table in the other
                    // schema.
                    for (Int32 iColumnLoop = 61; iColumnLoop <= 200; iColumnLoop++)
                    {
                        sb.Clear();
                        sb.Append(" ALTER TABLE " + strTableName + " ADD ");
                        sb.Append(string.Format(" v{0} MONEY ", iColumnLoop));
                        execQuery(sb.ToString(), null);
                    }
                    sb.Clear();
                    sb.Append(" ALTER SCHEMA [dbo] TRANSFER " + strTableName + " ");
                    execQuery(sb.ToString(), null);
                }
            }
        }

        public void RemovePKFromEmppay_Proposed_Mkr_Ckr()
        {
            DBCommon.GetCommand(ref mCmd1);

            StringBuilder sb = new StringBuilder();
            DbDataReader dbReader = null;
            string strConstraintName = "";

            sb.Append(" SELECT KU.CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS AS TC  ");
            sb.Append(" INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE AS KU ");
            // The join returns one row per key column, and all those rows share the same
            // constraint name, so reading only the first row is enough.
            sb.Append(" ON TC.CONSTRAINT_TYPE = 'PRIMARY KEY' ");
            sb.Append(" AND TC.CONSTRAINT_NAME = KU.CONSTRAINT_NAME ");
            sb.Append(" AND KU.table_name='Emppay_Proposed_Mkr_Ckr' ");

            mCmd1.CommandText = sb.ToString();
            mCmd1.Parameters.Clear();
            dbReader = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
            if (dbReader != null)
            {
                if (dbReader.HasRows)
                {
                    dbReader.Read();
                    strConstraintName = Convert.ToString(dbReader[0]);
                }
                dbReader.Close();
            }


            // If no primary key is found, the table is left as it is.
            if (!string.IsNullOrEmpty(strConstraintName))
            {
                sb.Clear();
                sb.Append(" ALTER TABLE Emppay_Proposed_Mkr_Ckr DROP CONSTRAINT " + strConstraintName + " ");
                execQuery(sb.ToString(), null);
            }
        }
    }
}
