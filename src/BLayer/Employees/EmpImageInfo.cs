/*
 * Carries a single string image value for an employee in a ValueField that is created with the
 * object.
 */
namespace Employees
{
    public class EmpImageInfo
    {
        public ValueField<string> EmpImage { get; set; } = new ValueField<string>();
    }
}
