/*
 * Carries a Shift together with untyped extras: JSON, plus-day, override status and job role
 * values. It has no logic of its own.
 */
namespace KZShift
{
    public class ScheduledShift
    {
        public Shift Shift { get; set; }
        public object ShiftJSON { get; set; }
        public object PlusDay { get; set; }
        public object OverrideStatus { get; set; }
        public object JobRoleId { get; set; }
        public object JobRoleName { get; set; }
    }
}
