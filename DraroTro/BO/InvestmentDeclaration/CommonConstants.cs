namespace DraroTro.BO.InvestmentDeclaration
{
    public class CommonConstants
    {
        /// <summary>Compared with the employee's Taxregime_2021 flag (1 = new regime).</summary>
        public enum TaxRegime
        {
            Old = 0,
            New = 1
        }

        /// <summary>The TaxProjection "HRAExemption" setup value handed to ActulaHRAExemption.</summary>
        public enum HraExempt
        {
            UserAssignHRA = 1,
            AdjustInAfterCalcHRA = 2,
            CalculateExcludedOtherEmployer = 3
        }
    }
}
