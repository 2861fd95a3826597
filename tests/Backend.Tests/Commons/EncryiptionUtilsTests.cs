using Lorvilio.NightWatch.Commons;
using Xunit;

namespace Backend.Tests.Commons;

public class EncryiptionUtilsTests
{
    [Fact]
    public void EncryptThenDecrypt_GivesPlainTextBack()
    {
        var enc = EncryiptionUtils.EncryptString("s3cret-pässword");

        Assert.NotEqual("s3cret-pässword", enc);
        Assert.Equal("s3cret-pässword", EncryiptionUtils.DecryptString(enc));
    }

    [Theory]
    [InlineData("not base64 at all!")]
    [InlineData("Zm9yZWlnbiBjaXBoZXJ0ZXh0IGZyb20gYW5vdGhlciBrZXkgMTIzNDU2Nzg5MA==")]
    public void DecryptForeignText_ReturnsNull(string foreign)
    {
        Assert.Null(EncryiptionUtils.DecryptString(foreign));
    }
}
