using System;
using System.Globalization;
using Microsoft.VisualBasic;
using SylaTec;
using SpinePayCommon.BO;

namespace DraroTro.BLL.Loan
{
    /// <summary>
    /// Contains the business logic relating to the loan process: the interest of the loans.
    /// </summary>
    public class LoanProcessManager
    {
        private const string MYNAMESPACE = "DraroTro.BLL.Loan.LoanProcessManager";

        SpineUserIdentity objSpineUserIdentity = null;

        private string mCompanyCode = string.Empty;

        public LoanProcessManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
        }

        /// <summary>
        /// For callers that work on a given connection string and database type instead of the
        /// signed-in company.
        /// </summary>
        public LoanProcessManager(string provider, SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
        }

        /// <summary>
        /// The interest for days days on a balance of bal_loan when the loan's rate comes from the
        /// slab formula IntFormula: the formula works out the yearly rate (%) in the first cell of
        /// the spread's first sheet, with the balance as the name bal_loan (e.g.
        /// "IF(bal_loan&lt;=100000,5,7)"); the interest is bal_loan * rate / 100 / yearDays * days.
        /// 0 on error.
        /// </summary>
        public double CalcIntSlab(FarPoint.Web.Spread.FpSpread FpSpread1, string IntFormula, double bal_loan, double yearDays, int days)
        {
            try
            {
                FarPoint.Web.Spread.SheetView sheet = FpSpread1.Sheets[0];
                if (sheet.RowCount < 1)
                    sheet.RowCount = 1;
                if (sheet.ColumnCount < 1)
                    sheet.ColumnCount = 1;
                sheet.AddCustomName("bal_loan", bal_loan.ToString(CultureInfo.InvariantCulture), 0, 0);
                sheet.Cells[0, 0].Formula = IntFormula;
                double rate = Conversion.Val(Convert.ToString(sheet.Cells[0, 0].Value, CultureInfo.InvariantCulture));
                return bal_loan * rate / 100 / yearDays * days;
            }
            catch (Exception ex)
            {
                System.Type objType = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot calculate slab interest.", ex, objType, ExceptionHandler.ExceptionType.Minor);
                return 0;
            }
        }
    }
}
