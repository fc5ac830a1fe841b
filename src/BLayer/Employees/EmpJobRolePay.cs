/*
 * Groups a double pay rate and an int pay pattern id, each held in a ValueField.
 */
namespace Employees
{
    public class EmpJobRolePay
    {
        public ValueField<double> PayRate { get; set; } = new ValueField<double>();
        public ValueField<int> PayPatternId { get; set; } = new ValueField<int>();
    }
}
