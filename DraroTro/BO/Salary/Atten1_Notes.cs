/*
 * Holds a note type and note text for one employee, by integer and string code, and for one
 * mnth_year.
 */
namespace DraroTro.BO.Salary
{
    public class Atten1_Notes
    {
        public string NoteType { get; set; }
        public string Notes { get; set; }
        public int emp_code { get; set; }
        public string emp_t_code { get; set; }
        public int mnth_year { get; set; }
    }
}
