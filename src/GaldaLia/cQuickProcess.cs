/*
 * Data contract with a single encryptedJson string at Order 1 and no XML namespace.
 */
namespace GaldaLia
{
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public class cQuickProcess
    {
        [System.Runtime.Serialization.DataMemberAttribute(Order = 1)]
        public string encryptedJson { get; set; }
    }
}
