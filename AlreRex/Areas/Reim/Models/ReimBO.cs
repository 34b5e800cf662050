/*
 * Holds the inputs and results of a reimbursement screen for one employee and year. Every
 * reference member starts initialised, so a new or partly bound instance has empty lists and
 * filter objects rather than null.
 */
using DraroTro.BO;
using DraroTro.BO.Reim;
using System.Collections.Generic; 
using System.ComponentModel.DataAnnotations;

namespace AlreRex.Areas.Reim.Models {
    public class ReimBO {
        /// <summary>
        /// Zero stays in the numeric fields until a value is bound.
        /// </summary>
        public int year { get; set; } = 0;
        public int amountType { get; set; } = 0;
        public int emp_code { get; set; } = 0;
        public string emp_t_code { get; set; } = string.Empty;
        public string emp_name { get; set; } = string.Empty;
        public List<ReimbursementMaster> lstReimbursementMaster { get; set; } = new List<ReimbursementMaster>();
        public StandardFilters objStandardFilters { get; set; } = new StandardFilters();
        public StandardReimbursement objStandardReimbursement { get; set; } = new StandardReimbursement();
        public bool SameColWithDiffCalExist { get; set; }  
    }
}
