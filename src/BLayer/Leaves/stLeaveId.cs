/*
 * A struct wrapping one untyped value, read and written through vValue.
 */
namespace Leaves
{
    public struct stLeaveId
    {
        public object vValue { get; set; }
    }
}
