// Namespaces that first-commit files import (using) without using a type from them.
namespace Shifts { }
namespace Leaves.Holiday { }
namespace MyAttendancesClass { }
namespace Systems.BLL { }
namespace FinalPayslip { }
namespace SPBVL { }
namespace ErrorHandlerCLS { }
