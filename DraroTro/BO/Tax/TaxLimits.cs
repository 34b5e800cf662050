/*
 * Tax limits, one per deduction section and named after it, plus accommodation limits for metro,
 * semi-metro and non-metro. It also holds housing loan and house property loss limits, a medical
 * limit, the PF interest rate and the standard deduction.
 */
namespace DraroTro.BO.Tax
{
    public class TaxLimits
    {
        public double m80C { get; set; }
        public double m80CCC { get; set; }
        public double m80CCD1B { get; set; }
        public double m80CCF { get; set; }
        public double m80CCG { get; set; }
        public double m80D { get; set; }
        public double m80DD { get; set; }
        public double m80DDB { get; set; }
        public double m80E { get; set; }
        public double m80EE { get; set; }
        public double m80EEA { get; set; }
        public double m80EEB { get; set; }
        public double m80G { get; set; }
        public double m80GG { get; set; }
        /// <summary>
        /// m80GGC is an int while every other limit is a double, so it cannot hold a fractional
        /// value.
        /// </summary>
        public int m80GGC { get; set; }
        public double m80L { get; set; }
        public double m80TTA { get; set; }
        public double m80TTB { get; set; }
        public double m80U { get; set; }
        public double m87A { get; set; }
        public double mAccoMetro { get; set; }
        public double mAccoNonMetro { get; set; }
        public double mAccoSemiMetro { get; set; }
        public double mHSGLOAN { get; set; }
        /// <summary>
        /// mLOSSHP100 and mLOSSHP99 are two separate limits.
        /// </summary>
        public double mLOSSHP100 { get; set; }
        public double mLOSSHP99 { get; set; }
        public double mLossIsLetOut { get; set; }
        public double mMedicalSSR { get; set; }
        public double mPFIntRate { get; set; }
        public double StandardDed { get; set; }
    }
}
