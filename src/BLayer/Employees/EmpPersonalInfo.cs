/*
 * Holds name parts, date of birth and age as separate ValueFields. Age is a field of its own, and
 * nothing in this class computes it from DOB.
 */
using System;

namespace Employees
{
    public class EmpPersonalInfo
    {
        public ValueField<string> FirstName { get; set; } = new ValueField<string>();
        public ValueField<string> MiddleName { get; set; } = new ValueField<string>();
        public ValueField<string> LastName { get; set; } = new ValueField<string>();
        public ValueField<DateTime> DOB { get; set; } = new ValueField<DateTime>();
        public ValueField<int> Age { get; set; } = new ValueField<int>();
    }
}
