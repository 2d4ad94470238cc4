using System.Xml.Serialization;
using GaebXmlData;

namespace FenveLin
{
    /// <summary>
    /// Taken from the GAEB DA XML 3.3 specification:
    /// <para>Address</para>
    /// <para>There are several variations of recording the address details. The corresponding name and address details can either be held as one block in the elements Name1 through to Name4, whereby the actual content of all elements must be completed in the Address fields (e.g.: Mailing address).</para>
    /// </summary>
    public class Address
    {
        /*** Member ***/
        private string name1Field;
        private string name2Field;
        private string name3Field;
        private string name4Field;
        private string streetField;
        private string pCodeField;
        private string cityField;
        private string countryField;
        private string iLNField;
        private string ctlgIDField;
        private string ctlgCodeField;
        private string contactField;
        private string phoneField;
        private string faxField;
        private string emailField;
        private string vATIDField;

        /*** Properties ***/
        public string Name1
        {
            get { return (name1Field); }
            set { name1Field = value; }
        }
        public string Name2
        {
            get { return (name2Field); }
            set { name2Field = value; }
        }
        public string Name3
        {
            get { return (name3Field); }
            set { name3Field = value; }
        }
        public string Name4
        {
            get { return (name4Field); }
            set { name4Field = value; }
        }
        public string Street
        {
            get { return (streetField); }
            set { streetField = value; }
        }
        public string PCode
        {
            get { return (pCodeField); }
            set { pCodeField = value; }
        }
        public string City
        {
            get { return (cityField); }
            set { cityField = value; }
        }
        public string Country
        {
            get { return (countryField); }
            set { countryField = value; }
        }
        public string ILN
        {
            get { return (iLNField); }
            set { iLNField = value; }
        }
        public string CtlgID
        {
            get { return (ctlgIDField); }
            set { ctlgIDField = value; }
        }
        public string CtlgCode
        {
            get { return (ctlgCodeField); }
            set { ctlgCodeField = value; }
        }
        public string Contact
        {
            get { return (contactField); }
            set { contactField = value; }
        }
        public string Phone
        {
            get { return (phoneField); }
            set { phoneField = value; }
        }
        public string Fax
        {
            get { return (faxField); }
            set { faxField = value; }
        }
        public string Email
        {
            get { return (emailField); }
            set { emailField = value; }
        }
        public string VATID
        {
            get { return (vATIDField); }
            set { vATIDField = value; }
        }

        /// <summary>
        /// Contructor clears all members.
        /// </summary>
        public Address()
        {
            name1Field = null;
            name2Field = null;
            name3Field = null;
            name4Field = null;
            streetField = null;
            pCodeField = null;
            cityField = null;
            countryField = null;
            iLNField = null;
            ctlgIDField = null;
            ctlgCodeField = null;
            contactField = null;
            phoneField = null;
            faxField = null;
            emailField = null;
            vATIDField = null;
        }
        /// <summary>
        /// Explicit cast from Address to GaebXmlData.tgAddress.
        /// Be cautious, member are not copied but I didn't make a deep copy
        /// as I could have done.
        /// </summary>
        /// <param name="inAddress"></param>
        /// <returns></returns>
        public static explicit operator tgAddress(Address inAddress)
        {
            // Null input gives a null tgAddress.
            tgAddress copied = null;

            if(inAddress != null)
            {
                copied = new tgAddress();

                // Strings are assigned by reference; ILN, CtlgID and CtlgCode are not carried over
                // to the tgAddress.
                copied.Name1 = inAddress.name1Field;
                copied.Name2 = inAddress.name2Field;
                copied.Name3 = inAddress.name3Field;
                copied.Name4 = inAddress.name4Field;
                copied.Street = inAddress.streetField;
                copied.PCode = inAddress.pCodeField;
                copied.City = inAddress.cityField;
                copied.Country = inAddress.countryField;
                copied.Contact = inAddress.contactField;
                copied.Phone = inAddress.phoneField;
                copied.Fax = inAddress.faxField;
                copied.Email = inAddress.emailField;
                copied.VATID = inAddress.vATIDField;
            }

            return (copied);
        }
    }
}
