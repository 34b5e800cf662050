namespace SpinePayCommon.BO
{
    /// <summary>The modules a document template (TemplateMaster) belongs to.</summary>
    public enum TemplateModules
    {
        PaySlip,
        Supplementary_Payslip,
        Arrears_Payslip,
        YearlyPaySlip,
        EmployeeCTC,
        EmployeeCTCTabular,
        Loan,
        CompanyTaxProjection
    }
}
