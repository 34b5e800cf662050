/*
 * Pairs a Code with a Name, with no other state or behaviour.
 */
namespace SpinePayCommon.BO
{
    public class GradeSetup
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
