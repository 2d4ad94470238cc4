/*
 * Plain holder of a name, postal and contact address as strings, used as the CTR property of
 * ApplicationSettings.
 */
using System;

namespace WinGAEB
{
    public class CTRAddress
    {
        public String Name1 { get; set; }
        public String Name2 { get; set; }
        public String Street { get; set; }
        public String PCode { get; set; }
        public String City { get; set; }
        public String Contact { get; set; }
        public String Phone { get; set; }
        public String Fax { get; set; }
        public String Email { get; set; }
    }

}
