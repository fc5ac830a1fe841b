// Namespaces that first-commit files import (using) without using a type from them.
namespace Shifts { }
namespace Leaves.Holiday { }
namespace ErrorHandlerCLS { }
