/*
 * Reads and checks budget data: the employee page's field captions, the budget areas in
 * BudgetBase, the total budget of one salary structure, and whether budget, salary or non-salary
 * rows exist. Both BudgetBase lists run through ReadBudgetBase and differ only in the clause they
 * pass. GeteAmount takes a list of areas, such as GetBudgetBaseList returns, and adds one AND
 * condition per area on BudgetMaster, taking each value from the salary structure. The Is… checks
 * prepare mCmd1 and its parameters and then let HasRows run the query. sb, mCmd1 and dr are
 * instance fields shared by every method, so calls on one object must run one at a time.
 */
using Microsoft.VisualBasic;
using SylaTec;
using PelriZa;
using PelriZa.Factory;
using SpinePayCommon.BO;
using DraroTro.BO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.OleDb;

namespace DraroTro.DAL
{
    /// <summary>
    /// Data access for budgets.
    /// </summary>
    public class BudgetDB
    {
        private const string MYNAMESPACE = "DraroTro.DAL.BudgetDB";

        System.Text.StringBuilder sb = null;
        PelriZa.Interface.IDatabase objDB = null;

        OleDbCommand mCmd1 = null;
        System.Data.Common.DbDataReader dr = null;
        string mProvider = "";
        int mGDatabaseType = 0;
        String mCompanyCode = "";

        public BudgetDB(String mCompanyCode)
        {
            this.mCompanyCode = mCompanyCode;
            // This throws when the company code has no connection string, and the factory gets the
            // encoded provider string.
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            mGDatabaseType = GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);
            mProvider = GlobalFunctions.EncodeData(mProvider);
            objDB = SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
        }

        /// <summary>
        /// The field names and captions of the employee page (UA_PageFieldMaster rows of empinfo),
        /// used to name fields in log remarks. Null on error.
        /// </summary>
        public List<PageField> GetFieldCaption()
        {
            try
            {
                List<PageField> objList = new List<PageField>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT FieldId, FieldName, FieldCaption, TabName FROM UA_PageFieldMaster ");
                sb.Append(" WHERE TabName = ? ");
                // The single ? is bound to the fixed tab name empinfo, so only that page's fields
                // come back.
                mCmd1.Parameters.Add("@TabName", OleDbType.VarChar).Value = "empinfo";

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            PageField obj = new PageField();
                            obj.FieldId = Convert.ToInt32(Conversion.Val(dr["FieldId"] + ""));
                            // Null names and captions become empty strings through the
                            // concatenation with "".
                            obj.FieldName = Convert.ToString(dr["FieldName"] + "");
                            obj.FieldCaption = Convert.ToString(dr["FieldCaption"] + "");
                            obj.TabName = Convert.ToString(dr["TabName"] + "");
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch field captions.", ex, type, ExceptionHandler.ExceptionType.BOL);
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// The budget areas chosen for the budget (active BudgetBase rows) in their order. FieldId
        /// 1 company, 2 grade, 3 branch, 4 department, 5 division, 6 unit, 7 category, 8 group,
        /// 9 designation. Null on error.
        /// </summary>
        public List<BudgetBase> GetBudgetBaseList()
        {
            // FieldOrder sets the order of the areas, and only rows with IsActive 1 are read.
            return ReadBudgetBase(" WHERE IsActive = 1 ORDER BY FieldOrder ");
        }

        /// <summary>
        /// Every budget area of BudgetBase, chosen or not, by FieldId. Null on error.
        /// </summary>
        public List<BudgetBase> ListBudgetArea()
        {
            // There is no WHERE here, so active and inactive areas come back alike.
            return ReadBudgetBase(" ORDER BY FieldId ");
        }

        /// <summary>
        /// Runs SELECT FieldId FROM BudgetBase followed by the given text exactly as passed, so
        /// condition must begin with WHERE or ORDER BY and can carry no parameters. Each BudgetBase
        /// it returns holds only FieldId. The result is an empty list when there are no rows and
        /// null on error.
        /// </summary>
        private List<BudgetBase> ReadBudgetBase(string condition)
        {
            try
            {
                List<BudgetBase> objList = new List<BudgetBase>();
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                sb.Append(" SELECT FieldId FROM BudgetBase ");
                sb.Append(condition);

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            BudgetBase obj = new BudgetBase();
                            // A null or non-numeric FieldId becomes 0 through Conversion.Val, and
                            // 0 matches no case in the switch of GeteAmount.
                            obj.FieldId = Convert.ToInt32(Conversion.Val(dr["FieldId"] + ""));
                            objList.Add(obj);
                        }
                    }
                    dr.Close();
                }
                return objList;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch budget areas.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // Null, not an empty list, tells the caller that the read failed.
                return null;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// The budget amount (BudgetMaster) for the combination of the given areas that the salary
        /// structure's employee falls in: each area adds the condition on its column, e.g. grade
        /// and branch give the budget of that grade in that branch. 0 when none is set or on error.
        /// </summary>
        public double GeteAmount(List<BudgetBase> lstBudgetBase, DraroTro.BO.Salary.SalaryStructure objSalaryStructure)
        {
            try
            {
                double amount = 0;
                PelriZa.DBCommon.GetCommand(ref mCmd1);
                sb = new System.Text.StringBuilder();
                mCmd1.Parameters.Clear();

                // SUM adds the Amount of every matching row, so several BudgetMaster rows for one
                // combination are summed together, and with no condition the whole table is
                // summed.
                sb.Append(" SELECT SUM(Amount) BudgetAmt FROM BudgetMaster WHERE 1=1 ");
                // A null or empty area list adds no condition, which gives the total of all
                // BudgetMaster rows.
                if (lstBudgetBase != null)
                {
                    foreach (BudgetBase objBudgetBase in lstBudgetBase)
                    {
                        // Each case appends its ? and adds its parameter in the same step, so the
                        // positional parameters stay in the order of their placeholders. For
                        // example, areas 2 then 3 give " AND GradeId = ? AND BranchId = ? ", with
                        // GradeId bound first and BranchId second. A FieldId outside 1 to 9 adds
                        // nothing.
                        switch (objBudgetBase.FieldId)
                        {
                            case 1:
                                sb.Append(" AND Compid = ? ");
                                // Every listed area reads its value from an object inside
                                // objSalaryStructure. If that object is null, the exception is
                                // caught and logged, and the method returns 0.
                                mCmd1.Parameters.Add("@Compid", OleDbType.Integer).Value = Convert.ToInt32(objSalaryStructure.objEmployee.Compid);
                                break;
                            case 2:
                                sb.Append(" AND GradeId = ? ");
                                mCmd1.Parameters.Add("@GradeId", OleDbType.Integer).Value = objSalaryStructure.objGrade.GradeId;
                                break;
                            case 3:
                                sb.Append(" AND BranchId = ? ");
                                mCmd1.Parameters.Add("@BranchId", OleDbType.Integer).Value = objSalaryStructure.objBranch.BranchId;
                                break;
                            case 4:
                                sb.Append(" AND DeptId = ? ");
                                mCmd1.Parameters.Add("@DeptId", OleDbType.Integer).Value = objSalaryStructure.objDepartment.DeptId;
                                break;
                            case 5:
                                sb.Append(" AND DivisionId = ? ");
                                // Convert.ToInt32 throws on a value that is not a whole number in
                                // range, which ends in the catch and a result of 0.
                                mCmd1.Parameters.Add("@DivisionId", OleDbType.Integer).Value = Convert.ToInt32(objSalaryStructure.objDivision.DivisionId);
                                break;
                            case 6:
                                sb.Append(" AND UnitId = ? ");
                                mCmd1.Parameters.Add("@UnitId", OleDbType.Integer).Value = Convert.ToInt32(objSalaryStructure.objEmpUnit.UnitID);
                                break;
                            case 7:
                                sb.Append(" AND CategoryId = ? ");
                                mCmd1.Parameters.Add("@CategoryId", OleDbType.Integer).Value = Convert.ToInt32(objSalaryStructure.objCategory.CategoryID);
                                break;
                            case 8:
                                sb.Append(" AND GroupId = ? ");
                                mCmd1.Parameters.Add("@GroupId", OleDbType.Integer).Value = objSalaryStructure.objGroup.GroupID;
                                break;
                            case 9:
                                sb.Append(" AND DesigId = ? ");
                                mCmd1.Parameters.Add("@DesigId", OleDbType.Integer).Value = Convert.ToInt32(objSalaryStructure.objDesignation.DesigId);
                                break;
                        }
                    }
                }

                mCmd1.CommandText = sb.ToString();
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // SUM yields one row even when nothing matches, with a null total. Null + ""
                    // is an empty string, and Conversion.Val of that is 0, so a budget with no
                    // matching row comes out as 0.
                    if (dr.HasRows)
                    {
                        dr.Read();
                        amount = Conversion.Val(dr["BudgetAmt"] + "");
                    }
                    dr.Close();
                }
                return amount;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch budget amount.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // An error also returns 0, the same value as a budget that was never set.
                return 0;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Whether the query returns a row. False on error.
        /// </summary>
        private bool HasRows(string query)
        {
            try
            {
                bool exists = false;
                // mCmd1 is neither fetched nor cleared here. The caller must already have called
                // GetCommand and added every parameter that the query's ? marks need, as the four
                // Is… methods do.
                mCmd1.CommandText = query;
                dr = objDB.ExecReader(mCmd1.CommandText, mCmd1.Parameters);
                if (dr != null)
                {
                    // Only whether a row exists is read, and no row is consumed.
                    exists = dr.HasRows;
                    dr.Close();
                }
                return exists;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot check budget data.", ex, type, ExceptionHandler.ExceptionType.BOL);
                // A failure reads as "no rows", so the Is… methods return false on error.
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Whether any budget amount has been set (a BudgetMaster row). False on error.
        /// </summary>
        public bool IsBudgetMasterExist()
        {
            // mCmd1 is fetched and cleared first because HasRows uses the command exactly as it
            // finds it.
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            mCmd1.Parameters.Clear();
            // TOP 1 1 returns at most one constant row, which is enough for HasRows to answer.
            return HasRows(" SELECT TOP 1 1 FROM BudgetMaster ");
        }

        /// <summary>
        /// Whether salary has been processed for any month (an atten row). False on error.
        /// </summary>
        public bool IsSalaryProcessExists()
        {
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            mCmd1.Parameters.Clear();
            // Any atten row counts, whatever its month or employee.
            return HasRows(" SELECT TOP 1 1 FROM atten ");
        }

        /// <summary>
        /// Whether non-salary budget expenditure (BudgetNonSalary) is entered for the salary head
        /// col_code. False on error.
        /// </summary>
        public bool IsNonSalaryExists(string col_code)
        {
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            mCmd1.Parameters.Clear();
            // A null col_code is sent as an empty string, which then matches only rows whose
            // col_code is empty.
            mCmd1.Parameters.Add("@col_code", OleDbType.VarChar).Value = col_code + "";
            return HasRows(" SELECT TOP 1 1 FROM BudgetNonSalary WHERE col_code = ? ");
        }

        /// <summary>
        /// Whether a budget area (BudgetBase) of this field name exists; IsActive 1 counts only the
        /// areas chosen for the budget. False on error.
        /// </summary>
        public bool IsFieldExists(string FieldName, int IsActive)
        {
            PelriZa.DBCommon.GetCommand(ref mCmd1);
            mCmd1.Parameters.Clear();
            mCmd1.Parameters.Add("@FieldName", OleDbType.VarChar).Value = FieldName + "";
            // Only IsActive 1 adds the active filter. Any other value, 0 included, checks every
            // row of that name, active or not.
            return HasRows(IsActive == 1 ? " SELECT TOP 1 1 FROM BudgetBase WHERE FieldName = ? AND IsActive = 1 "
                                         : " SELECT TOP 1 1 FROM BudgetBase WHERE FieldName = ? ");
        }
    }
}
