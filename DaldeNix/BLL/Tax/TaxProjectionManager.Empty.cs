#region Override Default Directives
#pragma warning disable 0219, 0162, 1591
#endregion
#region Import Directives
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DaldeNix.DAL;

using DraroTro.BO;
using DraroTro.DAL;
using DraroTro.BO.Tax;
using SpineEssData;
using SylaTec;
using SpineDBHelper;
#endregion

namespace DaldeNix.BLL.Tax
{
    public partial class TaxProjectionManager
    {

    }

}
