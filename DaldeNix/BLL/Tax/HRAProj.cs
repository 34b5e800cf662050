/*
 * Value type carrying six double fields: base and projected HRA amounts, last HRA and total actual
 * basic.
 */
namespace DaldeNix.BLL.Tax
{
    public struct HRAProj
    {
        public double BaseProjHRASalary;
        public double ProjHRASalary;
        public double BaseProjHRA;
        public double ProjHRA;
        public double HRALast;
        public double TotalActualBasic;
    }
}
