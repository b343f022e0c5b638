/*
 * Checks the WPF resources under src against the code that uses them. Every resource key used by
 * the main window, its code and the parameter dialog must be in both language dictionaries, and
 * App.xaml must merge exactly those two dictionaries. The status and unsaved-data texts must not
 * contain one another, and the six button images the window loads must exist. All paths go through
 * Src, which finds src by walking up from the test's build folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace ElmeNex.Tests
{
    public class ResourceTests
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// Walks up until a folder holds src/MainWindow.xaml; if none does, GetDirectoryName of the
        /// root gives null and Path.Combine then throws.
        /// </summary>
        private static string Src(string name)
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "src", "MainWindow.xaml")))
                dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "src", name);
        }

        private static XElement Dictionary(string name)
        {
            return XDocument.Load(Src(name)).Root;
        }

        private static string Text(XElement dictionary, string key)
        {
            // Single throws unless exactly one element carries the key, so a missing or duplicated
            // key fails the test.
            return dictionary.Elements().Single(e => (string)e.Attribute(X + "Key") == key).Value;
        }

        [Fact]
        public void EveryKeyTheWindowsAskForIsInBothDictionaries()
        {
            string code = string.Concat(new[] { "MainWindow.xaml", "MainWindow.xaml.cs", "SetParameter.xaml" }.Select(f => File.ReadAllText(Src(f))));
            // Matches FindResource("key") in code and {DynamicResource key} or {StaticResource
            // key} in XAML; the key is in group 1 or group 2, depending on which form matched.
            var keys = Regex.Matches(code, @"FindResource\(""(\w+)""\)|(?:Dynamic|Static)Resource (\w+)\}")
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).Distinct().ToList();
            // Ensures the pattern found something, since an empty key list would make the checks
            // below pass trivially.
            Assert.Contains("tip1", keys);
            foreach (string name in new[] { "zh-cn.xaml", "en-us.xaml" })
            {
                var defined = Dictionary(name).Elements().Select(e => (string)e.Attribute(X + "Key")).ToList();
                // Except leaves the used keys that the dictionary lacks; extra keys in a
                // dictionary are allowed.
                Assert.Empty(keys.Except(defined));
            }
        }

        [Fact]
        public void AppMergesExactlyTheTwoLanguageDictionaries()
        {
            // Only ResourceDictionary elements with a Source attribute count; they are sorted so
            // the merge order does not matter.
            var sources = XDocument.Load(Src("App.xaml")).Descendants(Presentation + "ResourceDictionary")
                .Select(e => (string)e.Attribute("Source")).Where(s => s != null).OrderBy(s => s);
            Assert.Equal(new[] { "en-us.xaml", "zh-cn.xaml" }, sources);
        }

        // The language handlers tell the status apart with Contains, and Result is searched for
        // tip1 to find unsaved data, so none of these texts may hold another.
        [Fact]
        public void StatusAndUnsavedTextsCanBeToldApart()
        {
            foreach (string name in new[] { "zh-cn.xaml", "en-us.xaml" })
            {
                XElement dictionary = Dictionary(name);
                string[] states = { Text(dictionary, "string12"), Text(dictionary, "string14"), Text(dictionary, "string15") };
                foreach (string a in states)
                    Assert.Single(states, b => b.Contains(a));
                string unsaved = Text(dictionary, "tip1");
                // With two strings, DoesNotContain checks that each listed text lacks the tip1
                // text as a substring.
                foreach (string key in new[] { "button4", "button6", "button7", "tip2", "string18" })
                    Assert.DoesNotContain(unsaved, Text(dictionary, key));
            }
        }

        [Fact]
        public void EveryButtonImageIsThere()
        {
            var images = Regex.Matches(File.ReadAllText(Src("MainWindow.xaml.cs")), @"pack://siteoforigin:,,,/pic/([\w.]+)")
                .Select(m => m.Groups[1].Value).Distinct().ToList();
            // Exactly six distinct image names must be referenced, so an added or dropped image
            // path fails here as well as a missing file.
            Assert.Equal(6, images.Count);
            // The image name is the assert's message, so a failure names the missing file.
            Assert.All(images, image => Assert.True(File.Exists(Src(Path.Combine("pic", image))), image));
        }
    }
}
