namespace SpinePayCommon.BO
{
    public class Constants
    {
        /// <summary>What a salary batch is for (BatchMast.BatchFor: 0 process, 1 supplementary, 2 arrears).</summary>
        public enum BatchType : byte
        {
            Process = 0,
            Supplimentary = 1,
            Arrears = 2
        }
    }
}
