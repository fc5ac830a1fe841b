/*
 * Data contract carrying one encryptedJson string, serialized with no XML namespace.
 */
namespace GaldaLia
{
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public class cManualAttendance
    {
        [System.Runtime.Serialization.DataMemberAttribute(Order = 0)]
        public string encryptedJson { get; set; }
    }
}
