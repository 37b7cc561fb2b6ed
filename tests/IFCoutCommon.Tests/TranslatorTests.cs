using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace IFCoutCommon.Tests
{
    public class TranslatorTests
    {
        // The language job against the Translator stand-in named by the Language\Endpoint setting:
        // the language list, then a phrase translated by the service, cached, and served from the cache.
        [Fact]
        public void PhraseIsTranslatedByServiceThenServedFromCache()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var server = Translator.Program.Start(port);
            string cache = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyleNor", "LanguageUpdate.txt");
            try
            {
                EllaVioGV.DeleteRegistry("Language");
                EllaVioGV.WriteToRegistry("Language", "Endpoint", "http://127.0.0.1:" + port);
                Assert.Equal(new[] { "en English", "de Deutsch" }, EllaVioGV.GetLanguages().Select(l => l.Symbol + " " + l.nativeName));

                // What choosing German in LanguageView leaves: Key set, the old cache deleted.
                EllaVioGV.WriteToRegistry("Language", "Key", "de");
                if (File.Exists(cache))
                    File.Delete(cache);
                Assert.Equal("Exportoptionen", new EntryPoint().Translate("Export Options"));
                Assert.Contains("Export Options]!![Exportoptionen", File.ReadAllLines(cache));

                server.Close();
                Assert.Equal("Exportoptionen", new EntryPoint().Translate("Export Options"));
            }
            finally
            {
                server.Close();
                EllaVioGV.DeleteRegistry("Language");
                EllaVioGV.bTranslate = false;
                if (File.Exists(cache))
                    File.Delete(cache);
            }
        }
    }
}
