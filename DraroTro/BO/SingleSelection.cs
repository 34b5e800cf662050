/*
 * One employee, grade, state and batch, held as string ids with display names, plus the batch's
 * from and to integers.
 */
namespace DraroTro.BO
{
    public class SingleSelection
    {
        public int Sngl_BatchFromMnthYear { get; set; }
        public string Sngl_BatchID { get; set; }
        public int Sngl_BatchToMnthYear { get; set; }
        public string Sngl_EmployeeID { get; set; }
        public string Sngl_EmployeeName { get; set; }
        public string Sngl_GradeID { get; set; }
        public string Sngl_GradeName { get; set; }
        public string Sngl_StateID { get; set; }
    }
}
