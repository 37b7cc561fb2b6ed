/*
 * Translates UI phrases into the user's chosen language, caches them in a per-user file, and adds
 * helpers for the registry, embedded images and message dialogs; CA1416 is silenced because the
 * registry and WPF calls are Windows-only. Translate is the entry point. When bTranslate is set,
 * it reloads the cache and returns a matching local phrase. Otherwise it reads the target code
 * from the registry into _sky, calls TranslateText (Microsoft Translator, with Google's web
 * endpoint in TranslateText1 as the fallback) and appends the result through SaveLanguage. _sky is
 * shared state, so the two translate calls only have a target after Translate has set it. Endpoint
 * lets a Translator registry section redirect every service call.
 */
#pragma warning disable CA1416
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net.Http;
using System.Windows.Media.Imaging;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Web;
using System.Windows;
using Newtonsoft.Json;
using System.Net;
using Microsoft.Win32;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("IFCoutCommon.Tests")]

namespace IFCoutCommon
{
    public static class EllaVioGV
    {
        internal static string _LanguageFile = "\\Language.txt";
        /// <summary>
        /// Joined to the folder by plain concatenation, so the leading backslash is the separator.
        /// The file's lines are English]!![Local pairs after a first line that holds the language
        /// symbol.
        /// </summary>
        internal static string _LanguageFileUpdate = "\\LanguageUpdate.txt";
        public static Translation _translation = new Translation();

        internal static string FilePath = "";
        public static List<Translation> _languages = new List<Translation>();
        public static List<LanguageItem> LanguageItems = new List<LanguageItem>();
        /// <summary>
        /// While false, Translate returns phrases unchanged, with no file, registry or network
        /// access.
        /// </summary>
        public static bool bTranslate = false;
        public static string _sky = "";
        /// <summary>
        /// Returns the text of the first translation in the Translator v3 reply, or sPhrase if none
        /// is found. Any exception, such as an error reply that is not a JSON array, hands the
        /// phrase to TranslateText1, and that call's own exceptions are not caught here.
        /// </summary>
        public static string TranslateText(string sPhrase)
        {
            try
            {
                string route = _sky;

                string endpoint = Endpoint("https://api.cognitive.microsofttranslator.com");

                string path = "/translate?api-version=3.0&to=" + route;

                string key = "YOUR_TRANSLATOR_SUBSCRIPTION_KEY";

                string text = JsonConvert.SerializeObject(new[] { new { Text = sPhrase } });

                using (HttpClient httpClient = new HttpClient())
                {
                    using (var requestMessage = new HttpRequestMessage())
                    {
                        // Build the request.  
                        requestMessage.Method = HttpMethod.Post;
                        requestMessage.RequestUri = new Uri(endpoint + path);
                        requestMessage.Content = new StringContent(text, Encoding.UTF8, "application/json");
                        requestMessage.Headers.Add("Ocp-Apim-Subscription-Key", key);

                        // Send the request.  
                        var response = httpClient.SendAsync(requestMessage).Result;
                        var jsonResponse = response.Content.ReadAsStringAsync().Result;

                        string json = jsonResponse;
                        PrettyPrint(json);

                        var jsondata = JArray.Parse(jsonResponse).Children<JObject>();
                        foreach (var sset in jsondata)
                        {
                            foreach (JProperty prop in sset.Properties())
                            {
                                try
                                {
                                    if (prop.Name.Equals("translations"))
                                    {
                                        foreach (var v in prop.Value)
                                        {
                                            return (string)v["text"];
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch
            {
                return TranslateText1(sPhrase);
            }
            return sPhrase;
        }
        private static string PrettyPrint(string s)
        {
            var des = JsonConvert.DeserializeObject(s);
            return JsonConvert.SerializeObject(des, Newtonsoft.Json.Formatting.Indented);
        }
        /// <summary>
        /// Sends a Google gtx request with the source fixed to English and the target taken from
        /// _sky. The download sits outside the try, so a network error reaches the caller.
        /// </summary>
        public static string TranslateText1(string word)
        {
            string sResp = string.Empty;
            string toLan = _sky;
            string fromLan = "en";
            string url = string.Format(Endpoint("https://translate.googleapis.com") + "/translate_a/single?client=gtx&sl=" + fromLan + "&tl=" + toLan + "&dt=t&q=" + HttpUtility.UrlEncode(word));

            WebClient webClient = new WebClient
            {
                Encoding = Encoding.UTF8
            };
            string result = webClient.DownloadString(url);
            try
            {
                // Takes the text from index 4 up to the next double quote: a body starting
                // [[["Hola","Hello" yields Hola. With no quote, IndexOf gives -1, Substring throws
                // and the word comes back untranslated.
                result = result.Substring(4, result.IndexOf("\"", 4, StringComparison.Ordinal) - 4);
                return result;
            }
            catch
            {
                return word;
            }
        }
        #region Language
        /// <summary>
        /// On a cache miss the phrase is translated once and appended, so later calls read it from
        /// disk. Any exception returns s unchanged.
        /// </summary>
        public static string Translate(string s)
        {
            try
            {
                if (!bTranslate)
                    return s;
                LanguageItems.Clear();
                string sFullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),"CyleNor");
                if (Directory.Exists(sFullPath))
                {
                    string sFilePath = sFullPath + EllaVioGV._LanguageFileUpdate;
                    if (File.Exists(sFilePath))
                    {
                        string[] lines = System.IO.File.ReadAllLines(sFilePath);
                        // i counts every line, kept or not, so the symbol line takes 0 and the
                        // first phrase gets serial 1.
                        int i = 0;
                        foreach(string line in lines)
                        {
                            string[] d = line.Split(new string [] { "]!!["}, StringSplitOptions.None);
                            // Save]!![Guardar gives English Save and Local Guardar. The symbol
                            // line, or a line with two separators, does not split into exactly two
                            // parts and is skipped.
                            if (d.Length == 2)
                            {
                                LanguageItem languageItem = new LanguageItem();
                                languageItem.Serial = i;
                                languageItem.English = d[0];
                                languageItem.Local = d[1];
                                LanguageItems.Add(languageItem);
                            }
                            i++;
                        }

                    }
                }
                bool bFound = false;
                if (LanguageItems.Count > 0)
                {
                    foreach (LanguageItem item in LanguageItems)
                    {
                        // The match ignores case, and the first match wins when a phrase is
                        // duplicated.
                        if (item.English.Equals(s, StringComparison.CurrentCultureIgnoreCase))
                        {
                            bFound = true;
                            return item.Local;
                        }
                    }
                }
                if (!bFound)
                {
                    string sData= "";
                    // The language is read only on a miss, so after a language change the phrases
                    // already cached keep their old translation.
                    if (ReadFromRegistry("Language", "Key", ref sData))
                    {
                        _sky = sData;
                    }
                    else
                    {
                        _sky = "en";
                    }
                    string sTranslated = s;
                    if (!_sky.Equals("en"))
                    {
                        sTranslated = EllaVioGV.TranslateText(s);
                    }
                    LanguageItem language = new LanguageItem();
                    language.English = s;
                    language.Local = sTranslated;
                    // Count + 1 is the line this phrase will occupy after the symbol line, which
                    // matches the serial a re-read gives when every earlier line was kept.
                    language.Serial = LanguageItems.Count + 1;
                    LanguageItems.Add(language);
                    SaveLanguage();
                    return sTranslated;
                }
                return s;
            }
            catch { }
            return s;
        }
        /// <summary>
        /// A missing resource gives a null stream, so BitmapFrame.Create throws and null is
        /// returned.
        /// </summary>
        internal static BitmapSource GetEmbeddedImage(string name)
        {
            try
            {
                var image = BitmapFrame.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
                return image;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Rewrites the whole cache: _translation.Symbol first, then one English]!![Local line per
        /// item in list order, without storing Serial. Errors are ignored, which leaves a new
        /// phrase only in memory until Translate next clears the list.
        /// </summary>
        public static void SaveLanguage()
        {
            try
            {
                var sFullPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyleNor");
                if (!Directory.Exists(sFullPath))
                {
                    Directory.CreateDirectory(sFullPath);
                }
                string sFilePath = sFullPath + EllaVioGV._LanguageFileUpdate;

                string[] sArr = new string[LanguageItems.Count+1];
                sArr[0] = _translation.Symbol;
                for (int i = 0; i < LanguageItems.Count; i++)
                {
                    var language = LanguageItems[i];
                    string sItem = language.English + "]!![" + language.Local;
                    sArr[i+1] = sItem;
                }
                System.IO.File.WriteAllLines(sFilePath, sArr);
            }
            catch { }
        }

        /// <summary>
        /// Creates the section subkey if it is absent. The second SetValue overwrites whatever the
        /// first stored, so csValue ends up stored as a string. Failures are ignored.
        /// </summary>
        public static void WriteToRegistry(string csSection, string csKey, string csValue)
        {
            try
            {
                var rKey = Registry.CurrentUser;
                rKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\VELRENIALanguages\Settings\" + csSection).SetValue(csKey, RegistryValueKind.String);
                rKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\VELRENIALanguages\Settings\" + csSection).SetValue(csKey, csValue, RegistryValueKind.String);
            }
            catch { }
        }

        /// <summary>
        /// Exceptions from DeleteSubKey, such as for a missing section, are swallowed.
        /// </summary>
        public static void DeleteRegistry(string csSection)
        {
            try
            {
                Registry.CurrentUser.DeleteSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\VELRENIALanguages\Settings\" + csSection);
            }
            catch { }
        }
        /// <summary>
        /// The Translator section's Endpoint value, when set, points a translation call at another
        /// service (a section of its own, which LanguageView's OK does not delete); else outside.
        /// </summary>
        static string Endpoint(string outside)
        {
            // An empty Endpoint value also counts as unset, because ReadFromRegistry then returns
            // false.
            string endpoint = "";
            return ReadFromRegistry("Translator", "Endpoint", ref endpoint) ? endpoint : outside;
        }

        /// <summary>
        /// Returns true only for a non-empty string. A missing key makes GetValue return null,
        /// which resets csValue to empty; a missing value yields the empty default. A non-string
        /// value makes the cast throw, which returns false and leaves csValue as the caller passed
        /// it.
        /// </summary>
        public static bool ReadFromRegistry(string csSection, string csKey, ref string csValue)
        {
            try
            {
                var regkey = @"HKEY_CURRENT_USER\SOFTWARE\VELRENIA Software Solutions LLC\VELRENIALanguages\Settings\" + csSection;
                csValue = (string)Registry.GetValue(regkey, csKey, "");
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }
                if (csValue.Length == 0)
                    return false;
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Each key of the reply's translation object becomes Symbol, with nativeName and name
        /// defaulting to English and dir left empty, and the list is sorted by name. Any failure,
        /// including a reply with no translation object, returns null rather than an empty list.
        /// </summary>
        public static List<Translation> GetLanguages()
        {   
            try
            {
                var translations = new List<Translation>();
                string endpoint = Endpoint("https://api.cognitive.microsofttranslator.com");
                string path = "/languages?api-version=3.0";

                using (HttpClient httpClient = new HttpClient())
                {
                    using (var requestMessage = new HttpRequestMessage())
                    {
                        // Build the request.  
                        requestMessage.Method = HttpMethod.Get;
                        requestMessage.RequestUri = new Uri(endpoint + path);

                        // Send the request.  
                        var response = httpClient.SendAsync(requestMessage).Result;
                        var jsonResponse = response.Content.ReadAsStringAsync().Result;
                        string json = jsonResponse;
                        var result = PrettyPrint(json);
                        var res = JsonConvert.DeserializeObject<JObject>(result);
                        var translationn = (JObject)res["translation"];
                        foreach (var sts in translationn)
                        {
                            var key = sts.Key;
                            var value = sts.Value;
                            string csNativeName = (string)value["nativeName"] ?? "English";
                            string csName = (string)value["name"] ?? "English";
                            Translation t = new Translation();
                            t.Symbol = key;
                            t.nativeName = csNativeName;
                            t.name = csName;
                            t.dir = "";
                            translations.Add(t);
                        }
                    }
                }
                var list = translations.OrderBy(x => x.name);
                var list1 = new List<Translation>();
                foreach (var item in list)
                {
                    list1.Add(item);
                }
                return list1;
            }
            catch(Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// After the modal dialog closes, messages containing Error IFCout are passed to
        /// EntryPoint.ReportError, and any exception from that call is ignored.
        /// </summary>
        public static void DisplayMessage(string s)
        {
            MessageCommonView msgView = new MessageCommonView(s);
            _ = msgView.ShowDialog();
            if (s.Contains("Error IFCout"))
            {
                try
                {
                    var ep = new EntryPoint();
                    ep.ReportError("IFCout", s);
                }
                catch { }
            }
        }
        public static void DisplayMessageNoTrans(string s)
        {
            MessageCommonView msgView = new MessageCommonView(s, true);
            _ = msgView.ShowDialog();
        }

        #endregion Language
    }
}
