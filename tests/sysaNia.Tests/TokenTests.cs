/*
 * Checks the token and captcha models against the DbTest database. Registration confirmation
 * tokens are created, found and marked done, and password recovery tokens replace each other for
 * the same e-mail. Captchas pass only once and expire.
 */
using sysaNia.Models;

namespace sysaNia.Tests;

public class TokenTests : DbTest
{
    [Fact]
    public void RegistrationConfirmTokenIsCreatedFoundAndDone()
    {
        // Lower-case codes go in; the lookup below shows them stored upper-cased.
        AccountRegSubmitToken token = AccountRegSubmitToken.Create("cz", "100", "cz", "26000245");

        AccountRegSubmitToken found = AccountRegSubmitToken.GetByToken(token.Token);
        Assert.Equal(("CZ", "100", "CZ", "26000245"), (found.AccCode, found.AccNumber, found.LeaderCode, found.LeaderNumber));
        Assert.Null(found.Done);

        found.Done = new DateTime(2024, 5, 6, 7, 8, 9);
        found.Ip = "127.0.0.1";
        found.Update();
        found = AccountRegSubmitToken.GetByToken(token.Token);
        Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), found.Done);
        Assert.Equal("127.0.0.1", found.Ip);

        Assert.Null(AccountRegSubmitToken.GetByToken(Guid.NewGuid()));
        // Without a leader code and number, no token is created.
        Assert.Null(AccountRegSubmitToken.Create("CZ", "100", null, null));
    }

    [Fact]
    public void PasswordRecoveryTokenReplacesTheOldOneAndIsCleared()
    {
        Guid first = PassRecoveryToken.Set("  Jana@Example.com ");
        // This address matches the first call's padded, mixed-case one, so the e-mail is trimmed
        // and lower-cased, and this token replaces the first.
        Guid second = PassRecoveryToken.Set("jana@example.com");

        Assert.Null(PassRecoveryToken.GetEmailByToken(first));
        Assert.Equal("jana@example.com", PassRecoveryToken.GetEmailByToken(second));

        PassRecoveryToken.Clear(second);
        Assert.Null(PassRecoveryToken.GetEmailByToken(second));
    }

    [Fact]
    public void CaptchaIsGeneratedAndCheckedByItsCode()
    {
        Captcha captcha = Captcha.Generate();

        Assert.InRange(captcha.Code, 100000, 999999);
        Captcha stored = Captcha.GetById(captcha.Id);
        Assert.Equal(captcha.Bmp, stored.Bmp);
        Assert.Equal((byte)'B', stored.Bmp[0]);
        Assert.True(Captcha.Check(captcha.Id, captcha.Code.ToString()));
        // A code passes only once: the second identical check fails.
        Assert.False(Captcha.Check(captcha.Id, captcha.Code.ToString()));
        Assert.False(Captcha.Check(captcha.Id, (captcha.Code + 1).ToString()));
        Assert.False(Captcha.Check(captcha.Id, "abc"));
        Assert.False(Captcha.Check(Guid.NewGuid(), captcha.Code.ToString()));
    }

    [Fact]
    public void CaptchaOlderThanHalfAnHourIsCleared()
    {
        Guid old = Guid.NewGuid();
        // A captcha stamped 31 minutes ago; generating a new captcha is what removes it.
        Exec("INSERT INTO [captcha] ([id], [code], [bmp], [ts]) VALUES (@old, 123456, @bmp, @ts)",
            new { old, bmp = new byte[] { 1 }, ts = DateTime.Now.AddMinutes(-31) });

        Captcha fresh = Captcha.Generate();

        Assert.Null(Captcha.GetById(old));
        Assert.NotNull(Captcha.GetById(fresh.Id));
    }
}
