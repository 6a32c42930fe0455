// Namespaces that files import and use nothing from.
namespace Enums { }
namespace PriveLio.Data { }
namespace PriveLio.Service { }
namespace SPT.Game { }
namespace BMCommon.UICommon { }
