using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using GalriTo.DataStructures.Interfaces;
using GalriTo.RestApi;
using SharedLibrary.Droid.PlatformRepositories;
using Xunit;
using Zenvaria.Repositories.BaseRepositories;

namespace QuanoBex.Tests
{
    [Collection("AndroidHostBridge")]
    public class CslLoggingTests
    {
        // The native engine reads its upload address from the process environment.
        [DllImport("libc")]
        private static extern int setenv(string name, string value, int overwrite);

        private static ICslRepository NewEngine()
        {
            var config = new MockCslConfigService_Droid();
            return new CslRepository_Droid(new CslRestRepository(config, new HttpClientRepository()), config);
        }

        private static string Receive(int port, Action upload)
        {
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var received = Task.Run(() =>
            {
                var context = listener.GetContext();
                var request = $"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} {context.Request.ContentType}\n" +
                              new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("{\"status\":0}"));
                context.Response.Close();
                return request;
            });
            upload();
            Assert.True(received.Wait(10000), "nothing was uploaded");
            return received.Result;
        }

        [Fact]
        public void RecordsAreKeptAcrossEnginesUntilAnUploadSucceeds()
        {
            AndroidHostBridge.DataDir = Directory.CreateTempSubdirectory().FullName;
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            setenv("QUANOBEX_LOG_UPLOAD_URL", $"http://127.0.0.1:{port}/csl/upload", 1);

            using (var first = NewEngine())
            {
                first.SetUserSpn("5551234");
                first.LogDebugMessage("left \"behind\"", "Tests");
            }

            using (var second = NewEngine())
            {
                second.WillUpload();
                second.LogUITap("Send logs", "DebugMenu");
            }

            using (var third = NewEngine())
            {
                var upload = Receive(port, third.WillUpload);
                Assert.StartsWith("POST /csl/upload application/json", upload);
                Assert.Contains("\"msg\":\"left \\\"behind\\\"\",\"user\":{\"spn\":\"5551234\"", upload);
                Assert.Contains("\"control\":\"Send logs\",\"screen\":\"DebugMenu\"", upload);
                Assert.Contains("\"records\":[]", third.ExtractAllLogs());
            }

            using (var fourth = NewEngine())
                Assert.Contains("\"records\":[]", fourth.ExtractAllLogs());
        }
    }
}
