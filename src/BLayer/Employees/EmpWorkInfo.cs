/*
 * Holds an employee code, a DOJ date and a multi job role for work details.
 */
using System;

namespace Employees
{
    public class EmpWorkInfo
    {
        public ValueField<string> EmpCode { get; set; } = new ValueField<string>();
        public ValueField<DateTime> DOJ { get; set; } = new ValueField<DateTime>();
        /// <summary>
        /// Unlike the ValueField properties, this property has no initializer and stays null until
        /// a caller sets it.
        /// </summary>
        public EmpMultiJobRole ocMultiJobRole { get; set; }
    }
}
