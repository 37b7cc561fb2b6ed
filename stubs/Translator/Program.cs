// Stand-in for the online translation services that IFCoutCommon's EllaVioGV.GetLanguages and
// EllaVioGV.TranslateText call (Translator Text API v3 shapes), and the second one its fallback
// EllaVioGV.TranslateText1 calls: a local HTTP server on 127.0.0.1:<port>, the port given on the command line.
//   GET  /languages?api-version=3.0 -> {"translation":{"de":{"name":..,"nativeName":..,"dir":..},..}}
//   POST /translate?api-version=3.0&to=xx with [{"Text":..},..] -> [{"translations":[{"text":..,"to":xx}]},..]
//   GET  /translate_a/single?...&sl=en&tl=xx&q=phrase -> [[["translation","phrase"]],null,"en"] (one line)
// Each text comes from the phrase list below (plug-in UI phrases); a phrase it lacks comes back unchanged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Translator
{
    public static class Program
    {
        // symbol -> English name, native name, and the phrases translated from English
        static readonly Dictionary<string, (string Name, string Native, Dictionary<string, string> Phrases)> Languages =
            new Dictionary<string, (string, string, Dictionary<string, string>)>
        {
            ["en"] = ("English", "English", new Dictionary<string, string>()),
            ["de"] = ("German", "Deutsch", new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["Close"] = "Schließen",
                ["Cancel"] = "Abbrechen",
                ["Browse..."] = "Durchsuchen...",
                ["Add"] = "Hinzufügen",
                ["Remove"] = "Entfernen",
                ["Save"] = "Speichern",
                ["Help"] = "Hilfe",
                ["Export to IFC"] = "Nach IFC exportieren",
                ["Export Options"] = "Exportoptionen",
                ["Export File Location"] = "Speicherort der Exportdatei",
                ["Drawing Units"] = "Zeichnungseinheiten",
                ["Available Languages"] = "Verfügbare Sprachen",
                ["Select Language"] = "Sprache auswählen",
            }),
        };

        public static int Main(string[] args)
        {
            if (args.Length != 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: Translator <port>");
                return 2;
            }
            Start(port);
            Console.WriteLine("Translator stand-in on http://127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>Starts serving on 127.0.0.1:port in the background; Stop the listener to end it.</summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); }
                    catch (Exception) { return; }
                    try { Answer(ctx); }
                    catch (Exception e) { Reply(ctx, 400, new JObject { ["error"] = e.Message }); }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Answer(HttpListenerContext ctx)
        {
            var request = ctx.Request;
            string route = request.HttpMethod + " " + request.Url.AbsolutePath.Trim('/');
            if (route == "GET translate_a/single")
                Reply(ctx, 200, new JArray { new JArray { new JArray(Local(request.QueryString["tl"] ?? "", request.QueryString["q"]), request.QueryString["q"]) },
                    null, request.QueryString["sl"] });
            else if (request.QueryString["api-version"] != "3.0")
                Reply(ctx, 400, new JObject { ["error"] = "api-version must be 3.0" });
            else if (route == "GET languages")
                Reply(ctx, 200, new JObject { ["translation"] = new JObject(Languages.Select(l => new JProperty(l.Key,
                    new JObject { ["name"] = l.Value.Name, ["nativeName"] = l.Value.Native, ["dir"] = "ltr" }))) });
            else if (route == "POST translate")
            {
                string to = request.QueryString["to"] ?? "";
                var texts = JArray.Parse(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
                Reply(ctx, 200, new JArray(texts.Select(t =>
                {
                    return new JObject { ["translations"] = new JArray(new JObject { ["text"] = Local(to, (string)t["Text"]), ["to"] = to }) };
                })));
            }
            else
                Reply(ctx, 404, new JObject { ["error"] = "no route " + route });
        }

        // The phrase in language "to", or the phrase itself when the list has no entry for it.
        static string Local(string to, string text) =>
            text != null && Languages.TryGetValue(to, out var language) && language.Phrases.TryGetValue(text, out string found) ? found : text;

        static void Reply(HttpListenerContext ctx, int status, JToken body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(Newtonsoft.Json.Formatting.None));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
