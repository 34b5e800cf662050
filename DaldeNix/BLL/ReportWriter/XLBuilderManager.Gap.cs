namespace DaldeNix.BLL.ReportWriter
{
    public partial class XLBuilderManager
    {
        /// <summary>
        /// The pieces of this class that name the signed-in identity objDalriTra read the one
        /// that the constructor keeps.
        /// </summary>
        private SpinePayCommon.BO.SpineUserIdentity objDalriTra { get { return objSpineUserIdentity; } }
    }
}
