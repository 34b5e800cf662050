/*
 * Result of an income tax computation: tax, rebate, surcharge, cess and HCess amounts with their
 * rates. It also holds the last slab, rate and tax charged, the total payable, the balance
 * liability and a slab-wise note.
 */
using System.Collections.Generic;

namespace DraroTro.BO.Tax
{
    public class IncomeTaxComp
    {
        public double CessAmt { get; set; }
        public double CessRate { get; set; }
        public double HCessAmt { get; set; }
        public double HCessRate { get; set; }
        public double LastIncomeSlab { get; set; }
        public double LastTaxCharged { get; set; }
        public double LastTaxRate { get; set; }
        public double RebateAmt { get; set; }
        public string SlabwiseCalCNote { get; set; }
        public double SurchargeAmt { get; set; }
        public double SurchargeRate { get; set; }
        public double TaxAmt { get; set; }
        public double TotalCessAmt { get; set; }
        public double TotalTaxPayableAmt { get; set; }
        public double BalTaxLiability { get; set; }
        /// <summary>
        /// TDSMonthly is not initialised and stays null until a dictionary is assigned.
        /// </summary>
        public Dictionary<string, double> TDSMonthly { get; set; }
    }
}
