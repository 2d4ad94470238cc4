/*
 * Only EUR, at 0, which is also default(Currency).
 */
namespace FenveLin.Settings { 
	using System.Security.Cryptography;

	public enum Currency
	{
		EUR = 0
    }
}
