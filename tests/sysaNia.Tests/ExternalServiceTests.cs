/*
 * Runs the VAT check and the parcel client against the test services started by Services, which
 * answer from prepared data. Each VAT case adds an account with a chosen country and tax number
 * and passes it to VatCheckHelper.WebCheckClient. One case makes the service unreachable and
 * catches, with a local aiosmtpd server, the mail the check then sends.
 */
using System.Diagnostics;
using System.Net.Sockets;
using DPDServiceReference;
using sysaNia.Models;
using sysaNia.Utils.Helper;

namespace sysaNia.Tests;

/// <summary>
/// The VAT check against the VIES stand-in (with its mail to the admin through Debian's aiosmtpd)
/// and the DPD client against the DPD stand-in; both answer from the stand-in's data files.
/// </summary>
public class ExternalServiceTests : DbTest
{
    public ExternalServiceTests()
    {
        Services.Start();
        // This is set before any check, since the checkVatPortTypeClient constructor reads
        // SYSANIA_VIES_SERVICE.
        Environment.SetEnvironmentVariable("SYSANIA_VIES_SERVICE", Services.Url + "vies");
        AddCurrenciesAndCountries();
    }

    static VatCheckHelper.VatInfo Check(string number, int country, string dic)
    {
        AddAccount("CZ", number, country: country);
        // AddAccount always writes 'CZ' plus the number as the DIC, so it is replaced by the bare
        // number to check.
        Exec("UPDATE [account] SET [bill_dic]=@dic WHERE [id_number]=@number", new { dic, number });
        return VatCheckHelper.WebCheckClient(Account.GetById("CZ", number));
    }

    [Fact]
    public void VatCheckGivesTheRegisteredTraderAndTellsUnregisteredNumbers()
    {
        var registered = Check("100", 2, "2020317068");
        Assert.True(registered.IsServiceAvailable);
        Assert.True(registered.IsVatValid);
        // For a Slovak account the answer carries SK and the bare number.
        Assert.Equal(("SK", "2020317068"), (registered.CountryCode, registered.VatNumber));
        Assert.Equal("Vitalis Slovakia s.r.o.", registered.VatRegisteredName);
        Assert.Equal("Hlavná 5\n040 01 Košice", registered.VatRegisteredAddress);
        Assert.True(registered.IsEuroCountry);

        var unregistered = Check("101", 1, "12345678");
        // The service answered, so it counts as available even though the number is not
        // registered.
        Assert.True(unregistered.IsServiceAvailable);
        Assert.False(unregistered.IsVatValid);
    }

    [Fact]
    public void InputTheServiceCannotCheckLeavesItUnavailable()
    {
        // For a country outside the EU, the result says the service is unavailable and the country
        // is not in the EU.
        AddCountry(4, "United Kingdom", "GB", false, Translate.EnLangId);

        var info = Check("100", 4, "123456789");

        Assert.False(info.IsServiceAvailable);
        Assert.False(info.IsVatValid);
        Assert.False(info.IsEuroCountry);
    }

    [Fact]
    public void NoServiceMailsTheAdmin()
    {
        int smtpPort = Services.FreePort();
        var output = new System.Text.StringBuilder();
        // aiosmtpd prints each mail it receives to standard output, closing it with an END MESSAGE
        // line, which the test waits for.
        var start = new ProcessStartInfo("aiosmtpd", $"-n -l 127.0.0.1:{smtpPort}") { RedirectStandardOutput = true };
        // Unbuffered Python output lets each line reach the reader while the server runs, not only
        // when it exits.
        start.Environment["PYTHONUNBUFFERED"] = "1";
        using Process smtp = Process.Start(start)!;
        // The handler runs on another thread, so the builder is locked both here and when it is
        // read.
        smtp.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
        smtp.BeginOutputReadLine();
        try
        {
            // The SMTP settings are set only once the server accepts connections.
            WaitFor(() => { try { using var c = new TcpClient("127.0.0.1", smtpPort); return true; } catch (SocketException) { return false; } });
            Environment.SetEnvironmentVariable("SYSANIA_SMTP_HOST", "127.0.0.1");
            Environment.SetEnvironmentVariable("SYSANIA_SMTP_PORT", smtpPort.ToString());
            Environment.SetEnvironmentVariable("SYSANIA_SMTP_FROM", "noreply@prirolia.example");
            // This port was free a moment ago and has no listener, so the VAT call cannot connect.
            Environment.SetEnvironmentVariable("SYSANIA_VIES_SERVICE", $"http://127.0.0.1:{Services.FreePort()}/vies");

            // An unreachable service makes the check return null and mail the admin.
            Assert.Null(Check("100", 2, "2020317068"));

            WaitFor(() => { lock (output) return output.ToString().Contains("END MESSAGE"); });
            string mail = output.ToString();
            Assert.Contains("To: admin@prirolia.example", mail);
            Assert.Contains("Subject: Prirolia: Vat check failed", mail);
        }
        finally
        {
            // The server is killed in finally so it does not outlive a failed assertion.
            smtp.Kill();
        }
    }

    [Fact]
    public void DpdClientReadsParcelStatusesAndProductRestrictions()
    {
        var client = new Iproduct_apiClient(Iproduct_apiClient.EndpointConfiguration.BasicHttpBinding_Iproduct_api, Services.Url + "dpd");

        Status_response status = client.GetParcelStatus("prirolia", "secret", ["13805012345678", "13805012345691"]);

        Assert.Equal(("0", "OK"), (status.Response_code, status.Response_status));
        Assert.Equal(["13805012345678", "13805012345691"], status.parcel_status.Select(p => p.parcelno));
        Parcel_Status delivered = status.parcel_status[0], onTheWay = status.parcel_status[1];
        Assert.Equal(("13", "Doručeno", "2024-05-07", "1250.00"), (delivered.last_scan_code, delivered.last_scan_text, delivered.delivery_date, delivered.cod));
        // The second parcel is one of two in a shipment and has no delivery date yet.
        Assert.Equal((2, 7, "13805012345690", null), (onTheWay.mpscount, onTheWay.parcelWeight, onTheWay.mpsid, onTheWay.delivery_date));

        Restriction[] restrictions = client.GetValidRestrictionsForProduct("327", "DPD Private");

        Assert.Equal(["10000-19999", "60000-69999"], restrictions.Select(r => $"{r.zipcode_from}-{r.zipcode_to}"));
        Assert.All(restrictions, r => Assert.Equal(("327", "DPD Private"), (r.service_code, r.product_name)));
    }

    /// <summary>
    /// Polls every 50 ms and fails the test after about ten seconds; the condition is checked
    /// first, so one that already holds costs no wait.
    /// </summary>
    static void WaitFor(Func<bool> done)
    {
        for (var watch = Stopwatch.StartNew(); !done(); Thread.Sleep(50))
            Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
    }
}
