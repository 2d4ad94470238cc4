/*
 * Holds nine optional address and contact strings. The copy constructor duplicates another
 * instance, and passing null gives a record whose fields are all null.
 */
namespace FenveLin
{
    public class CTRAddressData
    {
        public string Name1 { get; set; }
        public string Name2 { get; set; }
        public string Street { get; set; }
        public string PCode { get; set; }
        public string City { get; set; }
        public string Contact { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }

        public CTRAddressData()
        {
            Name1 = null;
            Name2 = null;
            Street = null;
            PCode = null;
            City = null;
            Contact = null;
            Phone = null;
            Fax = null;
            Email = null;
        }
        /// <summary>
        /// Chains to the default constructor so every field starts out null. Because strings are
        /// immutable, copying the references gives a copy that changes to the source cannot affect.
        /// </summary>
        public CTRAddressData( CTRAddressData src) : this()
        {
            if (src != null)
            {
                Name1 = src.Name1;
                Name2 = src.Name2;
                Street = src.Street;
                PCode = src.PCode;
                City = src.City;
                Contact = src.Contact;
                Phone = src.Phone;
                Fax = src.Fax;
                Email = src.Email;
            }
        }
    }
}
