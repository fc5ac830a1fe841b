/*
 * Holds one EmpJobRolePay in Pay, which is created with the object.
 */
namespace Employees
{
    public class EmpSingleJobRole
    {
        public EmpJobRolePay Pay { get; set; } = new EmpJobRolePay();
    }
}
