using System.Collections.Generic;

namespace DraroTro.BO.Salary
{
    /// <summary>
    /// The salary heads of one kind (see SalaryStructure.GetColumnList).
    /// </summary>
    public class SalaryColumnList : List<SalaryColumn>
    {
    }
}
