namespace drarenix.Tests;

public class CompressionTests
{
    [Fact]
    public void EmptyStringStaysEmpty() =>
        Assert.Equal("", drarenix.Tools.CompressionLib.DecompressString(drarenix.Tools.CompressionLib.CompressString("")));
}
