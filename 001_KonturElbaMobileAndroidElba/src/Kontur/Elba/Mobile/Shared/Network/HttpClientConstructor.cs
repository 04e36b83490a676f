/*
 * Builds HttpClient instances on the Android handler: one kind shares a caller's cookie container,
 * and a drive client carries an authorization header when a token is stored. In debug mode,
 * CreateHttpClient routes server certificate checks to isAcceptedCertificate. It does this through
 * the process-wide ServicePointManager callback and through the handler's own callback.
 * isAcceptedCertificate accepts a certificate when the platform reports no policy errors.
 * Otherwise it accepts only when the raw bytes exactly equal one of three embedded base64
 * certificates, which it parses with the Java CertificateFactory on each check.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using Java.Security.Cert;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Network;
using Xamarin.Android.Net;

namespace Kontur.Elba.Mobile.Shared.Network
{
    public class HttpClientConstructor : IHttpClientConstructor
    {
        /// <summary>
        /// Read on every CreateHttpClient call, so a change in IsDebug affects only clients built
        /// after it.
        /// </summary>
        private readonly DebugModeDetector debugModeDetector;
        /// <summary>
        /// Read only when a drive client is created; the token is copied into a header string, so a
        /// later token change does not reach clients that already exist.
        /// </summary>
        private readonly DriveTokenStore driveTokenStore;

        public HttpClientConstructor(DebugModeDetector debugModeDetector, DriveTokenStore driveTokenStore)
        {
            this.debugModeDetector = debugModeDetector;
            this.driveTokenStore = driveTokenStore;
        }

        /// <summary>
        /// Cookies set by responses go into the caller's container, so clients built from the same
        /// container share them. The handler is typed as HttpClientHandler to reach
        /// ServerCertificateCustomValidationCallback.
        /// </summary>
        public HttpClient CreateHttpClient(CookieContainer cookieContainer)
        {
            var httpClientHandler = new AndroidClientHandler
            {
                CookieContainer = cookieContainer
            } as HttpClientHandler;

            // Outside debug mode no callback is attached, and default platform validation alone
            // decides.
            if (debugModeDetector.IsDebug)
            {
                // ServicePointManager is static, so this check also applies to other requests in
                // the process that go through it, and each debug call adds one more handler.
                ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, sslPolicyErrors) => isAcceptedCertificate(cert?.GetRawCertData(), sslPolicyErrors);
                // cert?.GetRawCertData() passes null when no certificate is presented;
                // isAcceptedCertificate then rejects it unless there were no policy errors.
                httpClientHandler.ServerCertificateCustomValidationCallback += (sender, cert, chain, sslPolicyErrors) => isAcceptedCertificate(cert?.GetRawCertData(), sslPolicyErrors);
            }

            // With this constructor the client disposes the handler when it is disposed.
            return new HttpClient(httpClientHandler);
        }

        /// <summary>
        /// This handler gets no debug certificate callback from this code, so the embedded debug
        /// certificates are not accepted through it.
        /// </summary>
        public HttpClient CreateDriveHttpClient()
        {
            var httpClient = new HttpClient(new AndroidClientHandler());

            // With no stored token the client sends no Authorization header; with token "abc" the
            // header value is "oauth abc".
            if (driveTokenStore.HasToken)
            {
                httpClient.DefaultRequestHeaders.Add("Authorization", "oauth " + driveTokenStore.DriveToken);
            }

            return httpClient;
        }

        #region Сертификаты debug

        /// <summary>
        /// The embedded strings hold base64 DER certificates; Convert.FromBase64String skips the
        /// CRLF breaks inside the first two, so they decode the same as the unbroken third.
        /// </summary>
        private const string debugChatServerCertificateString =
            "MIIEajCCA1KgAwIBAgIKK9EyyAABAAISQTANBgkqhkiG9w0BAQsFADAYMRYwFAYD\r\nVQQDEw1DQSBTS0IgS29udHVyMB4XDTE3MDMyNzExMTQ1NloXDTIyMDMyNjExMTQ1\r\nNlowKzEpMCcGA1UEAxMgS29udHVyIFRlc3QgU2VydmljZXMgQ2VydGlmaWNhdGUw\r\nggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQC201fhDrxbU9E7Eq0+FrX2\r\nF6wAAi/WQgqmc26j6oY5BIR8HZnSgaj1Tbs+DCBQhXlRgOnk5HmhjCrVXdKzkwdB\r\nKewMilPECw1smU4lXDbr4rYtdTX5b6yXEhKqvXLF6IzPnwz/PIQBd3WcgS1rZIDP\r\nZrnA/NUoqpxzzDuQFEc0kxLBQzo+6OLR97wDuYop53yXcf/gebYinWIi6WBD5g2v\r\nPTXkdzIuBO+vKB+5W1p6VOY4Vyb85FT/L2YJ1NcsasD0ByM4/YKOCKIu7J6aPYY/\r\nGl9WGDauFB915txM/rRWI6HPvnALzyBM19MLFaT70P/wLRY5EtINaSirA8jjoJA5\r\nAgMBAAGjggGhMIIBnTA9BgkrBgEEAYI3FQcEMDAuBiYrBgEEAYI3FQiCg8JMgbeR\r\nbYW1izmCwvI387gRgSuH2/EYgcudLQIBZAIBAjATBgNVHSUEDDAKBggrBgEFBQcD\r\nATALBgNVHQ8EBAMCBaAwDAYDVR0TAQH/BAIwADAbBgkrBgEEAYI3FQoEDjAMMAoG\r\nCCsGAQUFBwMBMB0GA1UdDgQWBBQXLFSRUCbyn1iusw5a1XdtYTa6zjBRBgNVHREE\r\nSjBIggwqLmRldi5rb250dXKCDyoudGVzdGtvbnR1ci5ydYIWKi5iaWxseS10ZXN0\r\nLmtvbnR1ci5ydYIPKi5kZXYua29udHVyLnJ1MB8GA1UdIwQYMBaAFATTn+/3iBRW\r\ndAAp81Pr+P6IkxE+MDQGA1UdHwQtMCswKaAnoCWGI2h0dHA6Ly9jcmwuc2tia29u\r\ndHVyLnJ1L2tvbnR1cjIuY3JsMEYGCCsGAQUFBwEBBDowODA2BggrBgEFBQcwAoYq\r\naHR0cDovL2NybC5za2Jrb250dXIucnUvY2Eta29udHVyLTIwMTIuY3J0MA0GCSqG\r\nSIb3DQEBCwUAA4IBAQCMNYTM4nGpw1EPgtilKoFOBUTRmnlAU+F/8bMFvtE3e/bb\r\nqLavKuU1Hw8OCTRqrbphuBLoNLTpIKccO+/ohoCh1t4PjQa/JG2rsQmzU1Yk0+vX\r\n8wvA0tn/fCgk3mJ5RDTg2/Q1/j4AVCRHfczWZZPDGuVzvn9rHj5PPF4z/rxuoaGQ\r\nNQRS0ytxSL4blZuG8zjUdScp5t5CXIAvUjETodZ3kbLvl39N7Kl6lf8WHsIWSjEi\r\nbbsX9yM/5GN1mOhTjSS2lMRAWM8JWoyhomJ3AIlbXmAjIYcVj9foA8G9H51hjK3A\r\nLs0unCuTo2eabCNZSl5aPyuqgmyDN9+xKPp3biqV";

        private const string debugChatDriveServerCertificateString =
            "MIIG2DCCBcCgAwIBAgISA3aRyeXEwyYZrbW1okicZU9EMA0GCSqGSIb3DQEBCwUA\r\nMEoxCzAJBgNVBAYTAlVTMRYwFAYDVQQKEw1MZXQncyBFbmNyeXB0MSMwIQYDVQQD\r\nExpMZXQncyBFbmNyeXB0IEF1dGhvcml0eSBYMzAeFw0xOTA3MTcyMTIxNTZaFw0x\r\nOTEwMTUyMTIxNTZaMBgxFjAUBgNVBAMTDXRlc3Rrb250dXIucnUwggEiMA0GCSqG\r\nSIb3DQEBAQUAA4IBDwAwggEKAoIBAQC+yYS/JDR5LdbdVxanagRiwBOczaWLCyuN\r\nsNPK32+LhmsxjQQmB+vj+ZoparLOM2KQTg8G+7q7FkXqYL/6nNbaKNxXX+GmVCJN\r\nKM62UKQJ94qgO5g66wMyY3mTlhKbJL9UC7KZBlfJ8tLxBYmg9R6mdlXUDwbQv7PF\r\nP0pJmzo8vE2IEOXmYvF5pn1DN7AQdZY44gLcdrMb7QJvebauHm0O3EjBi1nRRQAF\r\njbYH3lxxiNe27Lfyq2jZWOsGvpSaTn+MdXdQ/z2Ako8UxXGdXZ0RG7Q4guCmYoSi\r\nzbSy6vWyeI0tb/zc2RPYyyk9qiQVG5e3zoMC4WdGRXFQDiUzc2b/AgMBAAGjggPo\r\nMIID5DAOBgNVHQ8BAf8EBAMCBaAwHQYDVR0lBBYwFAYIKwYBBQUHAwEGCCsGAQUF\r\nBwMCMAwGA1UdEwEB/wQCMAAwHQYDVR0OBBYEFFWoMf3/Iz9ER4v6KRMlVqXKs5Ol\r\nMB8GA1UdIwQYMBaAFKhKamMEfd265tE5t6ZFZe/zqOyhMG8GCCsGAQUFBwEBBGMw\r\nYTAuBggrBgEFBQcwAYYiaHR0cDovL29jc3AuaW50LXgzLmxldHNlbmNyeXB0Lm9y\r\nZzAvBggrBgEFBQcwAoYjaHR0cDovL2NlcnQuaW50LXgzLmxldHNlbmNyeXB0Lm9y\r\nZy8wggGdBgNVHREEggGUMIIBkIIfKi5jYy1kZXYuc2luZ3VsYXIudGVzdGtvbnR1\r\nci5ydYITKi5kZXYudGVzdGtvbnR1ci5ydYIaKi5kaWFkb2MtYXBpLnRlc3Rrb250\r\ndXIucnWCFiouZGlhZG9jLnRlc3Rrb250dXIucnWCHCouZ2l0bGFiLXBhZ2VzLnRl\r\nc3Rrb250dXIucnWCFCoua3ViZS50ZXN0a29udHVyLnJ1ghMqLm5kcy50ZXN0a29u\r\ndHVyLnJ1ghsqLnNwZWN0ci1kZXYxLnRlc3Rrb250dXIucnWCGyouc3BlY3RyLWRl\r\ndjIudGVzdGtvbnR1ci5ydYIbKi5zcGVjdHItZGV2My50ZXN0a29udHVyLnJ1ghYq\r\nLnNwZWN0ci50ZXN0a29udHVyLnJ1ghgqLnN0YWdpbmcxLnRlc3Rrb250dXIucnWC\r\nGCouc3RhZ2luZzIudGVzdGtvbnR1ci5ydYIYKi5zdGFnaW5nMy50ZXN0a29udHVy\r\nLnJ1gg8qLnRlc3Rrb250dXIucnWCDXRlc3Rrb250dXIucnUwTAYDVR0gBEUwQzAI\r\nBgZngQwBAgEwNwYLKwYBBAGC3xMBAQEwKDAmBggrBgEFBQcCARYaaHR0cDovL2Nw\r\ncy5sZXRzZW5jcnlwdC5vcmcwggEDBgorBgEEAdZ5AgQCBIH0BIHxAO8AdgBvU3as\r\nMfAxGdiZAKRRFf93FRwR2QLBACkGjbIImjfZEwAAAWwCBx5CAAAEAwBHMEUCICBM\r\njByRyvREcUAeYHbhp+y2TBl5jV/1UEW5rrs8AKA/AiEAhEfiIgauqrRkmiIAaHVm\r\nzZ4L5AU9mCQDf1XdVJ6jleUAdQBj8tvN6DvMLM8LcoQnV2szpI1hd4+9daY4scdo\r\nVEvYjQAAAWwCBx4dAAAEAwBGMEQCIHWOqp6wh/2z1ma8s4/ja87NlmWj5bdauFFJ\r\nx6GQXFNNAiAxl/jNvOAq2gJt/nPxlnyyEuQDBt+2ppy9C51Vsfxb9TANBgkqhkiG\r\n9w0BAQsFAAOCAQEAfHbYkJjK1KHe2d0VI7EqnM16GZymeeSQjtsBjz5zt71Fwwq6\r\nkAl1lr2VphaufnZ19yYvwOwNjOFrpyXgdJX4dkm/zRoQ4mq/689XWlOnKHYU67is\r\n3UFSZIB8T9teQ5hT8u1SWT7yr87WY/PtRLK22ES9ORfP82mONJ+DKWW8mYmiv2wH\r\nX2jP/NCjP/2EAr8APcQGpkr63nz/B8PigNFxIjo4SvimhiLz8p/F51zir79H99+R\r\n5MHGKw6aE3ql0sj9ONAHl9PT39rr9bs71jIkhrfm+LFs/zUWFM95IXKeMryRMKHI\r\npPzeekTw3ZJmHpYjy6KYhJFnAT396yO+rw2Fww==";

        private const string debugBlogCertificateString =
            "MIIG4jCCBcqgAwIBAgIKKZb7kAABAASKUDANBgkqhkiG9w0BAQsFADAYMRYwFAYDVQQDEw1DQSBTS0IgS29udHVyMB4XDTIwMDkwNDA3NTkxOFoXDTI1MDkwMzA3NTkxOFowgZQxSTBHBgNVBAcTQGh0dHBzOi8vd2lraS5za2Jrb250dXIucnUvcGFnZXMvdmlld3BhZ2UuYWN0aW9uP3BhZ2VJZD0yODcyMDAzMjExIDAeBgNVBAMTF2xvY2FsaG9zdC50ZXN0a29udHVyLnJ1MSUwIwYJKoZIhvcNAQkBFhZhLm1vZ2lsZXZAc2tia29udHVyLnJ1MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA5/QI8ZA9+WHjp+yEiZ0JBW9NifXwPyRLXyBy4Lwb/xkktPAT8ZvhpDM9SD8z6bSmp0rJVEthjZWRwtvExdUTChXxUFDaQIQ9ECTITPuMEpLuMmitGrn+vXnGT/41GYWf20LxfcGD//0aU+41Rj9NShnYVG0Eu5wjVOk1xiKE/AcwliwauzL1NiKaHT5HkbbEcer5CZtas74s4SVjURfPHjG0b/SayGtH/JcR0EPLFsdlhv+AltxpQP1sIm/c/X3NNaaWT6w6qV+AhzIj3ON/FVyN3IlPYVNIUAxBVImu/PWlp/y2FU3knFiQ02j4EkuDxzf8fG5BosGmAktmowHCYQIDAQABo4IDrzCCA6swPQYJKwYBBAGCNxUHBDAwLgYmKwYBBAGCNxUIgoPCTIG3kW2FtYs5gsLyN/O4EYErgt+ALIa89RsCAWQCAREwEwYDVR0lBAwwCgYIKwYBBQUHAwEwCwYDVR0PBAQDAgXgMAwGA1UdEwEB/wQCMAAwGwYJKwYBBAGCNxUKBA4wDDAKBggrBgEFBQcDATAdBgNVHQ4EFgQUGGi/vM1Qh0iCiknuMulP3FCsSe4wggJdBgNVHREEggJUMIICUIIJbG9jYWxob3N0gggqLmtvbnR1coIMKi5kZXYua29udHVygg8qLmRldi5rb250dXIucnWCDyoudGVzdGtvbnR1ci5ydYIVKi5sb2NhbC50ZXN0a29udHVyLnJ1ghR3ZWItc2l0ZXMuZGV2LmtvbnR1coIWKi5rb250dXIud3MuZGV2LmtvbnR1coIWKi53ZWItc2l0ZXMuZGV2LmtvbnR1coIXa29udHVyLnJ1LndzLmRldi5rb250dXKCHnd3dy5idWhvbmxpbmUucnUud3MuZGV2LmtvbnR1coIPKi53cy5kZXYua29udHVygg13cy5kZXYua29udHVygh13d3cuYi1rb250dXIucnUud3MuZGV2LmtvbnR1coIbd3d3LmRpYWRvYy5ydS53cy5kZXYua29udHVygiF3d3cua29udHVyLWJ1aHRhLnJ1LndzLmRldi5rb250dXKCGWUta29udHVyLnJ1LndzLmRldi5rb250dXKCEioubG9jYWwuZGV2LmtvbnR1coIWKi5sb2NhbGhvc3QuZGV2LmtvbnR1coIQbG9jYWwuZGV2LmtvbnR1coIUbG9jYWxob3N0LmRldi5rb250dXKCEioud3MudGVzdGtvbnR1ci5ydYIQd3MudGVzdGtvbnR1ci5ydYIlKi5wYXJ0bmVyLXByb2R1Y3Rpb24ud3MudGVzdGtvbnR1ci5ydYIcKi5zY2hvb2wtbG9jYWwudGVzdGtvbnR1ci5ydYIac2Nob29sLWxvY2FsLnRlc3Rrb250dXIucnUwHwYDVR0jBBgwFoAUBNOf7/eIFFZ0ACnzU+v4/oiTET4wNAYDVR0fBC0wKzApoCegJYYjaHR0cDovL2NybC5za2Jrb250dXIucnUva29udHVyMi5jcmwwRgYIKwYBBQUHAQEEOjA4MDYGCCsGAQUFBzAChipodHRwOi8vY3JsLnNrYmtvbnR1ci5ydS9jYS1rb250dXItMjAxMi5jcnQwDQYJKoZIhvcNAQELBQADggEBAFtddt3UguR1a6236QF9JWM39Woj16Qpxia9/JYKI/v8aERMq0AapEUXpK3mWcUS+Fcy0MWKxdGJqc5HsBiTswYbzXxvs6wQvasVyblcuOGUTgpkrxzkeScFvXs+j3CWCCC9dYaRSkP8U/cp87gW/YfkUSSnHxIyQeq4PR7wEQtZEvmIbHttk4UyPzII/w+Xhuu/apzdr4tu/qix2i8t517BZLuHZ6X2fd+QAXz8bqz2Ed/ZGXuigAZmMJZG3Sel8rxvGymWsplW+HQ9YGGSRRDEh1fiBb9+HMWiDkRPJjh06FYh/9ZlRHFHCwIhEYvtcpelLLjKv1Fhov8GkN9+dsE=";

        #endregion // Сертификаты debug
        
        #region helpers
        
        /// <summary>
        /// Throws FormatException on invalid base64. The cast assumes the "X509" factory returns an
        /// X509 certificate. The method is internal, so other code in the assembly can use it.
        /// </summary>
        internal static Java.Security.Cert.X509Certificate createCertificate(string value)
        {
            var input = Convert.FromBase64String(value);
            return (Java.Security.Cert.X509Certificate)CertificateFactory.GetInstance("X509").GenerateCertificate(new MemoryStream(input));
        }

        /// <summary>
        /// The order of checks matters. A chain with no errors returns true before any parsing
        /// happens. A missing certificate returns false. Only then are bytes compared, so for
        /// example a server whose DER bytes equal the second string passes even with a name
        /// mismatch or chain error.
        /// </summary>
        private static bool isAcceptedCertificate(byte[] rawData, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            if (rawData == null)
                return false;

            // The array is rebuilt and each string re-parsed on every failing check; nothing is
            // cached.
            var debugCertificates = new[] { debugChatServerCertificateString, debugChatDriveServerCertificateString, debugBlogCertificateString };

            // Any stops at the first match, so later strings are not parsed. SequenceEqual needs
            // an exact byte match, so a reissued certificate with the same key is rejected.
            return debugCertificates.Any(value => createCertificate(value).GetEncoded().SequenceEqual(rawData));
        }
        #endregion
    }
}
