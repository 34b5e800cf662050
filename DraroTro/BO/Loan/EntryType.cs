using static DraroTro.BO.StrEnum;

namespace DraroTro.BO.Loan
{
    /// <summary>
    /// Kind of a loan transaction; the StringValue is the code stored in the EntryType columns
    /// (LoanTrans, LoanBasket: C credit, S instalment through salary, I interest).
    /// </summary>
    public enum EntryType
    {
        [StringValue("C")] Credit,
        [StringValue("D")] Debit,
        [StringValue("S")] Instalment,
        [StringValue("R")] Receipt,
        [StringValue("W")] Withdrawal,
        [StringValue("I")] Interest,
        [StringValue("I")] Intrest,
        [StringValue("I")] Int,
        [StringValue("AI")] AutoInt,
        [StringValue("IS")] InterestStaff,
        [StringValue("IC")] Intrest_Cap,
        [StringValue("IP")] Intrest_Paid,
        [StringValue("L")] InitialLoan,
        [StringValue("F")] ClosureOrFurtherLoan,
        [StringValue("P")] Principal,
        [StringValue("A")] SalaryAdjustment,
        [StringValue("LA")] LoanAdjustment,
        [StringValue("P1")] Purpose8366RULE88E,
        [StringValue("P2")] Purpose8366ArrearEncash,
        [StringValue("P3")] Purpose8366LeaveEncashment,
        [StringValue("P4")] Purpose383
    }
}
