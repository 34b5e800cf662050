/*
 * One employee's deduction row tied to a Form16B entry through form16b_sr_no. It holds taxable
 * income and rate, an amount with surcharge, cess and HCess, the adjustments and the amount to
 * pay, PAN validation text, a reason and the employee.
 */
namespace DraroTro.BO.Tax
{
    public class Form16D
    {
        public double Adj_Amount { get; set; }
        public double Adjamt { get; set; }
        public double Adjcess { get; set; }
        public double Amount_To_Pay { get; set; }
        public double Amt { get; set; }
        public double Cess { get; set; }
        public int emp_code { get; set; }
        public int form16b_sr_no { get; set; }
        public double HCess { get; set; }
        public Employee objEmployee { get; set; }
        public string PanValidated { get; set; }
        public string Reason { get; set; }
        public int Sr_no { get; set; }
        public double SurCharge { get; set; }
        public double TaxIncome { get; set; }
        public double TaxRate { get; set; }
        public string TransNo { get; set; }
    }
}
