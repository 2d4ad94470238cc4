/*
 * Only one currency, EUR, which is also the default value.
 */
using System.Xml.Serialization;

namespace WinGAEB.Settings {
  public enum Currency {
    EUR
  }

}
