/*
 * Records an employee's division move: old and new values as text and the transfer date.
 */
using System;

namespace DraroTro.BO
{
    public class DivisionTransfer
    {
        public string New { get; set; }
        public string Old { get; set; }
        public DateTime TransferDate { get; set; }
        public int emp_code { get; set; }
        public string emp_name { get; set; }
        public string emp_t_code { get; set; }
    }
}
