/*
 * Declares an empty Payroll class with no fields or methods.
 */
namespace Payroll
{
    public class PayrollHours
    {
    }
}
