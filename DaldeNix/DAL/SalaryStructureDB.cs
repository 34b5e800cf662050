/*
 * Sets up data access for one kind of salary record and saves salary structures. Each constructor
 * builds the database object through a factory and maps the requested pay type to a table name
 * held in tabName. The first constructor works out its connection from the user's company code,
 * while the second takes a ready provider string and database type. GetColList reads the
 * allowance, deduction and variable column lists from a new SalaryStructure, and Save hands its
 * object to SaveTrans.
 */
using System;
using System.ComponentModel.Design;
using System.Text;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Common;
using Newtonsoft.Json; 
using SpineDBHelper;
using SylaTec;
using DraroTro.BO.Salary;
using SpinePayCommon.BO;



namespace DaldeNix.DAL
{
    public partial class SalaryStructureDB
    {
        /**
         * This class defines methods required at DataBase level
         */

        #region Local fields
        private const string MYNAMESPACE = "DaldeNix.DAL.SalaryStructureDB";

        /// <summary>
        /// Instance state shared by this class's methods; the reader and command fields start as
        /// null.
        /// </summary>
        private StringBuilder sb = null;
        private PelriZa.Interface.IDatabase objDB = null;
        private DbDataReader dr = null;
        private OleDbCommand mCmd1 = null;
        /// <summary>
        /// Table name picked by the constructor from the pay type; a pay type with no matching
        /// branch leaves it null.
        /// </summary>
        private string tabName { get; set; }
        /// <summary>
        /// Decrypted company code, used as the name of the configured connection string entry; it
        /// stays empty when the background constructor is used.
        /// </summary>
        string mCompanyCode = "";
        private string mProvider = "";
        private int mGDatabaseType = 0;
        private SalaryStructure obj = null;
        SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity = null;

        #endregion

        #region Constructors


        /// <summary>
        /// Constructor
        /// </summary>
        public SalaryStructureDB(SalaryStructure.SalaryPayType salType, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            // ---- DECRYPT COMPANY CODE KEY ---- //
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            //----------------Connection String Setting---------------
            mProvider = ConfigurationManager.ConnectionStrings[mCompanyCode].ConnectionString;
            // The database type comes from the provider name of the same connection string entry,
            // so the connection string and its type always come from one entry.
            mGDatabaseType = SylaTec.GlobalFunctions.SetDatabaseType(ConfigurationManager.ConnectionStrings[mCompanyCode].ProviderName);

            //----ENCODE Connection String

            mProvider = SylaTec.GlobalFunctions.EncodeData(mProvider);

            // The factory gets the encoded connection string (not the raw one) along with the
            // database type worked out above.
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, mGDatabaseType);
            // The identity is stored so that later operations can reach it after construction.
            this.objSpineUserIdentity = objSpineUserIdentity;
            //EMPPAY, EMPPAYHIS, ATTEN, SUPLIMEN, ATTEN_BASKET, EMPPAYARREARS, SUPLIMEN_FLAG
            if (salType == SalaryStructure.SalaryPayType.EMPPAY)
            {
                // Each pay type maps to one table name, for example EMPPAYHIS gives "EmpPayHis"
                // and SALPROPOSAL gives the lower-case "emppay_proposed"; the same mapping is
                // repeated in the background constructor, so any change must be made in both
                // places.
                tabName = "EmpPay";
            }
            else if (salType == SalaryStructure.SalaryPayType.EMPPAYHIS)
            {
                tabName = "EmpPayHis";

            }
            else if (salType == SalaryStructure.SalaryPayType.ATTEN)
            {
                tabName = "Atten";
            }
            else if (salType == SalaryStructure.SalaryPayType.SUPLIMEN)
            {
                tabName = "Suplimen";
            }
            else if (salType == SalaryStructure.SalaryPayType.ATTEN_BASKET)
            {
                tabName = "Atten_Basket";
            }
            else if (salType == SalaryStructure.SalaryPayType.SALPROPOSAL)
            {
                tabName = "emppay_proposed";
            }
            else if (salType == SalaryStructure.SalaryPayType.EMPPAYARREARS)
            {
                tabName = "EmpPayHisArrears";
            }
            else if (salType == SalaryStructure.SalaryPayType.ARREARS_BASKET)
            {
                tabName = "Arrears_Basket";
            }
            else if (salType == SalaryStructure.SalaryPayType.SUPLIMEN_FLAG)
            {
                tabName = "Suplimen_Flag";
            }
        }




        /// <summary>
        /// Constructor - BackGround Process
        /// </summary>
        /// <param name="mProvider"></param>
        public SalaryStructureDB(string mProvider, SalaryStructure.SalaryPayType salType, 
            SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            // The mProvider parameter hides the field of the same name, so the mProvider field and
            // mCompanyCode both keep their empty defaults. The string and dbType go straight to
            // the factory with no decryption, configuration lookup or encoding.
            objDB = PelriZa.Factory.SpineDatabaseFactory.CreateFactory(mProvider, dbType);
            // The identity is kept the same way as in the first constructor.
            this.objSpineUserIdentity = objSpineUserIdentity;
            //EMPPAY, EMPPAYHIS, ATTEN, SUPLIMEN, ATTEN_BASKET, EMPPAYARREARS, SUPLIMEN_FLAG
            if (salType == SalaryStructure.SalaryPayType.EMPPAY)
            {
                // This mapping must stay the same as the one in the first constructor, or the same
                // pay type would use different tables depending on how the object was built.
                tabName = "EmpPay";
            }
            else if (salType == SalaryStructure.SalaryPayType.EMPPAYHIS)
            {
                tabName = "EmpPayHis";

            }
            else if (salType == SalaryStructure.SalaryPayType.ATTEN)
            {
                tabName = "Atten";
            }
            else if (salType == SalaryStructure.SalaryPayType.SUPLIMEN)
            {
                tabName = "Suplimen";
            }
            else if (salType == SalaryStructure.SalaryPayType.ATTEN_BASKET)
            {
                tabName = "Atten_Basket";
            }
            else if (salType == SalaryStructure.SalaryPayType.SALPROPOSAL)
            {
                tabName = "emppay_proposed";
            }
            else if (salType == SalaryStructure.SalaryPayType.EMPPAYARREARS)
            {
                tabName = "EmpPayHisArrears";
            }
            else if (salType == SalaryStructure.SalaryPayType.ARREARS_BASKET)
            {
                tabName = "Arrears_Basket";
            }
            else if (salType == SalaryStructure.SalaryPayType.SUPLIMEN_FLAG)
            {
                tabName = "Suplimen_Flag";
            }
        }
        #endregion

        /// <summary>
        /// Get Coloumn List of perticular Variables to create dynamic table
        /// </summary>
        /// <param name="lstAllowancesCol"></param>
        /// <param name="lstDeductionsCol"></param>
        /// <param name="lstVariablesCol"></param>
        private void GetColList(out SalaryColumnList lstAllowancesCol,
                                    out SalaryColumnList lstDeductionsCol,
                                    out SalaryColumnList lstVariablesCol)
        {
            // Each call replaces the obj field with a new SalaryStructure, so any earlier instance
            // held there is dropped.
            obj = new SalaryStructure();
            // The three lists are filled in the order allowances, deductions, variables, each by
            // column type, from the same new instance.
            lstAllowancesCol = obj.GetColumnList(SalaryStructure.SalaryColumnType.Allowances);
            lstDeductionsCol = obj.GetColumnList(SalaryStructure.SalaryColumnType.Deductions);
            lstVariablesCol = obj.GetColumnList(SalaryStructure.SalaryColumnType.Variables);
        }

        public int Save(SalaryStructure obj)
        {
            // Saves with null as the second argument, so the caller supplies nothing for it, and
            // returns the integer that SaveTrans returns.
            return SaveTrans(obj, null);
        }
    }
}
