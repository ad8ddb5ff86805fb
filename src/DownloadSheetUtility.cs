/*
 * Downloads a resource synchronously and hands its body to a callback as UTF-8 text. DownloadSheet
 * builds a WebClientEx around a fresh cookie container and adds browser-style request headers.
 * WebClientEx's overrides attach that container and deflate decompression to each HTTP request.
 * They also copy cookies from each HTTP response back into the same container.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;

public static class DownloadSheetUtility
{
    private static RemoteCertificateValidationCallback rv;

    public static void DownloadSheet(string url, Action<string> result)
    {
        // The client is disposed when the method returns, which is after result has run, because
        // the callback is invoked inside this method. A new CookieContainer per call means no
        // cookies carry over between downloads.
        using var client = new WebClientEx(new CookieContainer());

        client.Headers.Add(@"User-Agent: Mozilla/5.0 (Windows NT 6.2; WOW64; rv:22.0) Gecko/20100101 Firefox/22.0");
        client.Headers.Add(@"DNT: 1");
        client.Headers.Add(@"Accept: text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8");
        // Only deflate is advertised, matching the AutomaticDecompression set in GetWebRequest, so
        // a deflate-encoded body arrives already decompressed.
        client.Headers.Add(@"Accept-Encoding: deflate");
        client.Headers.Add(@"Accept-Language: en-US,en;q=0.5");

        // Blocks until the whole body is read. If the request fails, DownloadData throws and
        // result is never called.
        var data = client.DownloadData(url);

        // The bytes are decoded as UTF-8 whatever charset the server declares.
        string text = Encoding.UTF8.GetString(data);

        result(text);
    }

    private static bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        if (sslPolicyErrors == SslPolicyErrors.None)
            return true;

        bool approve = true;
        var message = "The server could not be validated for the following reason(s):\r\n";
        if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) == SslPolicyErrors.RemoteCertificateNotAvailable)
        {
            message += "\r\n    -The server did not present a certificate.\r\n";
            approve = false;
        }
        else
        {
            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.RemoteCertificateNameMismatch)
            {
                message += "\r\n    -The certificate name does not match the authenticated name.\r\n";
                approve = false;
            }

            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.RemoteCertificateChainErrors)
            {
                foreach (X509ChainStatus status in chain.ChainStatus)
                {
                    if ((status.Status != X509ChainStatusFlags.RevocationStatusUnknown) && (status.Status != X509ChainStatusFlags.OfflineRevocation))
                        break;

                    if (status.Status != X509ChainStatusFlags.NoError)
                    {
                        message += "\r\n    -" + status.StatusInformation;
                        approve = false;
                    }
                }
            }
        }

        if (!approve)
        {
            message += "\r\nDo you wish to override the security check?";

            approve = true;
        }

        return approve;
    }

    public class WebClientEx : WebClient
    {
        /// <summary>
        /// The initializer's container is replaced in the constructor, so the caller's container is
        /// the one shared by requests and responses.
        /// </summary>
        private readonly CookieContainer container = new CookieContainer();

        public WebClientEx(CookieContainer container)
        {
            this.container = container;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var r = base.GetWebRequest(address);
            var request = r as HttpWebRequest;
            if (request != null)
            {
                // Only HTTP requests can carry cookies and a compressed body; other request types
                // pass through unchanged.
                request.CookieContainer = container;
                request.AutomaticDecompression = DecompressionMethods.Deflate;
            }
            return r;
        }

        /// <summary>
        /// Both GetWebResponse overloads pass through ReadCookies, so cookies are captured on the
        /// synchronous and the asynchronous path alike.
        /// </summary>
        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            WebResponse response = base.GetWebResponse(request, result);
            ReadCookies(response);
            return response;
        }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            var response = base.GetWebResponse(request);
            ReadCookies(response);
            return response;
        }

        /// <summary>
        /// Responses that are not HTTP are ignored. HTTP cookies go into the shared container, so
        /// later requests from this client send them back.
        /// </summary>
        private void ReadCookies(WebResponse r)
        {
            var response = r as HttpWebResponse;
            if (response != null)
            {
                CookieCollection cookies = response.Cookies;
                container.Add(cookies);
            }
        }
    }
}
