/*
 * Carries a salary row as plain auto-properties with no computation between them: attendance and
 * leave figures, payment and challan references, 320 numbered head amounts (a1 to a60, d1 to d60,
 * v1 to v200) and ten organisation objects. GetColumnList is the only method and returns a new
 * empty list whatever kind is asked for. The nested SalaryPayType gives many names to a few
 * numbers, so two equal values can carry different names. A new instance starts with every number
 * at 0, every nullable value and string null, and every organisation reference set to a fresh
 * object of its own.
 */
using System;

namespace DraroTro.BO.Salary
{
    /// <summary>
    /// One employee's salary row (amounts by column code, attendance days, organisation references) as the
    /// salary tables hold it for a month or a structure.
    /// </summary>
    public class SalaryStructure
    {
        /// <summary>
        /// Nullable, like CurrencyId, DDDate, ESICChallanId, PFChallanId, PTChallanId and PaidIn;
        /// null stands apart from 0, so these seven start empty rather than 0 on a new row.
        /// </summary>
        public int? AdjustIn { get; set; }
        public int BkStatId { get; set; }
        /// <summary>
        /// Encashment amounts appear in two naming styles, CLEnch, COEnch, OTEnch, PLEnch and
        /// skench alongside L1_ench to L5_ench, each an independent double; nothing in this class
        /// ties them to the a, d or v heads.
        /// </summary>
        public double CLEnch { get; set; }
        public double COEnch { get; set; }
        public string Checker { get; set; }
        public double ConvRate { get; set; }
        public int? CurrencyId { get; set; }
        public DateTime? DDDate { get; set; }
        public int? ESICChallanId { get; set; }
        /// <summary>
        /// Freeze, like lock_st and the other strings here, starts null rather than empty on a new
        /// instance.
        /// </summary>
        public string Freeze { get; set; }
        /// <summary>
        /// L1 to L5 each come as a triple (Ln, Ln_ench, Ln_increm) of independent doubles, and
        /// setting one leaves the other two unchanged.
        /// </summary>
        public double L1 { get; set; }
        public double L1_ench { get; set; }
        public double L1_increm { get; set; }
        public double L2 { get; set; }
        public double L2_ench { get; set; }
        public double L2_increm { get; set; }
        public double L3 { get; set; }
        public double L3_ench { get; set; }
        public double L3_increm { get; set; }
        public double L4 { get; set; }
        public double L4_ench { get; set; }
        public double L4_increm { get; set; }
        public double L5 { get; set; }
        public double L5_ench { get; set; }
        public double L5_increm { get; set; }
        public string Mode_Pay { get; set; }
        public string Narration { get; set; }
        /// <summary>
        /// NetPaid and net_sal are two separate doubles, and setting one leaves the other as it
        /// was, so either may read 0 while the other holds the net.
        /// </summary>
        public double NetPaid { get; set; }
        public double OTEnch { get; set; }
        public double OthIncrement { get; set; }
        public double OthLeave { get; set; }
        public int? PFChallanId { get; set; }
        public string PFRemarks { get; set; }
        public double PLEnch { get; set; }
        public int? PTChallanId { get; set; }
        /// <summary>
        /// A byte holds 0 to 255; assigning a larger int needs a cast that wraps in unchecked code,
        /// so 256 becomes 0. The same holds for RedProc and WebFlag.
        /// </summary>
        public byte P_Count { get; set; }
        public int? PaidIn { get; set; }
        public string ProcessType { get; set; }
        public byte RedProc { get; set; }
        public int SlipSrNo { get; set; }
        public string SlipType { get; set; }
        public string SupSubType { get; set; }
        public string SupType { get; set; }
        public string TDSIdNo { get; set; }
        public byte WebFlag { get; set; }
        /// <summary>
        /// amt_bf and amt_cf are independent doubles, and this class does not carry one row's
        /// amt_cf into another row's amt_bf.
        /// </summary>
        public double amt_bf { get; set; }
        public double amt_cf { get; set; }
        /// <summary>
        /// basic and new_basic are separate doubles; neither is derived from the other or from the
        /// a heads within this class.
        /// </summary>
        public double basic { get; set; }
        public double cas_increm { get; set; }
        public double cas_leave { get; set; }
        public double compen_increm { get; set; }
        public double compen_leave_accrued { get; set; }
        public double compen_leave_enjoy { get; set; }
        public double cri_point { get; set; }
        /// <summary>
        /// Day counts are doubles, so fractional days such as 0.5 can be stored; day_paid is set
        /// directly, not computed here from day_present, day_absent or wkly_off.
        /// </summary>
        public double day_absent { get; set; }
        public double day_paid { get; set; }
        public double day_present { get; set; }
        public double dd_com { get; set; }
        public string dd_no { get; set; }
        public double hr_rate { get; set; }
        public double hraexempt { get; set; }
        public double leave_wo_pay { get; set; }
        public string lock_st { get; set; }
        public double mda_point { get; set; }
        /// <summary>
        /// An int here, while SalaryMonth.mnth is a byte, so copying from a SalaryMonth widens
        /// implicitly and the reverse needs a cast.
        /// </summary>
        public int mnth { get; set; }
        public int mnth_year { get; set; }
        public string month_daily { get; set; }
        public double net_sal { get; set; }
        public double new_basic { get; set; }
        public double not_hours { get; set; }
        /// <summary>
        /// These ten references start as new objects, so member reads such as through objBranch on
        /// a fresh row do not throw. The initialisers run per instance, so two rows never share one
        /// object unless a caller assigns it.
        /// </summary>
        public BatchMast objBatch { get; set; } = new BatchMast();
        public Branch objBranch { get; set; } = new Branch();
        public Category objCategory { get; set; } = new Category();
        public Department objDepartment { get; set; } = new Department();
        public Designation objDesignation { get; set; } = new Designation();
        public Division objDivision { get; set; } = new Division();
        public EmpUnit objEmpUnit { get; set; } = new EmpUnit();
        public Employee objEmployee { get; set; } = new Employee();
        public Grade objGrade { get; set; } = new Grade();
        public Group objGroup { get; set; } = new Group();
        /// <summary>
        /// Stored as set; the class does not compute it from ot_hours or hr_rate.
        /// </summary>
        public double ot_amount { get; set; }
        public double ot_hours { get; set; }
        public double paid_holiday { get; set; }
        public double plb_point { get; set; }
        public double prev_mnth_adj { get; set; }
        public double priv_increm { get; set; }
        public double priv_leave { get; set; }
        public string processed { get; set; }
        public double rpe { get; set; }
        public double shift_1 { get; set; }
        public double shift_2 { get; set; }
        public double shift_3 { get; set; }
        public double sk_increm { get; set; }
        public double sk_leave { get; set; }
        public double skench { get; set; }
        public int ticket_no { get; set; }
        public double tot_day { get; set; }
        public double wkly_off { get; set; }
        public int year { get; set; }
        /// <summary>Only SalaryStructureDB.GetColList calls this; the structure carries no column metadata, so the list comes back empty.</summary>
        public SalaryColumnList GetColumnList(SalaryColumnType columnType) { return new SalaryColumnList(); }
        // Salary heads by column code (a = allowances, d = deductions, v = variables); the DAL reads and writes a1..a60, d1..d60 and v1..v200 by name through reflection.
        public double a1 { get; set; }
        public double a2 { get; set; }
        public double a3 { get; set; }
        public double a4 { get; set; }
        public double a5 { get; set; }
        public double a6 { get; set; }
        public double a7 { get; set; }
        public double a8 { get; set; }
        public double a9 { get; set; }
        public double a10 { get; set; }
        public double a11 { get; set; }
        public double a12 { get; set; }
        public double a13 { get; set; }
        public double a14 { get; set; }
        public double a15 { get; set; }
        public double a16 { get; set; }
        public double a17 { get; set; }
        public double a18 { get; set; }
        public double a19 { get; set; }
        public double a20 { get; set; }
        public double a21 { get; set; }
        public double a22 { get; set; }
        public double a23 { get; set; }
        public double a24 { get; set; }
        public double a25 { get; set; }
        public double a26 { get; set; }
        public double a27 { get; set; }
        public double a28 { get; set; }
        public double a29 { get; set; }
        public double a30 { get; set; }
        public double a31 { get; set; }
        public double a32 { get; set; }
        public double a33 { get; set; }
        public double a34 { get; set; }
        public double a35 { get; set; }
        public double a36 { get; set; }
        public double a37 { get; set; }
        public double a38 { get; set; }
        public double a39 { get; set; }
        public double a40 { get; set; }
        public double a41 { get; set; }
        public double a42 { get; set; }
        public double a43 { get; set; }
        public double a44 { get; set; }
        public double a45 { get; set; }
        public double a46 { get; set; }
        public double a47 { get; set; }
        public double a48 { get; set; }
        public double a49 { get; set; }
        public double a50 { get; set; }
        public double a51 { get; set; }
        public double a52 { get; set; }
        public double a53 { get; set; }
        public double a54 { get; set; }
        public double a55 { get; set; }
        public double a56 { get; set; }
        public double a57 { get; set; }
        public double a58 { get; set; }
        public double a59 { get; set; }
        /// <summary>
        /// a60 is the last allowance property, so a name built as a61 or a0 matches no property.
        /// </summary>
        public double a60 { get; set; }
        /// <summary>
        /// The deductions run d1 to d60 without a gap, and each starts at 0, so an unset head and a
        /// head set to 0 read the same.
        /// </summary>
        public double d1 { get; set; }
        public double d2 { get; set; }
        public double d3 { get; set; }
        public double d4 { get; set; }
        public double d5 { get; set; }
        public double d6 { get; set; }
        public double d7 { get; set; }
        public double d8 { get; set; }
        public double d9 { get; set; }
        public double d10 { get; set; }
        public double d11 { get; set; }
        public double d12 { get; set; }
        public double d13 { get; set; }
        public double d14 { get; set; }
        public double d15 { get; set; }
        public double d16 { get; set; }
        public double d17 { get; set; }
        public double d18 { get; set; }
        public double d19 { get; set; }
        public double d20 { get; set; }
        public double d21 { get; set; }
        public double d22 { get; set; }
        public double d23 { get; set; }
        public double d24 { get; set; }
        public double d25 { get; set; }
        public double d26 { get; set; }
        public double d27 { get; set; }
        public double d28 { get; set; }
        public double d29 { get; set; }
        public double d30 { get; set; }
        public double d31 { get; set; }
        public double d32 { get; set; }
        public double d33 { get; set; }
        public double d34 { get; set; }
        public double d35 { get; set; }
        public double d36 { get; set; }
        public double d37 { get; set; }
        public double d38 { get; set; }
        public double d39 { get; set; }
        public double d40 { get; set; }
        public double d41 { get; set; }
        public double d42 { get; set; }
        public double d43 { get; set; }
        public double d44 { get; set; }
        public double d45 { get; set; }
        public double d46 { get; set; }
        public double d47 { get; set; }
        public double d48 { get; set; }
        public double d49 { get; set; }
        public double d50 { get; set; }
        public double d51 { get; set; }
        public double d52 { get; set; }
        public double d53 { get; set; }
        public double d54 { get; set; }
        public double d55 { get; set; }
        public double d56 { get; set; }
        public double d57 { get; set; }
        public double d58 { get; set; }
        public double d59 { get; set; }
        /// <summary>
        /// d60 closes the deductions, so d61 names no property.
        /// </summary>
        public double d60 { get; set; }
        /// <summary>
        /// The variables run v1 to v200 without a gap, and like the a and d heads each defaults to
        /// 0 on a new instance.
        /// </summary>
        public double v1 { get; set; }
        public double v2 { get; set; }
        public double v3 { get; set; }
        public double v4 { get; set; }
        public double v5 { get; set; }
        public double v6 { get; set; }
        public double v7 { get; set; }
        public double v8 { get; set; }
        public double v9 { get; set; }
        public double v10 { get; set; }
        public double v11 { get; set; }
        public double v12 { get; set; }
        public double v13 { get; set; }
        public double v14 { get; set; }
        public double v15 { get; set; }
        public double v16 { get; set; }
        public double v17 { get; set; }
        public double v18 { get; set; }
        public double v19 { get; set; }
        public double v20 { get; set; }
        public double v21 { get; set; }
        public double v22 { get; set; }
        public double v23 { get; set; }
        public double v24 { get; set; }
        public double v25 { get; set; }
        public double v26 { get; set; }
        public double v27 { get; set; }
        public double v28 { get; set; }
        public double v29 { get; set; }
        public double v30 { get; set; }
        public double v31 { get; set; }
        public double v32 { get; set; }
        public double v33 { get; set; }
        public double v34 { get; set; }
        public double v35 { get; set; }
        public double v36 { get; set; }
        public double v37 { get; set; }
        public double v38 { get; set; }
        public double v39 { get; set; }
        public double v40 { get; set; }
        public double v41 { get; set; }
        public double v42 { get; set; }
        public double v43 { get; set; }
        public double v44 { get; set; }
        public double v45 { get; set; }
        public double v46 { get; set; }
        public double v47 { get; set; }
        public double v48 { get; set; }
        public double v49 { get; set; }
        public double v50 { get; set; }
        public double v51 { get; set; }
        public double v52 { get; set; }
        public double v53 { get; set; }
        public double v54 { get; set; }
        public double v55 { get; set; }
        public double v56 { get; set; }
        public double v57 { get; set; }
        public double v58 { get; set; }
        public double v59 { get; set; }
        public double v60 { get; set; }
        public double v61 { get; set; }
        public double v62 { get; set; }
        public double v63 { get; set; }
        public double v64 { get; set; }
        public double v65 { get; set; }
        public double v66 { get; set; }
        public double v67 { get; set; }
        public double v68 { get; set; }
        public double v69 { get; set; }
        public double v70 { get; set; }
        public double v71 { get; set; }
        public double v72 { get; set; }
        public double v73 { get; set; }
        public double v74 { get; set; }
        public double v75 { get; set; }
        public double v76 { get; set; }
        public double v77 { get; set; }
        public double v78 { get; set; }
        public double v79 { get; set; }
        public double v80 { get; set; }
        public double v81 { get; set; }
        public double v82 { get; set; }
        public double v83 { get; set; }
        public double v84 { get; set; }
        public double v85 { get; set; }
        public double v86 { get; set; }
        public double v87 { get; set; }
        public double v88 { get; set; }
        public double v89 { get; set; }
        public double v90 { get; set; }
        public double v91 { get; set; }
        public double v92 { get; set; }
        public double v93 { get; set; }
        public double v94 { get; set; }
        public double v95 { get; set; }
        public double v96 { get; set; }
        public double v97 { get; set; }
        public double v98 { get; set; }
        public double v99 { get; set; }
        public double v100 { get; set; }
        public double v101 { get; set; }
        public double v102 { get; set; }
        public double v103 { get; set; }
        public double v104 { get; set; }
        public double v105 { get; set; }
        public double v106 { get; set; }
        public double v107 { get; set; }
        public double v108 { get; set; }
        public double v109 { get; set; }
        public double v110 { get; set; }
        public double v111 { get; set; }
        public double v112 { get; set; }
        public double v113 { get; set; }
        public double v114 { get; set; }
        public double v115 { get; set; }
        public double v116 { get; set; }
        public double v117 { get; set; }
        public double v118 { get; set; }
        public double v119 { get; set; }
        public double v120 { get; set; }
        public double v121 { get; set; }
        public double v122 { get; set; }
        public double v123 { get; set; }
        public double v124 { get; set; }
        public double v125 { get; set; }
        public double v126 { get; set; }
        public double v127 { get; set; }
        public double v128 { get; set; }
        public double v129 { get; set; }
        public double v130 { get; set; }
        public double v131 { get; set; }
        public double v132 { get; set; }
        public double v133 { get; set; }
        public double v134 { get; set; }
        public double v135 { get; set; }
        public double v136 { get; set; }
        public double v137 { get; set; }
        public double v138 { get; set; }
        public double v139 { get; set; }
        public double v140 { get; set; }
        public double v141 { get; set; }
        public double v142 { get; set; }
        public double v143 { get; set; }
        public double v144 { get; set; }
        public double v145 { get; set; }
        public double v146 { get; set; }
        public double v147 { get; set; }
        public double v148 { get; set; }
        public double v149 { get; set; }
        public double v150 { get; set; }
        public double v151 { get; set; }
        public double v152 { get; set; }
        public double v153 { get; set; }
        public double v154 { get; set; }
        public double v155 { get; set; }
        public double v156 { get; set; }
        public double v157 { get; set; }
        public double v158 { get; set; }
        public double v159 { get; set; }
        public double v160 { get; set; }
        public double v161 { get; set; }
        public double v162 { get; set; }
        public double v163 { get; set; }
        public double v164 { get; set; }
        public double v165 { get; set; }
        public double v166 { get; set; }
        public double v167 { get; set; }
        public double v168 { get; set; }
        public double v169 { get; set; }
        public double v170 { get; set; }
        public double v171 { get; set; }
        public double v172 { get; set; }
        public double v173 { get; set; }
        public double v174 { get; set; }
        public double v175 { get; set; }
        public double v176 { get; set; }
        public double v177 { get; set; }
        public double v178 { get; set; }
        public double v179 { get; set; }
        public double v180 { get; set; }
        public double v181 { get; set; }
        public double v182 { get; set; }
        public double v183 { get; set; }
        public double v184 { get; set; }
        public double v185 { get; set; }
        public double v186 { get; set; }
        public double v187 { get; set; }
        public double v188 { get; set; }
        public double v189 { get; set; }
        public double v190 { get; set; }
        public double v191 { get; set; }
        public double v192 { get; set; }
        public double v193 { get; set; }
        public double v194 { get; set; }
        public double v195 { get; set; }
        public double v196 { get; set; }
        public double v197 { get; set; }
        public double v198 { get; set; }
        public double v199 { get; set; }
        /// <summary>
        /// v200 is the last variable, so v201 or v0 names no property.
        /// </summary>
        public double v200 { get; set; }

        /// <summary>
        /// Despite the shared name, this enum is separate from SalaryColumn.SalaryColumnType,
        /// numbered Allowances 0, Deductions 1, Variables 2. Code in this class, GetColumnList's
        /// parameter included, sees this one, and code outside must qualify the name to choose
        /// between the two.
        /// </summary>
        public enum SalaryColumnType
        {
            Allowances,
            Deductions,
            Variables
        }

        /// <summary>
        /// Names alias a few base numbers: Atten_Basket (19) carries 19 names, EmpPay (31) 14,
        /// Atten (18) 9, Suplimen (69) 8 and EmpPayHis (32) 7. Aliases compare equal (Pay ==
        /// EmpPay), and a switch may label each number only once. ToString on an aliased value
        /// returns one of its names with no promise which, so a name does not round-trip.
        /// default(SalaryPayType) is 0, which no member holds.
        /// </summary>
        public enum SalaryPayType
        {
            // One pay table under several names: the screens, the managers (EmpPay ...) and the data access (EMPPAY ...)
            // name the same table; those names share its value.
            // Apart (no table of their own): AttendencePosting and ForApproval are modes the managers test; BONUS,
            // EmployeeCTC, GENERAL, Month and REPORT reach no query that names the table. CurrentMonth reads a supplementary
            // batch's row (SalaryStructureManager.SupplimentarySpreadFill).
            A = Atten_Basket,
            /// <summary>
            /// A member may refer to one declared further down (EmpPay is defined later); the
            /// compiler resolves the chain, so moving lines changes no value, but a cycle of
            /// references would not compile.
            /// </summary>
            AMOUNT = EmpPay,
            ARREARS_BASKET = Arrears_Basket,
            ARREARS_DATE_WISE = EmpPayHisArrears,
            ATTEN = Atten,
            ATTENDANCE = Atten,
            ATTEN_BASKET = Atten_Basket,
            ActualSal = EmpPay,
            Arrear = EmpPayHis,
            ArrearChange = Arrears_Basket,
            ArrearMain = EmpPayHisArrears,
            Arrears = Arrears_Basket,
            /// <summary>
            /// Base value for ARREARS_BASKET, ArrearChange and Arrears; changing the 12 moves all
            /// four together, and a number already saved as 12 would then match no member.
            /// </summary>
            Arrears_Basket = 12,
            AtAtdSalary = Atten_Basket,
            AtPay = Atten_Basket,
            AtPayRollUploader = Atten_Basket,
            AtPaySalary = Atten_Basket,
            AtPayTime = EmpPay,
            /// <summary>
            /// Base for nine names: ATTEN, ATTENDANCE, Attendance, Employee, FULL_MONTH,
            /// MONTHLY_SALARY, Process and YearlyArrear besides Atten itself.
            /// </summary>
            Atten = 18,
            /// <summary>
            /// Base for nineteen names, A and Import among them, so Enum.Parse of any of them
            /// yields 19.
            /// </summary>
            Atten_Basket = 19,
            Attendance = Atten,
            /// <summary>
            /// The standalone numbers run 21, 22, 35, 38, 39, 46 and 55 for AttendencePosting,
            /// BONUS, EmployeeCTC, ForApproval, GENERAL, Month and REPORT. None collides with a
            /// base value (12, 18, 19, 31, 32, 33, 54, 69, 70), so each casts back to exactly its
            /// own name.
            /// </summary>
            AttendencePosting = 21,
            BONUS = 22,
            CalculationStructure = Atten_Basket,
            Confirmed = EmpPay,
            Current = EmpPayHis,
            CurrentMonth = Suplimen,
            DAILY_SALARY = Atten_Basket,
            EMPPAY = EmpPay,
            EMPPAYARREARS = EmpPayHisArrears,
            EMPPAYHIS = EmpPayHis,
            /// <summary>
            /// Base for 14 names, among them Pay, Regular, Structure, LumpSum and Lumpsum;
            /// Enum.Parse of any of them gives 31, and ToString of 31 may come back as any of the
            /// 14.
            /// </summary>
            EmpPay = 31,
            /// <summary>
            /// Base for Arrear, Current, MonthlySalary, Rate and SalaryHistory besides its two
            /// spellings. Current is 32 while CurrentMonth is Suplimen (69), so the similar names
            /// are different values.
            /// </summary>
            EmpPayHis = 32,
            /// <summary>
            /// Shared by ARREARS_DATE_WISE, ArrearMain and EMPPAYARREARS; Arrears and ArrearChange
            /// are 12 and Arrear is 32, so the arrear names split across three values.
            /// </summary>
            EmpPayHisArrears = 33,
            Employee = Atten,
            EmployeeCTC = 35,
            FULL_MONTH = Atten,
            FixedComponent = EmpPay,
            ForApproval = 38,
            GENERAL = 39,
            GrossPay = Atten_Basket,
            Import = Atten_Basket,
            LumpSum = EmpPay,
            Lumpsum = EmpPay,
            MONTHLY = Atten_Basket,
            MONTHLY_SALARY = Atten,
            Month = 46,
            Monthly = Atten_Basket,
            MonthlySalary = EmpPayHis,
            Multiple_Propose = Proposed,
            Multiple_Regular = EmpPay,
            PAY_SUPPLIMEN = Suplimen,
            Pay = EmpPay,
            Process = Atten,
            /// <summary>
            /// Also reached as Multiple_Propose and SALPROPOSAL; Multiple_Regular, by contrast, is
            /// EmpPay (31).
            /// </summary>
            Proposed = 54,
            REPORT = 55,
            Rate = EmpPayHis,
            Regular = EmpPay,
            SALPROPOSAL = Proposed,
            SUPLIMEN = Suplimen,
            SUPLIMEN_FLAG = Suplimen_Flag,
            SUPPLEMENTORY = Suplimen,
            SUPPT = Suplimen,
            Salary = Atten_Basket,
            SalaryHistory = EmpPayHis,
            SalaryStr = Atten_Basket,
            /// <summary>
            /// This member shares its name with the enclosing class, so outside the enum it must be
            /// written SalaryPayType.SalaryStructure; its value is 31, like EmpPay.
            /// </summary>
            SalaryStructure = EmpPay,
            Software = Atten_Basket,
            Structure = EmpPay,
            /// <summary>
            /// Base for eight names, including the spellings SUPLIMEN, SUPPLEMENTORY, Supplementary
            /// and Supplimentary; Suplimen_Flag (70) is a different value, so the flag names never
            /// equal these.
            /// </summary>
            Suplimen = 69,
            Suplimen_Flag = 70,
            Supplementary = Suplimen,
            SupplimentFlags = Suplimen_Flag,
            Supplimentary = Suplimen,
            Temporary = Atten_Basket,
            Until_Next_Increment_Days = Atten_Basket,
            VARIABLE = Atten_Basket,
            /// <summary>
            /// YearlyArrear is 18 (Atten), not one of the arrear values 12, 32 or 33.
            /// </summary>
            YearlyArrear = Atten
        }

        /// <summary>
        /// Its single member Employee is 0, so default(SalaryStructureFor) is already Employee; it
        /// is unrelated to SalaryPayType.Employee, which is 18.
        /// </summary>
        public enum SalaryStructureFor
        {
            Employee
        }
    }
}
