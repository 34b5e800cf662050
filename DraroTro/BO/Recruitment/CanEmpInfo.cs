/*
 * Links a candidate id and name to an employee string code and a do_join date.
 */
using System;

namespace DraroTro.BO.Recruitment
{
    public class CanEmpInfo
    {
        public int CandidateID { get; set; }
        public string CanName { get; set; }
        public string Emp_t_code { get; set; }
        public DateTime do_join { get; set; }
    }
}
