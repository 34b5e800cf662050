namespace DaldeNix.BO.Loan
{
    public class SalarySetting
    {
        public enum MadeBy
        {
            /// <summary>The tax projection page passes this as its default "to" month (March).</summary>
            Salary = 3
        }
    }
}
