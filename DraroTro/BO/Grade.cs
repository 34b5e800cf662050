/*
 * A grade master row: the grade's name, two JV account codes, two Tly names, weekly-off text and a
 * checker.
 */
namespace DraroTro.BO
{
    public class Grade
    {
        public int GradeId { get; set; }
        public string JVOppAccCode { get; set; }
        public string TlyBasicName { get; set; }
        public string TlyNetSalName { get; set; }
        public string WklyOff { get; set; }
        public string grade { get; set; }
        public string JVAccCode { get; set; }
        public string Checker { get; set; }
    }
}
