/*
 * Collects the options for building one journal voucher: month and date, debit and credit ids with
 * how each side's lines are named, category switches, merge and loan-account separation, cost
 * category and centers, narration, voucher type, standard filters and a list of JvTallyData lines.
 */
using System;
using System.Collections.Generic;

namespace DraroTro.BO.Salary.Helpers
{
    public class JvFilters
    {
        public bool BreakUpRequired { get; set; }
        public int Cr { get; set; }
        /// <summary>
        /// CrAccountName and DrAccountName default to JvAccNameType.Employee, the enum's zero
        /// member, when they are not set.
        /// </summary>
        public JvAccNameType CrAccountName { get; set; }
        public int Dr { get; set; }
        public JvAccNameType DrAccountName { get; set; }
        public int JvFor { get; set; }
        public int JvType { get; set; }
        public bool MergeJVAcc { get; set; }
        public string Narration { get; set; }
        public bool PrintEmpCodeWithEmpName { get; set; }
        public bool SepLoanAcc { get; set; }
        public bool catAllowance { get; set; }
        public bool catDeductions { get; set; }
        public bool catGenPaySlip { get; set; }
        public bool catNetPay { get; set; }
        public string costCategory { get; set; }
        public string costCategoryName { get; set; }
        /// <summary>
        /// costCenters is one string, so several centers have to fit into a single text value.
        /// </summary>
        public string costCenters { get; set; }
        public DateTime dt { get; set; }
        public int mnth_year { get; set; }
        /// <summary>
        /// objJvTallyData and objStandardFilters have no initializer and stay null until assigned.
        /// </summary>
        public List<JvTallyData> objJvTallyData { get; set; }
        public StandardFilters objStandardFilters { get; set; }
        public string voucherType { get; set; }
    }
}
