namespace DraroTro.BO.Salary
{
    /// <summary>
    /// Employer-contribution heads are the ones attached as Company (the CTC code filters them both ways).
    /// </summary>
    public enum LoanPart
    {
        EmployerContribution = (int)SalaryColumn.AttachAs.Company
    }
}
