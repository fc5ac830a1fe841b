/*
 * Declares EmpJobRole, a class with no members.
 */
namespace Employees
{
    public class EmpJobRole
    {
    }
}
