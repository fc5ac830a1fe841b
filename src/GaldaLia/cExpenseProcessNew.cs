/*
 * Data contract with the same members and ordering as cExpenseProcess: three optional id strings
 * ordered 0 to 2, and an encryptedJson string that shares Order 0.
 */
namespace GaldaLia
{
    [System.Runtime.Serialization.DataContractAttribute(Namespace = "")]
    public class cExpenseProcessNew
    {

        /// <summary>
        /// IsRequired=false lets incoming messages leave out the three id members without a
        /// deserialization error.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order = 0, IsRequired = false)]
        public string vUserId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 1, IsRequired = false)]
        public string AccountId { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute(Order = 2, IsRequired = false)]
        public string Role_Id { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute(Order = 0)]
        public string encryptedJson { get; set; }

    }

}
