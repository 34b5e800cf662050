namespace DraroTro.BO.Salary
{
    /// <summary>
    /// Stages of a salary batch (SalaryProgress.ProcessStage). The first four are the batch steps (the DAL checks
    /// ProcessStage 1 to 4 and ProcessStage = 4 for the last); later entries number above 4.
    /// </summary>
    public enum SalaryProcessName
    {
        [StrEnum.StringValue("Earning Deduction")] EarningDeduction = 1,
        [StrEnum.StringValue("Bank Or Cash Sal Cal")] BankOrCashSalCal = 2,
        [StrEnum.StringValue("Salary Slip")] SalarySlip = 3,
        [StrEnum.StringValue("Bank Statement")] BankStatement = 4,
        [StrEnum.StringValue("Att In Basket")] AttInBasket = 5,
        [StrEnum.StringValue("Initialize Salary Structure")] InitializeSalaryStructure = 6
    }
}
