// Stand-in for the FarPoint Spread grid control, which cannot be had here. The application imports
// these namespaces of it (using lines) but calls nothing in them, so they are declared empty.
namespace FarPoint.Web.Spread.Model.Data { }
namespace FarPoint.Web.Spread.Model.CoreModel { }
namespace FarPoint.Web.Spread.Cells { }
namespace FarPoint.Web.Spread.Charting { }
namespace FarPoint.Mvc { }
namespace FarPoint.Mvc.Spread.Model { }
namespace FarPoint.Mvc.Export { }
namespace FarPoint.Excel { }
