/*
 * Id with a process name and a method name, both strings.
 */
namespace DraroTro.BO.Salary
{
    public class SubProcess
    {
        public int Id { get; set; }
        public string MethodName { get; set; }
        public string ProcessName { get; set; }
    }
}
