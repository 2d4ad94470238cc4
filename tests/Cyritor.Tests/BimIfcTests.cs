/*
 * Tests the unit names and prefix factors of SIUnitHelper, the reading of STEP time stamps, the
 * order in which an item's model transformation applies its scale and offset, and opening a file
 * through IfcFile.
 */
using System.Numerics;
using Cyritor.Bim.Helper;
using Cyritor.Bim.Ifc;
using Cyritor.Bim.Ifc.Engine;

namespace Cyritor.Tests;

public class UnitTests
{
    [Theory]
    [InlineData(IfcUnitName.Metre, IfcUnitPrefix.Milli, "mm")]
    [InlineData(IfcUnitName.Square_Metre, IfcUnitPrefix.None, "m²")]
    [InlineData(IfcUnitName.Cubic_Metre, IfcUnitPrefix.Centi, "cm³")]
    public void UnitNameCarriesItsPrefix(IfcUnitName name, IfcUnitPrefix prefix, string expected)
    {
        Assert.Equal(expected, SIUnitHelper.GetString(name, prefix));
    }

    [Theory]
    [InlineData(IfcUnitPrefix.Milli, 0.001)]
    [InlineData(IfcUnitPrefix.Kilo, 1000.0)]
    [InlineData(IfcUnitPrefix.None, 1.0)]
    public void PrefixFactorScalesToTheUnprefixedUnit(IfcUnitPrefix prefix, double expected)
    {
        Assert.Equal(expected, SIUnitHelper.PrefixFactor(prefix));
    }
}

public class HeaderTests
{
    [Fact]
    public void TimeStampReadsTheStepFormat()
    {
        Assert.Equal(new DateTime(2021, 3, 4, 10, 15, 30), "2021-03-04T10:15:30".AsDateTime());
        // A null string reads as DateTime.MinValue instead of throwing.
        Assert.Equal(DateTime.MinValue, ((string)null).AsDateTime());
    }
}

public class PlacementTests
{
    [Fact]
    public void ModelTransformationScalesBeforeItTranslates()
    {
        // The stand-in engine places the item at the origin, so only the model's scale and offset act
        var transformation = new Item(new Model(), 1).GetTransform(2, new VectorD3(-1, 0, 0));

        // The expected (3, 0, 0) fits scaling first and then subtracting the offset: 1 · 2 − (−1)
        // = 3. Translating first would give (1 + 1) · 2 = 4.
        Assert.Equal(new Vector3(3, 0, 0), Vector3.Transform(new Vector3(1, 0, 0), transformation));
    }
}

public class IfcFileTests
{
    [Fact]
    public void OpeningAFileWithTheStandInGivesAnEmptyModel()
    {
        // GetTempFileName creates the file, so OpenModel gets an existing file with zero bytes.
        var path = Path.GetTempFileName();
        try
        {
            using var file = new IfcFile();
            file.OpenModel(path);

            Assert.True(file.IsOpen);
            Assert.Empty(file.Items);
            Assert.Null(file.GetUnit(IfcUnitEnum.LengthUnit));
        }
        finally
        {
            // Runs even when an assertion fails, so no temporary file is left behind.
            File.Delete(path);
        }
    }
}
