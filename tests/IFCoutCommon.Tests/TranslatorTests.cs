/*
 * Runs the language job end to end against a local translation service on a free loopback port. It
 * chooses German the way the language dialog does: registry keys, static selection, cache
 * deletion. It then checks translation through the service, writing to and reading from a cache
 * file, and behaviour after the service stops. The registry sections it touches are captured first
 * and restored in finally, and the cache file is deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using Xunit;
using static System.Environment;

namespace IFCoutCommon.Tests
{
    public class TranslatorTests
    {
        const string Settings = @"SOFTWARE\VELRENIA Software Solutions LLC\VELRENIALanguages\Settings\";

        // The language job against the Translator stand-in named once by the Translator\Endpoint setting:
        // the language list, German chosen as LanguageView's OK does, then a phrase translated by the
        // service (and by its fallback alone), cached and served from the cache; stopped, nothing answers.
        [Fact]
        public void PhraseIsTranslatedByServiceThenServedFromCache()
        {
            // Binds to port 0 so the OS picks a free port, reads it, and releases it for the
            // service to take.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var server = Translator.Program.Start(port);
            string cache = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyleNor", "LanguageUpdate.txt");
            // Snapshots both registry sections so PutBack can restore the user's settings whatever
            // the test does.
            var language = Saved("Language");
            var translator = Saved("Translator");
            try
            {
                EllaVioGV.DeleteRegistry("Language");
                // The endpoint setting points the translation calls at the local service on the
                // chosen port.
                EllaVioGV.WriteToRegistry("Translator", "Endpoint", "http://127.0.0.1:" + port);
                // Falls back to an empty list when GetLanguages returns null, so the assertion
                // fails on content rather than with a null reference.
                EllaVioGV._languages = EllaVioGV.GetLanguages() ?? new List<Translation>();
                Assert.Equal(new[] { "en English", "de Deutsch" }, EllaVioGV._languages.Select(l => l.Symbol + " " + l.nativeName));

                // LanguageView.OKButton_Click with German (index 1) chosen, its lines up to the message box.
                int i = 1;
                Translation translation = EllaVioGV._languages[i];
                string FilePath = Path.Combine(Environment.GetFolderPath(SpecialFolder.ApplicationData), "CyleNor");
                if (!Directory.Exists(FilePath))
                    Directory.CreateDirectory(FilePath);
                EllaVioGV._translation = translation;
                EllaVioGV.LanguageItems.Clear();
                EllaVioGV.DeleteRegistry("Language");
                EllaVioGV.WriteToRegistry("Language", "Key", EllaVioGV._translation.Symbol);
                EllaVioGV.WriteToRegistry("Language", "Index", i.ToString());
                EllaVioGV._sky = EllaVioGV._translation.Symbol;
                // Any earlier update file is deleted so the first translation below has to reach
                // the service instead of an old cache.
                string tempA = FilePath + EllaVioGV._LanguageFileUpdate;
                if (File.Exists(tempA))
                    File.Delete(tempA);
                // Turns translation on; finally turns it off again because the flag is static and
                // shared with other tests.
                EllaVioGV.bTranslate = true;

                Assert.Equal("Exportoptionen", new EntryPoint().Translate("Export Options"));
                // Cache lines join source and translation with "]!![".
                Assert.Contains("Export Options]!![Exportoptionen", File.ReadAllLines(cache));
                Assert.Equal("Zeichnungseinheiten", EllaVioGV.TranslateText1("Drawing Units"));

                // After the service stops, a phrase already cached is still translated.
                server.Close();
                Assert.Equal("Exportoptionen", new EntryPoint().Translate("Export Options"));
                // A phrase neither cached nor reachable comes back unchanged and is not written to
                // the cache.
                Assert.Equal("Save", new EntryPoint().Translate("Save"));
                Assert.DoesNotContain(File.ReadAllLines(cache), l => l.StartsWith("Save]!!["));
            }
            finally
            {
                // Closing again in finally covers a failure before the first Close.
                server.Close();
                PutBack("Language", language);
                PutBack("Translator", translator);
                EllaVioGV.bTranslate = false;
                if (File.Exists(cache))
                    File.Delete(cache);
            }
        }

        // The values a registry section holds before the test (null when it is absent).
        static Dictionary<string, object> Saved(string section)
        {
            // The ?. gives null when the section does not exist, which PutBack takes as nothing to
            // recreate.
            using (var key = Registry.CurrentUser.OpenSubKey(Settings + section))
                return key?.GetValueNames().ToDictionary(n => n, n => key.GetValue(n));
        }

        static void PutBack(string section, Dictionary<string, object> values)
        {
            // The section is always cleared first, so values the test added are removed even when
            // there was nothing to put back.
            EllaVioGV.DeleteRegistry(section);
            if (values != null)
                using (var key = Registry.CurrentUser.CreateSubKey(Settings + section))
                    foreach (var v in values)
                        key.SetValue(v.Key, v.Value);
        }
    }
}
