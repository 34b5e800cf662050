/*
 * State with an integer id and a name.
 */
namespace DraroTro.BO
{
    public class State
    {
        public int State_ID { get; set; }
        public string State_name { get; set; }
    }
}
