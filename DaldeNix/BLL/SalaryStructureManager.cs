/*
 * Builds a salary-structure manager tied to one pay type and one user identity. It maps the pay
 * type to a table name in tabName and creates the data-access and manager objects the rest of the
 * partial class uses. The regular constructor decrypts the identity's company code and builds
 * SalarySlipDB from it. The HRMS migration constructor instead passes a provider string and dbType
 * to each collaborator and sets genrateSalaryStructforHRMS. The file also fixes the index
 * constants for value arrays, group columns, tax outputs, earning and deduction slots and spread
 * columns, and loadSpread sizes a FarPoint grid.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using DaldeNix.DAL;
using DraroTro.DAL;
using DraroTro.BO.Salary;
using DraroTro.BLL;
using SylaTec;
using DraroTro.BO;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        #region Declare Objects
        /// <summary>
        /// Pay type given to the constructor; it selects both tabName and the SalaryStructureDB
        /// variant built there.
        /// </summary>
        private DraroTro.BO.Salary.SalaryStructure.SalaryPayType objSalaryPayType;
        private SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// objSalaryPayDB, objSalaryColumnManager, objSalaryAtPayDB, the budget objects and
        /// objAppSetUpDB are not assigned by either constructor, so they stay null until another
        /// member creates them.
        /// </summary>
        private SalaryStructureDB objSalaryPayDB = null;
        private SalaryStructureDB objSalaryStructureDB = null;
        private SalaryColumnManager objSalaryColumnManager = null;
        private DaldeNix.DAL.SalaryAtPayDB objSalaryAtPayDB = null;
        private DraroTro.BLL.BudgetManager objBudgetManager = null;
        private DraroTro.DAL.BudgetDB objBudgetDB = null;
        private SpinePayCommon.DAL.AppSetUpDB objAppSetUpDB = null;
        private SalarySlipDB objSalarySlipDB = null;
        /// <summary>
        /// Table name chosen in the constructor from the pay type; if the pay type matches none of
        /// the listed values, it keeps its default of null.
        /// </summary>
        private string tabName { get; set; }
        private GroupMultiMastManager objGroupMultiMastManager = null;
        private EmployeeManager objEmployeeManager = null;
        public string fromAddress = "";
        public string ErrorMsg = "";
        #endregion

        #region Variables Declaration
        const string MYNAMESPACE = "DaldeNix.BLL.SalaryStructureManager";

        private int retVal = 0;

        // columns for Month as a value
        const byte MNTH_YEAR_N = 0;
        /// <summary>
        /// Together with MNTH_YEAR_N above, these run from 0 to 51 with no gaps or repeats, so an
        /// array indexed by them needs at least 52 elements; a new column would take the next free
        /// value, 52.
        /// </summary>
        const byte EMP_CONFIRM_N = 1;
        const byte NEW_JOIN_N = 2;
        const byte EMP_LEFT_N = 3;
        const byte MONTH_JOIN_N = 4;
        const byte MONTH_CONFIRM_N = 5;
        const byte EMP_AGE_N = 6;
        const byte PF_FLAG_N = 7;
        const byte ESIC_FLAG_N = 8;
        const byte PT_FLAG_N = 9;
        const byte EMP_RESIGN_N = 10;
        const byte PROCESS_TYPE_N = 11;
        const byte MONTH_PFJOIN_N = 12;
        const byte MONTH_PROB_N = 13;
        const byte MONTH_GROUPJOIN_N = 14;
        const byte MONTH_RESIGNOFFER_N = 15;
        const byte MONTH_RESIGN_N = 16;
        const byte MONTH_JOINPF_N = 17;
        const byte IDP_N = 18;              // columns for Month as a Day
        const byte IABS_N = 19;
        const byte ILWP_N = 20;
        const byte ICL_N = 21;
        const byte ISL_N = 22;
        const byte IPL_N = 23;
        const byte ICOLESS_N = 24;
        const byte ICOADD_N = 25;
        const byte IOL_N = 26;
        const byte IWO_N = 27;
        const byte IPH_N = 28;
        const byte IEO_N = 29;
        const byte IWOP_N = 30;
        const byte IPHP_N = 31;
        const byte IOD_N = 32;
        const byte IDW_N = 33;
        const byte ILM_N = 34;
        const byte MNTH_N = 35;     // present for which month, i.e payrun_month and payrun_year
        const byte ESIC_N = 36;     // ESIC Enforcement date
        const byte RESIGNDAYS_N = 37;// Resignation in days
        const byte GRFLAGVAL_N = 38;// Group Multi Enforcement date
        const byte BRFLAGVAL_N = 39;
        const byte DEPTFLAGVAL_N = 40;
        const byte DESIGFLAGVAL_N = 41;
        const byte DIVFLAGVAL_N = 42;
        const byte CATEFLAGVAL_N = 43;
        const byte GROUPFLAGVAL_N = 44;
        const byte UNITFLAGVAL_N = 45;
        const byte STAFLAGVAL_N = 46;
        const byte MNTH_YEAR_CONFIRM_N = 47;
        const byte MNTH_YEAR_JOIN_N = 48;
        const byte CURRATE_N = 49;
        const byte P_COUNT_N = 50;
        const byte SUP_MODE_N = 51;

        // columns for Group Names
        const byte NEW_BASIC_G = 0;
        /// <summary>
        /// With NEW_BASIC_G these cover 0 to 56 contiguously, so an array indexed by them needs 57
        /// slots. The _G values overlap the _N values numerically, so each set must index its own
        /// array.
        /// </summary>
        const byte BASIC_G = 1;
        const byte TOT_DAY_G = 2;
        const byte DAY_PRESENT_G = 3;
        const byte SK_LEAVE_G = 4;
        const byte PRIV_LEAVE_G = 5;
        const byte CAS_LEAVE_G = 6;
        const byte COMPEN_LEAVE_ENJOY_G = 7;
        const byte OTHLEAVE_G = 8;
        const byte LEAVE_WO_PAY_G = 9;
        const byte DAY_ABSENT_G = 10;
        const byte NOT_PRESENT_G = 11;
        const byte WKLY_OFF_G = 12;
        const byte PAID_HOLIDAY_G = 13;
        const byte OT_HOURS_G = 14;
        const byte SHIFT_1_G = 15;
        const byte SHIFT_2_G = 16;
        const byte SHIFT_3_G = 17;
        const byte PLENCH_G = 18;
        const byte CLENCH_G = 19;
        const byte SKENCH_G = 20;
        const byte OTENCH_G = 21;
        const byte COENCH_G = 22;
        const byte COMPEN_LEAVE_ACCRUED_G = 23;
        const byte NOT_HOURS_G = 24;
        const byte DA_G = 25;
        const byte PLB_G = 26;
        const byte CRI_G = 27;
        const byte ISARREARS_G = 28;
        const byte L1_G = 29;
        const byte L1ENCH_G = 30;
        const byte L1_BAL_G = 31;
        const byte L2_G = 32;
        const byte L2ENCH_G = 33;
        const byte L2_BAL_G = 34;
        const byte L3_G = 35;
        const byte L3ENCH_G = 36;
        const byte L3_BAL_G = 37;
        const byte L4_G = 38;
        const byte L4ENCH_G = 39;
        const byte L4_BAL_G = 40;
        const byte L5_G = 41;
        const byte L5ENCH_G = 42;
        const byte L5_BAL_G = 43;
        const byte SK_LEAVE_BAL_G = 44;
        const byte CAS_LEAVE_BAL_G = 45;
        const byte PRIV_LEAVE_BAL_G = 46;
        const byte COMPEN_LEAVE_BAL_G = 47;
        const byte OTH_LEAVE_BAL_G = 48;
        const byte HR_RATE_G = 49;
        const byte SK_INCREM_G = 50;
        const byte CAS_INCREM_G = 51;
        const byte PRIV_INCREM_G = 52;
        const byte COMPEN_INCREM_G = 53;
        const byte OTHINCREMENT_G = 54;
        const byte DAY_PAID_G = 55;
        const byte OT_AMOUNT_G = 56;

        // Below columns for Outputs from TaxCalculation
        const byte NETPAID_O = 0;
        /// <summary>
        /// With NETPAID_O these span 0 to 4, five output slots in all.
        /// </summary>
        const byte NET_SAL_O = 1;
        const byte TDSRATE_O = 2;
        const byte TDSAMT_O = 3;
        const byte TAXABLEINCOME_O = 4;

        #region Earning and Deduction
        /// <summary>
        /// Slots 0 to 16 with no gaps; the first three groups pair a name slot with the amount slot
        /// after it (0/1, 2/3, 4/5), and the rest are single slots.
        /// </summary>
        const byte cAllowance_name = 0;
        const byte cAllowance_amt = 1;

        const byte cDeduction_name = 2;
        const byte cDeduction_amt = 3;

        const byte cVariable_name = 4;
        const byte cVariable_amt = 5;

        const byte cNew_basic_others = 6;

        const byte cGrossVariables = 7;

        const byte cBranchVariables = 8;

        const byte cCol = 9;

        const byte cGradeVariables = 10;

        const byte cNew_basic_name = 11;

        const byte cSumVariables = 12;

        const byte cOtherVariables = 13;

        const byte cOtherAllowance = 14;

        const byte cFixedFormula = 15;

        const byte cTaxableAllowance = 16;
        #endregion

        const int cTotRows = 200;

        const int cVarRows = 18;
        const int cTotColumns = 25;

        /// <summary>
        /// Public counters of employee detail, allowance, deduction, variable and reimbursement
        /// entries; they start at 0 and the constructors do not set them.
        /// </summary>
        public int empDetailCnt;
        public int allowanceCnt;
        public int deductionCnt;
        public int variableCnt;
        public int reimCnt;

        /// <summary>
        /// Set to true only by the HRMS migration constructor, which also fills provider and
        /// dbType; on the regular path all three keep these initial values.
        /// </summary>
        bool genrateSalaryStructforHRMS { get; set; } = false;
        string provider = string.Empty;
        int dbType = 0;

        const int Tot_Days = 30;

        // variables for Spread columns
        const int S_CHECKBOX = 0;
        const int S_EMP_CODE = 1;
        const int S_GRADEID = 2;
        const int S_MNTH_YEAR = 3;
        const int S_REDPROC = 4;
        const int S_EMP_T_CODE = 5;
        const int S_EMP_NAME = 6;
        const int S_MONTH_DAILY = 7;
        /// <summary>
        /// Spread column indexes: S_Aprove_Reject is 8 and S_BASIC is 9, so by index the
        /// approve/reject column sits before basic even though it is declared after it.
        /// </summary>
        const int S_BASIC = 9;
        const int S_Aprove_Reject = 8;
        #endregion

        #region Other Variables

        /// <summary>
        /// Filled only by the regular constructor with the decrypted company code; the HRMS
        /// constructor leaves it at its initial value.
        /// </summary>
        string mCompanyCode = string.Empty;

        public StringBuilder sbHeader;
        public StringBuilder sbMainHeader;

        /// <summary>
        /// Set to true by the regular constructor for the Proposed pay type; the HRMS constructor
        /// does not set it, even for Proposed.
        /// </summary>
        private bool IsProposed = false;
        public bool IsStdHeadsDefined = true;

        /// <summary>
        /// Both flags start at 0, and neither constructor changes them.
        /// </summary>
        private int pf_flag = 0;
        private int esic_flag = 0;
        // Error Trapping done for Std. Heads.

        //so emp leaving mid month will be processed for salary
        int tempForMnthYr = 0;

        /// <summary>
        /// Statutory head codes held as strings; neither constructor fills them, so they keep their
        /// initial value until another member sets them.
        /// </summary>
        string mPension_Contribution_Code = string.Empty;
        string mPF_Contribution_Code = string.Empty;
        string mESIC_Cont_Code = string.Empty;
        string mT_PF_Contribution_Code = string.Empty;
        string mT_Pension_Contribution_Code = string.Empty;

        string mPF_Code = string.Empty;
        string mEDLI_21_Code = string.Empty;
        string mEDLI_22_Code = string.Empty;
        string mAdmin_Charges_Code = string.Empty;
        string mESIC_Code = string.Empty;
        string mPT_Code = string.Empty;
        string mVPF_Code = string.Empty;
        string mT_PF_Code = string.Empty;
        string mT_VPF_Code = string.Empty;
        string mGender = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// Regular constructor: it stores the pay type and identity, decrypts the company code with
        /// GlobalFunctions.SpineDecrypt and a key from getHashKey, and then builds the
        /// collaborators.
        /// </summary>
        public SalaryStructureManager(DraroTro.BO.Salary.SalaryStructure.SalaryPayType objSalaryPayType, SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.objSalaryPayType = objSalaryPayType;

            // to get Company Code

            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            // to determine TabName
            objSalaryStructureDB = new SalaryStructureDB(objSalaryPayType, objSpineUserIdentity);
            // SalaryStructureDB has already been created with the same pay type and identity; this
            // chain only sets tabName, and IsProposed for Proposed.
            if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.EmpPay)
            {
                tabName = "EmpPay";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.EmpPayHis)
            {
                tabName = "EmpPayHis";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Atten)
            {
                tabName = "Atten";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Suplimen)
            {
                tabName = "Suplimen";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Atten_Basket)
            {
                tabName = "Atten_Basket";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Proposed)
            {
                // Proposed is the only case whose table name differs from the pay-type name, and
                // the only one that also sets IsProposed.
                tabName = "emppay_proposed";
                IsProposed = true;
            }

            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.EmpPayHisArrears)
            {
                tabName = "EmpPayHisArrears";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Arrears_Basket)
            {
                tabName = "Arrears_Basket";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Suplimen_Flag)
            {
                tabName = "Suplimen_Flag";
            }

            // Uses mCompanyCode, so the decryption has to run earlier in the constructor; the two
            // managers below take the identity directly.
            objSalarySlipDB = new SalarySlipDB(mCompanyCode);
            objGroupMultiMastManager = new GroupMultiMastManager(objSpineUserIdentity);
            objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
        }

        // Constructor for HRMS Employee Migration
        public SalaryStructureManager(String mProvider, DraroTro.BO.Salary.SalaryStructure.SalaryPayType objSalaryPayType,
            SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            // The HRMS path keeps the provider and dbType so that every collaborator below is
            // built with them; mCompanyCode is not computed here.
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.objSalaryPayType = objSalaryPayType;
            this.genrateSalaryStructforHRMS = true;
            this.provider = mProvider;
            this.dbType = dbType;

            // to determine TabName
            objSalaryStructureDB = new SalaryStructureDB(mProvider, objSalaryPayType, objSpineUserIdentity, dbType);
            if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.EmpPay)
            {
                tabName = "EmpPay";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.EmpPayHis)
            {
                tabName = "EmpPayHis";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Atten)
            {
                tabName = "Atten";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Suplimen)
            {
                tabName = "Suplimen";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Atten_Basket)
            {
                tabName = "Atten_Basket";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Proposed)
            {
                // Same table name as in the regular constructor, but on this path IsProposed stays
                // false.
                tabName = "emppay_proposed";
            }

            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.EmpPayHisArrears)
            {
                tabName = "EmpPayHisArrears";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Arrears_Basket)
            {
                tabName = "Arrears_Basket";
            }
            else if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Suplimen_Flag)
            {
                tabName = "Suplimen_Flag";
            }

            // SalarySlipDB, GroupMultiMastManager and EmployeeManager all receive mProvider and
            // dbType, matching the SalaryStructureDB built above.
            objSalarySlipDB = new SalarySlipDB(mProvider, dbType);
            objGroupMultiMastManager = new GroupMultiMastManager(mProvider, objSpineUserIdentity, dbType);
            objEmployeeManager = new EmployeeManager(mProvider, objSpineUserIdentity, dbType);
        }

        #endregion

        // sets the size of the spread and enables client-side calculation
        public void loadSpread(ref FarPoint.Web.Spread.FpSpread FpSpread1)
        {
            // Height is fixed at 500 pixels, while width follows the container at 100 percent.
            FpSpread1.Height = Unit.Pixel(500);
            FpSpread1.Width = Unit.Percentage(100);
            FpSpread1.ClientAutoCalculation = true;
        }
    }
}
