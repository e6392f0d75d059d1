// Stand-in for the Security Manager server ("HPSM"): it serves the part of the server's REST API
// that the settings window calls, with its data in memory, so the client can run against it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using IXVEVO.Hpsm.Web.SystemMgmt;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

public static class HpsmStub
{
    public static void Main(string[] args)
    {
        Build(args).Run();
    }

    /// <summary>
    /// Builds the server on https://127.0.0.1:7637 unless --urls says otherwise, with a
    /// self-signed certificate made now and written out as hpsm-stub.cer. The certificate is also
    /// registered as a service, for an in-process client that trusts it.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (builder.Configuration["urls"] == null)
            builder.WebHost.UseUrls("https://127.0.0.1:7637");
        X509Certificate2 certificate = MakeCertificate();
        File.WriteAllBytes("hpsm-stub.cer", certificate.Export(X509ContentType.Cert));
        builder.WebHost.ConfigureKestrel(k => k.ConfigureHttpsDefaults(h => h.ServerCertificate = certificate));
        builder.Services.AddSingleton(certificate);

        var app = builder.Build();
        string user = app.Configuration["Hpsm:User"];
        string password = app.Configuration["Hpsm:Password"];
        var tokens = new ConcurrentDictionary<string, string>();
        object gate = new object();
        var smtp = new SmtpSettings { id = "1", port = 25, recipients = new() };
        var credentials = new GlobalCredentials();

        // Every call but sign-in needs a bearer token that sign-in gave and sign-out has not ended.
        app.Use(async (context, next) =>
        {
            string header = context.Request.Headers.Authorization;
            string token = header != null && header.StartsWith("Bearer ") ? header.Substring(7) : null;
            if (context.Request.Path != "/api/v1/signin" && (token == null || !tokens.ContainsKey(token)))
            {
                await Refuse(context, StatusCodes.Status401Unauthorized, "The session is not valid. Sign in again.");
                return;
            }
            context.Items["token"] = token;
            await next();
        });

        app.MapPost("/api/v1/signin", async (SignInRequest request, HttpContext context) =>
        {
            if (string.IsNullOrEmpty(user) || request.username != user || request.password != password)
            {
                await Refuse(context, StatusCodes.Status401Unauthorized, "The user name or password is incorrect.");
                return;
            }
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
            tokens[token] = request.username;
            await context.Response.WriteAsJsonAsync(new Token { tokenType = "Bearer", token = token, tokenUsageType = "Access" });
        });

        app.MapPost("/api/v1/signout", (HttpContext context) =>
        {
            tokens.TryRemove((string)context.Items["token"], out _);
            return Results.Ok();
        });

        app.MapGet("/api/v1/session", () => Results.Ok());

        app.MapGet("/api/v1/smtpsettings", () =>
        {
            lock (gate)
                return Results.Ok(new[] { smtp });
        });

        app.MapPut("/api/v1/smtpsettings/{id}", async (string id, SmtpSettings settings, HttpContext context) =>
        {
            lock (gate)
            {
                if (id == smtp.id)
                {
                    settings.id = id;
                    smtp = settings;
                    return;
                }
            }
            await Refuse(context, StatusCodes.Status404NotFound, "No SMTP settings have the id " + id + ".");
        });

        app.MapPost("/api/v1/smtpsettings/verify", (SmtpSettings settings) =>
        {
            try
            {
                using var client = new SmtpClient(settings.server, settings.port)
                {
                    EnableSsl = settings.enableSsl,
                    UseDefaultCredentials = settings.useDefaultCredentials,
                    Timeout = 30000
                };
                if (!settings.useDefaultCredentials)
                    client.Credentials = new NetworkCredential(settings.username, settings.password, settings.domain);
                using var mail = new MailMessage { From = new MailAddress(settings.fromAddress), Subject = settings.subject,
                    Body = "This is a test mail of the Security Manager's automated e-mail settings." };
                foreach (string recipient in settings.recipients ?? new())
                    mail.To.Add(recipient);
                client.Send(mail);
                return new SmtpVerificationResult { status = "Success" };
            }
            catch (Exception e)
            {
                string message = e.InnerException == null ? e.Message : e.Message + " " + e.InnerException.Message;
                return new SmtpVerificationResult { status = "Failure", errorMessage = message };
            }
        });

        app.MapGet("/api/v1/globalcredentials", () =>
        {
            lock (gate)
            {
                return new GlobalCredentials
                {
                    snmpV1ReadEnabled = credentials.snmpV1ReadEnabled,
                    snmpV1ReadWriteEnabled = credentials.snmpV1ReadWriteEnabled,
                    snmpV3Enabled = credentials.snmpV3Enabled,
                    snmpV3UserName = credentials.snmpV3UserName,
                    snmpV3AuthProtocol = credentials.snmpV3AuthProtocol,
                    snmpV3PrivacyProtocol = credentials.snmpV3PrivacyProtocol,
                    ewsEnabled = credentials.ewsEnabled,
                    fileSystemEnabled = credentials.fileSystemEnabled,
                    pjlEnabled = credentials.pjlEnabled,
                    bootloaderEnabled = credentials.bootloaderEnabled,
                    snmpV1ReadCommunity = "", snmpV1ReadWriteCommunity = "", snmpV3AuthPassphrase = "",
                    snmpV3PrivacyPassphrase = "", ewsAdminPassword = "", fileSystemPassword = "", pjlPassword = "",
                    bootloaderPassword = ""
                };
            }
        });

        // An enabled credential sent with an empty secret keeps the stored one.
        app.MapPut("/api/v1/globalcredentials", (GlobalCredentials sent) =>
        {
            lock (gate)
            {
                sent.snmpV1ReadCommunity = Keep(sent.snmpV1ReadEnabled, sent.snmpV1ReadCommunity, credentials.snmpV1ReadCommunity);
                sent.snmpV1ReadWriteCommunity = Keep(sent.snmpV1ReadWriteEnabled, sent.snmpV1ReadWriteCommunity, credentials.snmpV1ReadWriteCommunity);
                sent.snmpV3AuthPassphrase = Keep(sent.snmpV3Enabled, sent.snmpV3AuthPassphrase, credentials.snmpV3AuthPassphrase);
                sent.snmpV3PrivacyPassphrase = Keep(sent.snmpV3Enabled, sent.snmpV3PrivacyPassphrase, credentials.snmpV3PrivacyPassphrase);
                sent.ewsAdminPassword = Keep(sent.ewsEnabled, sent.ewsAdminPassword, credentials.ewsAdminPassword);
                sent.fileSystemPassword = Keep(sent.fileSystemEnabled, sent.fileSystemPassword, credentials.fileSystemPassword);
                sent.pjlPassword = Keep(sent.pjlEnabled, sent.pjlPassword, credentials.pjlPassword);
                sent.bootloaderPassword = Keep(sent.bootloaderEnabled, sent.bootloaderPassword, credentials.bootloaderPassword);
                credentials = sent;
            }
            return Results.Ok();
        });

        return app;
    }

    private static string Keep(bool enabled, string sent, string stored)
    {
        return enabled && string.IsNullOrEmpty(sent) ? stored : sent;
    }

    private static Task Refuse(HttpContext context, int status, string message)
    {
        context.Response.StatusCode = status;
        return context.Response.WriteAsJsonAsync(new ErrorAnswer { errorMessage = message });
    }

    private static X509Certificate2 MakeCertificate()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        names.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(names.Build());
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(
            new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        using var made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
        // Reloaded from PFX so that the private key can be used by the TLS stack on every platform.
        return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
    }
}
