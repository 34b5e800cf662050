using System.Collections.Generic;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        /// <summary>
        /// The structure of one employee in one batch (the supplementary edit screen); isApp is
        /// passed by that screen and reads the same rows.
        /// </summary>
        public List<DraroTro.BO.Salary.SalaryStructure> GetList(int emp_code, int batchId, bool isApp)
        {
            return GetList(new DraroTro.BO.StandardFilters(), emp_code, 0, 0, batchId);
        }
    }
}
