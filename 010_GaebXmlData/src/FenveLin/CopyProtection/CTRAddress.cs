/*
 * Gives CTRAddress value equality over nine contact fields taken from CTRAddressData, plus a copy
 * constructor that passes its source to the base class.
 */
namespace FenveLin.CopyProtection
{
  /// <summary>
  /// Address data of a single contact
  /// </summary>
  public class CTRAddress : CTRAddressData
  {
    public CTRAddress() { }
    public CTRAddress(CTRAddress src) : base(src) {}

    public static bool operator ==(CTRAddress op1, CTRAddress op2)
    {
      // Casting to object compares references without recursing into this operator. Two nulls are
      // equal; one null is unequal.
      return (((object)op1 == null && (object)op2 == null) || 
        ((object)op1 != null && (object)op2 != null
        && (op1.Name1 == op2.Name1
        && op1.Name2 == op2.Name2
        && op1.Street == op2.Street
        && op1.PCode == op2.PCode
        && op1.City == op2.City
        && op1.Contact == op2.Contact
        && op1.Phone == op2.Phone
        && op1.Fax == op2.Fax
        && op1.Email == op2.Email)));
    }

    public static bool operator !=(CTRAddress op1, CTRAddress op2)
    {
      return !(op1 == op2);
    }

  }
}
