/*
 * Sums the unit-price components of one tgItem and checks that total, or the presence of
 * components, against outside values. Sum adds the six components whose Specified flag is set,
 * CheckSum compares that sum, and CheckExistence wraps the private Existence test.
 */
using GaebXmlData;

namespace FenveLin.DataObjects
{
	public class PriceSplitCheck
	{
		private tgItem _MyItem;

		public PriceSplitCheck(tgItem myItem)
		{
			_MyItem = myItem;
		}

		/// <summary>
		/// Both sides are rounded to two places, away from zero, before comparing. For example, a
		/// component total of 10.005 becomes 10.01, so it matches an argument of 10.01.
		/// </summary>
		public bool CheckSum(decimal sum)
		{
			bool result = false;
			if (decimal.Round(Sum(), 2, global::System.MidpointRounding.AwayFromZero) == decimal.Round(sum, 2, global::System.MidpointRounding.AwayFromZero))
			{
				result = true;
			}
			return result;
		}

		public bool CheckExistence()
		{
			bool result = false;
			if (Existence())
			{
				result = true;
			}
			return result;
		}

		public decimal Sum()
		{
			decimal result = 0m;
			if (_MyItem.UPComp1Specified)
			{
				result += _MyItem.UPComp1;
			}
			if (_MyItem.UPComp2Specified)
			{
				result += _MyItem.UPComp2;
			}
			if (_MyItem.UPComp3Specified)
			{
				result += _MyItem.UPComp3;
			}
			if (_MyItem.UPComp4Specified)
			{
				result += _MyItem.UPComp4;
			}
			if (_MyItem.UPComp5Specified)
			{
				result += _MyItem.UPComp5;
			}
			if (_MyItem.UPComp6Specified)
			{
				result += _MyItem.UPComp6;
			}
			return result;
		}

		/// <summary>
		/// Component k counts only when its Specified flag is set and Preisanteile is at least k.
		/// With Preisanteile 2 and only component 3 set, the result is false.
		/// </summary>
		private bool Existence()
		{
			bool result = false;
			if (_MyItem.UPComp1Specified && _MyItem.Preisanteile >= 1)
			{
				result = true;
			}
			if (_MyItem.UPComp2Specified && _MyItem.Preisanteile >= 2)
			{
				result = true;
			}
			if (_MyItem.UPComp3Specified && _MyItem.Preisanteile >= 3)
			{
				result = true;
			}
			if (_MyItem.UPComp4Specified && _MyItem.Preisanteile >= 4)
			{
				result = true;
			}
			if (_MyItem.UPComp5Specified && _MyItem.Preisanteile >= 5)
			{
				result = true;
			}
			if (_MyItem.UPComp6Specified && _MyItem.Preisanteile >= 6)
			{
				result = true;
			}
			return result;
		}
	}
}
