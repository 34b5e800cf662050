/*
 * Describes one nominee, with guardian, relation and address details, and links back to its
 * employee.
 */
namespace DraroTro.BO.EmployeeInfo
{
    public class NomineeInfo
    {
        public string NomineeAddress { get; set; }
        /// <summary>
        /// The birth date and the share are kept as text, so this class does no date or number
        /// checks.
        /// </summary>
        public string NomineeBirthDate { get; set; }
        public string NomineeGuardian { get; set; }
        public string NomineeGuardianAddress { get; set; }
        public string NomineeName { get; set; }
        public string NomineePer { get; set; }
        public string NomineeRel { get; set; }
        public string NomineeRelName { get; set; }
        public string NomineeStayingWith { get; set; }
        public string NomineeType { get; set; }
        public Employee objEmployee { get; set; }
    }
}
