/*
 * ToString of IntStringValue shows the text, falling back to the number when the text is empty or
 * null.
 */
using sysaNia.MVVM;

namespace sysaNia.Tests;

public class IntStringValueTests
{
    [Fact]
    public void ToStringShowsTheTextOrElseTheNumber()
    {
        Assert.Equal("Dobirka", new IntStringValue(1, "Dobirka").ToString());
        Assert.Equal("7", new IntStringValue(7, "").ToString());
        Assert.Equal("7", new IntStringValue(7, null).ToString());
    }
}
