/*
 * Ids pass at zero or above; text passes when it is not null and has no angle brackets.
 */
namespace Validations
{
    public class CommonValidate
    {
        public bool ValidateId(int vId)
        {
            return vId >= 0;
        }

        // no markup in free text
        public bool ValidateString(string vText)
        {
            return vText != null && vText.IndexOfAny(new char[] { '<', '>' }) < 0;
        }
    }
}
