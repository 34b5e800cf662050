/*
 * Describes one salary head as plain auto-properties: its codes and names, how its amount is
 * attached and rounded, its tax treatment, limits and payslip settings, with nested enums for each
 * coded setting. No member holds logic, so every value is whatever the last setter wrote, and
 * objGrade alone starts non-null. Most enum-typed properties start at their 0 member (loan_part
 * None, p_day No, round_to Ceiling, slip No, w_day No, the f_slab properties Actual). taxable is
 * the exception, because its 0 matches no member.
 */
namespace DraroTro.BO.Salary
{
    public class SalaryColumn
    {
        public string AccountCode { get; set; }
        public string ActualBasis { get; set; }
        /// <summary>
        /// Inside this class the type SalaryColumnType is the nested enum below, not
        /// SalaryStructure.SalaryColumnType, which has other members. Actual_f_slab, f_slab and
        /// f_slab_Arrears all use the nested one and start as Actual (0).
        /// </summary>
        public SalaryColumnType Actual_f_slab { get; set; }
        public string Alias { get; set; }
        public byte AllowDecimal { get; set; }
        public string ColNarr { get; set; }
        /// <summary>
        /// A byte, not the enDontOverride enum below; casting this byte to that enum gives
        /// DontOverride for 0, Force for 1 and Normal for 2.
        /// </summary>
        public byte DontOverride { get; set; }
        public FBTFlagType FBTFlag { get; set; }
        public byte ForMacro { get; set; }
        public string HugLoan { get; set; }
        public byte IsAtpaytime { get; set; }
        public int IsExclCTC { get; set; }
        public byte IsFlexi { get; set; }
        public byte IsMatrix { get; set; }
        public double ItIntRate { get; set; }
        public LiabilityFlagType LIBFlag { get; set; }
        public int LoanInt { get; set; }
        public string Matrix_Combination { get; set; }
        public double MonthlyMax { get; set; }
        public double MonthlyMin { get; set; }
        public string MonthlySelAmt { get; set; }
        public string OppAccountCode { get; set; }
        public int PrintOrder { get; set; }
        public string Remark { get; set; }
        public byte SaveEmppayHis { get; set; }
        public string TlyColName { get; set; }
        public double col_amt { get; set; }
        public string col_code { get; set; }
        public string col_name { get; set; }
        public string column_code { get; set; }
        public int dedPriOrder { get; set; }
        public double ex_limit { get; set; }
        public SalaryColumnType f_slab { get; set; }
        public SalaryColumnType f_slab_Arrears { get; set; }
        public string frmla { get; set; }
        public AttachAs loan_part { get; set; }
        /// <summary>
        /// Starts as a new Grade, so member reads through objGrade on a fresh column do not throw;
        /// assigning null later removes that guarantee.
        /// </summary>
        public Grade objGrade { get; set; } = new Grade();
        public int override_type { get; set; }
        public CalcOnPresentDay p_day { get; set; }
        public int payroll_type { get; set; }
        public byte perk { get; set; }
        /// <summary>
        /// Starts as Ceiling, the enum's 0 member; No (3) and None (4) are distinct values there,
        /// so a check against one does not match the other.
        /// </summary>
        public RoundOff round_to { get; set; }
        public string sal_reg { get; set; }
        public PrintInPayslip slip { get; set; }
        public double tax_percent { get; set; }
        /// <summary>
        /// A new column holds 0 here, which is neither Yes nor Optional, so a test for taxable 1 or
        /// 2 leaves it out until a value is set.
        /// </summary>
        public Taxable taxable { get; set; }
        public ConsiderWeeklyOff w_day { get; set; }

        /// <summary>
        /// What a salary head is attached to (Col_Mast.loan_part, a tinyint). The code treats values 11 to 30 as the
        /// increment/encashment heads (GetIncrEnchValues maps exactly these twenty) and 0 as None. The tax projection
        /// adds heads of loan_part 7 and 8 to the sums it adds the Grauity and RetrenchmentComp premiums to, and heads
        /// of 10 to the basic of HRA (as the payslip's last basic takes the Basic heads); PF_ADVANCE is the value 1000
        /// that no tinyint holds (saved as 0 with LoanInt 1).
        /// </summary>
        public enum AttachAs
        {
            /// <summary>
            /// Values are explicit and declared out of numeric order (Company 36 and NON_CASH 49
            /// sit near the top, Grauity 7 near the end), so a new member needs its number checked
            /// against all the others; as listed, no two members share one.
            /// </summary>
            None = 0,
            Amount = 1,
            Percentage = 2,
            PercentageOfBasic = 3,
            CtcMonthly = 4,
            CtcAnnual = 5,
            CTCYearly = 6,
            Company = 36,
            NON_CASH = 49,
            Basic = 10,
            Bonus = 9,
            PLEnch = 11,
            CLEnch = 12,
            SKEnch = 13,
            OTEnch = 14,
            COEnch = 15,
            L1Ench = 16,
            L2Ench = 17,
            L3Ench = 18,
            L4Ench = 19,
            L5Ench = 20,
            SKIncrement = 21,
            CASIncrement = 22,
            PrivilegeIncrement = 23,
            CompensationIncrement = 24,
            OtherIncrement = 25,
            L1Increment = 26,
            L2Increment = 27,
            L3Increment = 28,
            L4Increment = 29,
            L5Increment = 30,
            AddDays = 31,
            Advance = 32,
            CED = 33,
            EMPVAR = 34,
            EncashPerDay = 35,
            Grauity = 7,
            /// <summary>
            /// LOAN (37) and Loan (39) differ only in letter case but are separate values; a lookup
            /// of the name that ignores case may land on either.
            /// </summary>
            LOAN = 37,
            Leave_Encashment = 38,
            Loan = 39,
            LoanInterest = 40,
            LoanPrinciple = 41,
            LoanTotal = 42,
            Loan_MCloan = 43,
            Loan_PF_interest = 44,
            Loan_PfDeduct = 45,
            PF_ADVANCE = 1000,
            PTax = 47,
            PersonalLoan = 48,
            RetrenchmentComp = 8,
            UCloan = 50
        }

        /// <summary>
        /// No is 0 and Yes is 1, so casting 0 or 1 gives No or Yes, and p_day starts at No.
        /// </summary>
        public enum CalcOnPresentDay
        {
            No,
            Yes
        }

        /// <summary>
        /// Numbered No 0, No_and_Present 1, Yes 2; w_day starts at No.
        /// </summary>
        public enum ConsiderWeeklyOff
        {
            No,
            No_and_Present,
            Yes
        }

        public enum FBTFlagType
        {
        }

        public enum LiabilityFlagType
        {
        }

        /// <summary>
        /// No and Yes are fixed at 0 and 1, and the rest count on from Yes, giving A 2,
        /// NotToBePrint 3, Pending 4, Print 5 and ToBePrint 6. Reordering those five changes the
        /// numbers they carry.
        /// </summary>
        public enum PrintInPayslip
        {
            No = 0,
            Yes = 1,
            A,
            NotToBePrint,
            Pending,
            Print,
            ToBePrint
        }

        /// <summary>
        /// Implicitly numbered Ceiling 0, Floor 1, Nearest 2, No 3, None 4; inserting a member
        /// shifts every later number.
        /// </summary>
        public enum RoundOff
        {
            Ceiling,
            Floor,
            Nearest,
            No,
            None
        }

        /// <summary>
        /// Col_Mast.f_slab. The column stores the [StringValue] text (the DAL maps both ways with
        /// StrEnum.StringValueAttribute); the tax code reads "F" as the monthly fixed heads and "R" as reimbursements. The structure's
        /// fixed heads are "F" under every name the readers ask for them by: FIXED (CTC, with col_code a/d telling
        /// allowance from deduction), Earning/Deduction (structure grid and import), Allow/deduct (import columns).
        /// </summary>
        public enum SalaryColumnType
        {
            /// <summary>
            /// Numbered implicitly from 0 in declaration order (Actual 0, Allow 2, Reimbursement
            /// 37, reimb 52), so inserting or moving a member renumbers all members after it while
            /// their attribute texts stay the same. The members that share the text F still have
            /// distinct numbers: Allow 2, Deduction 17, Earning 19, FIXED 23, deduct 51.
            /// </summary>
            [StrEnum.StringValue("Actual")] Actual,
            [StrEnum.StringValue("ActualAfterCalculation")] ActualAfterCalculation,
            [StrEnum.StringValue("F")] Allow,
            [StrEnum.StringValue("Allowance")] Allowance,
            [StrEnum.StringValue("AtPaySalary")] AtPaySalary,
            [StrEnum.StringValue("AtPayTime")] AtPayTime,
            [StrEnum.StringValue("Atten")] Atten,
            [StrEnum.StringValue("Basic")] Basic,
            [StrEnum.StringValue("Benefit_Wise_EDPN")] Benefit_Wise_EDPN,
            [StrEnum.StringValue("Benefit_Wise_EDPS")] Benefit_Wise_EDPS,
            [StrEnum.StringValue("CLCULATED")] CLCULATED,
            [StrEnum.StringValue("COMPONENT_DAILY")] COMPONENT_DAILY,
            [StrEnum.StringValue("Changes")] Changes,
            [StrEnum.StringValue("Company")] Company,
            [StrEnum.StringValue("Component")] Component,
            [StrEnum.StringValue("Credit")] Credit,
            [StrEnum.StringValue("CreditReimburse")] CreditReimburse,
            [StrEnum.StringValue("F")] Deduction,
            [StrEnum.StringValue("Deductions")] Deductions,
            [StrEnum.StringValue("F")] Earning,
            [StrEnum.StringValue("Earnings")] Earnings,
            [StrEnum.StringValue("Emp")] Emp,
            [StrEnum.StringValue("Employee")] Employee,
            [StrEnum.StringValue("F")] FIXED,
            [StrEnum.StringValue("FORMULATION_LOOKUP_MASTER")] FORMULATION_LOOKUP_MASTER,
            [StrEnum.StringValue("FixedColumn")] FixedColumn,
            [StrEnum.StringValue("Loan")] Loan,
            [StrEnum.StringValue("ManualDeduction")] ManualDeduction,
            [StrEnum.StringValue("ManualEarning")] ManualEarning,
            [StrEnum.StringValue("Manual_Fixed_Entry")] Manual_Fixed_Entry,
            [StrEnum.StringValue("Monthly_Complex")] Monthly_Complex,
            [StrEnum.StringValue("OTherSummary")] OTherSummary,
            [StrEnum.StringValue("One_Time")] One_Time,
            [StrEnum.StringValue("PAYROLL_ALLOWANCE")] PAYROLL_ALLOWANCE,
            [StrEnum.StringValue("PAYROLL_DEDUCTION")] PAYROLL_DEDUCTION,
            [StrEnum.StringValue("P_Tax")] P_Tax,
            [StrEnum.StringValue("Real")] Real,
            [StrEnum.StringValue("R")] Reimbursement,
            [StrEnum.StringValue("SalaryColumnType")] SalaryColumnType,
            [StrEnum.StringValue("SalaryStructure")] SalaryStructure,
            [StrEnum.StringValue("SalaryStructureOtherColumns")] SalaryStructureOtherColumns,
            [StrEnum.StringValue("Slab")] Slab,
            [StrEnum.StringValue("TABULAR_ATTENDANCE_MASTER")] TABULAR_ATTENDANCE_MASTER,
            [StrEnum.StringValue("TABULAR_LOOKUP_MASTER")] TABULAR_LOOKUP_MASTER,
            [StrEnum.StringValue("TABULAR_VARIABLE")] TABULAR_VARIABLE,
            [StrEnum.StringValue("TDS")] TDS,
            [StrEnum.StringValue("TDS_Not_Option")] TDS_Not_Option,
            [StrEnum.StringValue("Variable")] Variable,
            [StrEnum.StringValue("Variables")] Variables,
            [StrEnum.StringValue("additional")] additional,
            [StrEnum.StringValue("ctcComp")] ctcComp,
            [StrEnum.StringValue("F")] deduct,
            [StrEnum.StringValue("reimb")] reimb
        }

        /// <summary>
        /// Col_Mast.taxable; the tax queries select taxable heads with "taxable=1 or taxable=2".
        /// </summary>
        public enum Taxable
        {
            /// <summary>
            /// Both values are explicit; casting any other number, 0 included, yields a Taxable
            /// with no name.
            /// </summary>
            Yes = 1,
            Optional = 2
        }

        public enum enDontOverride
        {
            DontOverride,
            Force,
            Normal
        }

        public enum enLoanInt
        {
        }
    }
}
