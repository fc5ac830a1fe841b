/*
 * Wraps one EmpSingleJobRole that is created with the object, so the chain down to its Pay starts
 * out non-null.
 */
namespace Employees
{
    public class EmpMultiJobRole
    {
        public EmpSingleJobRole SingleJobRole { get; set; } = new EmpSingleJobRole();
    }
}
