/*
 * Runs the translation tool against the sample project built beside the test assembly. Each test
 * makes its own web folder by copying the tool's WebFolder and then the sample's web files over
 * it. Translate runs TranslateProjects into that folder and fails with the collected messages plus
 * the translator log if the call returns false. The remaining tests call engine parts directly:
 * the preprocessing rules, project-file parsing (reading the private projectFiles list by
 * reflection), overload naming and the inheritance map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Text;
using Ice.Norvetra.TranslationTool;
using Xunit;

namespace TranslationTool.Tests
{
    /// <summary>
    /// The translation tool run headless on the sample client project (Sample/SampleEntry, built
    /// with the tests) into a web folder made from the tool's shipped data and the sample's metadata.
    /// </summary>
    public class TranslationToolTests
    {
        /// <summary>
        /// Folder of the test assembly, taken from its CodeBase URI; WebFolder, Sample/web and the
        /// sample project are looked up under it.
        /// </summary>
        private static readonly string OutDir = Path.GetDirectoryName(new Uri(typeof(TranslationToolTests).Assembly.CodeBase).LocalPath);
        private static readonly string SampleProject = Path.Combine(OutDir, "Sample", "SampleEntry", "Erp.UI.SampleEntry.csproj");

        private static string MakeWebFolder()
        {
            string vdir = Path.Combine(Path.GetTempPath(), "ttweb-" + Guid.NewGuid().ToString("N"));
            copyTree(Path.Combine(OutDir, "WebFolder"), vdir);
            // Copied second with overwrite on, so a sample file wins over a shipped file at the
            // same relative path.
            copyTree(Path.Combine(OutDir, "Sample", "web"), vdir);
            return vdir;
        }

        private static void copyTree(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // Cuts off the source folder plus one separator; for example, from
                // "/out/WebFolder" and file "/out/WebFolder/xml/a.xml" this gives "xml/a.xml". It
                // assumes each path starts with from exactly, and that from has no trailing
                // separator.
                string target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        private static string Translate(string vdir, List<string> messages)
        {
            TranslateVantageForm form = new TranslateVantageForm(messages.Add);
            // Progress lines reach messages through the callback given to the form; the log path
            // lies inside the web folder, so the failure message below can include that log.
            bool ok = form.TranslateProjects(new ArrayList { SampleProject }, OutDir, vdir, "S", form, Path.Combine(vdir, "TranslatorLog.xml"), false, new StringCollection());
            form.Dispose();
            Assert.True(ok, string.Join(Environment.NewLine, messages) + File.ReadAllText(Path.Combine(vdir, "TranslatorLog.xml")));
            // The scripts for the project are written under script/<assembly name> in the web
            // folder.
            return Path.Combine(vdir, "script", "Erp.UI.SampleEntry");
        }

        [Fact]
        public void TranslateProjects_WritesTheFormsHandlerAsJavaScript()
        {
            string vdir = MakeWebFolder();
            List<string> messages = new List<string>();
            string folder = Translate(vdir, messages);

            string js = File.ReadAllText(Path.Combine(folder, "Erp.UI.SampleEntry.SampleForm.js"));
            Assert.Contains("btnCount_Click", js);
            Assert.Contains("total > 10", js);
            Assert.Contains("\"Large: \"", js);
            Assert.Contains("this._tools=[{Key:\"RefreshTool\"", js);
            Assert.Contains("Translated project successfully.", messages);
            Assert.True(File.Exists(Path.Combine(folder, "Erp.UI.SampleEntry_include.js")));
            // The reference map for the assembly is written under metadata/ReferenceMaps and names
            // the data set type the form uses.
            string refMap = File.ReadAllText(Path.Combine(vdir, "metadata", "ReferenceMaps", "Ref.Erp.UI.SampleEntry.xml"));
            Assert.Contains("OrderDataSet", refMap);
        }

        [Fact]
        public void TranslateProjects_EscapesQuotesAndBackslashesInStringLiterals()
        {
            string vdir = MakeWebFolder();
            string js = File.ReadAllText(Path.Combine(Translate(vdir, new List<string>()), "Erp.UI.SampleEntry.SampleForm.js"));

            // The source text Saved to "C:\temp" must appear as "Saved to \"C:\\temp\"": each
            // quote becomes \" and the single backslash becomes \\.
            Assert.Contains("\"Saved to \\\"C:\\\\temp\\\"\"", js);
            Assert.Contains("--tries", js);
        }

        /// <summary>
        /// Entry shape for the rebuild table; the test below keys it by assembly name.
        /// </summary>
        private class RebuildEntry
        {
            public string TargetAssembly { get; set; }
            public string BOAssembly { get; set; }
            public bool IsApp { get; set; }
            public StringCollection ContractAssemblies { get; set; }
        }

        [Fact]
        public void TranslateDependentProjects_RebuildsTheAdapterScriptAndKeepsABackup()
        {
            string vdir = MakeWebFolder();
            string folder = Translate(vdir, new List<string>());
            string adapters = Path.Combine(folder, "Adapters.Erp.UI.SampleEntry.js");

            Hashtable toRebuild = new Hashtable();
            // IsApp is true, the BO assembly is empty and the contract list is empty.
            toRebuild.Add("Erp.UI.SampleEntry", new RebuildEntry { TargetAssembly = "Erp.UI.SampleEntry", BOAssembly = "", IsApp = true, ContractAssemblies = new StringCollection() });
            List<string> progress = new List<string>();
            string errors;
            StringCollection updated;
            TranslateVantageForm form = new TranslateVantageForm(progress.Add);
            bool ok = form.TranslateDependentProjects(toRebuild, OutDir, vdir, progress.Add, out errors, out updated);

            Assert.True(ok, errors);
            Assert.Contains("Rebuilding: " + Path.Combine("Erp.UI.SampleEntry", "Adapters.Erp.UI.SampleEntry.js"), progress);
            Assert.Single(updated);
            Assert.EndsWith("Adapters.Erp.UI.SampleEntry.js", updated[0]);
            // The earlier adapter script survives as a .bak copy next to the rebuilt one, and the
            // rebuilt one defines the sample's OrderDataSet.
            Assert.True(File.Exists(adapters + ".bak"));
            Assert.Contains("window.OrderDataSet=Erp.UI.App.SampleEntry.OrderDataSet=function(){", File.ReadAllText(adapters));
        }

        [Fact]
        public void Preprocess_ReplacesTextOnlyInTheNamedFileOfTheNamedAssembly()
        {
            string vdir = MakeWebFolder();
            // Overwrites the copied rule file in the web folder's xml folder with one rule,
            // limited to assembly Erp.UI.A and files named Form1.cs.
            File.WriteAllText(Path.Combine(vdir, "xml", "TranslationRulesDoc.xml"),
                "<Rules><PreparserRules><Replace Assembly=\"Erp.UI.A\" FileIs=\"Form1.cs\" TextIs=\"Old()\" ReplaceWith=\"New()\" /></PreparserRules></Rules>");
            RulesManager rules = new RulesManager(new RulesDoc(vdir), new ObjectHeirarchyDoc(vdir), new InheritanceManager(), new WebObjectsDoc(vdir), new ErrorsDoc(vdir));

            // Only the matching file's text changes, so "x = Old(); New();" becomes "x = New();
            // New();". The next two calls show that a different assembly or file name returns
            // null.
            Assert.Equal("x = New(); New();", rules.Preprocess("Erp.UI.A", "C:\\src\\Form1.cs", new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("x = Old(); New();")))));
            Assert.Null(rules.Preprocess("Erp.UI.B", "C:\\src\\Form1.cs", new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("x = Old();")))));
            Assert.Null(rules.Preprocess("Erp.UI.A", "C:\\src\\Form2.cs", new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("x = Old();")))));
        }

        private static ArrayList ProjectFiles(TranslationEngine engine)
        {
            // Reads the engine's private projectFiles field by reflection; the cast expects it to
            // hold an ArrayList.
            return (ArrayList)typeof(TranslationEngine).GetField("projectFiles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(engine);
        }

        [Fact]
        public void OldStyleProject_GivesAssemblyNameAndTheOwnNonGeneratedSources()
        {
            string vdir = MakeWebFolder();
            string dir = Path.Combine(vdir, "src", "proj", "Old");
            Directory.CreateDirectory(dir);
            foreach (string f in new[] { "A.cs", "Gen.cs", "SysAssemblyInfo.cs" })
            {
                File.WriteAllText(Path.Combine(dir, f), "class X {}");
            }
            // Lists four compile items, of which only A.cs is kept: Gen.cs is marked AutoGen, and
            // SysAssemblyInfo.cs and ..\Shared.cs are left out as well.
            File.WriteAllText(Path.Combine(dir, "Old.csproj"),
                "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><AssemblyName>erp.ui.OldStyle</AssemblyName></PropertyGroup>" +
                "<ItemGroup><Compile Include=\"A.cs\" /><Compile Include=\"Gen.cs\"><AutoGen>True</AutoGen></Compile><Compile Include=\"SysAssemblyInfo.cs\" /><Compile Include=\"..\\Shared.cs\" /></ItemGroup></Project>");

            TranslationEngine engine = new TranslationEngine(Path.Combine(dir, "Old.csproj"), true, vdir, vdir, "S", false);

            // The AssemblyName "erp.ui.OldStyle" is upper-cased and ".DLL" is appended.
            Assert.Equal("ERP.UI.OLDSTYLE.DLL", engine.ProjectAssemName);
            Assert.Equal(new ArrayList { Path.Combine(dir, "A.cs") }, ProjectFiles(engine));
        }

        [Fact]
        public void SdkProject_WithoutCompileItems_TakesTheSourcesOutsideBinAndObj()
        {
            string vdir = MakeWebFolder();
            string dir = Path.Combine(vdir, "src", "proj", "Erp.UI.SdkStyle");
            // Files under bin and obj are created so that their exclusion can be checked.
            foreach (string f in new[] { "A.cs", "Sub/B.cs", "bin/C.cs", "obj/D.cs" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(dir, f)));
                File.WriteAllText(Path.Combine(dir, f), "class X {}");
            }
            File.WriteAllText(Path.Combine(dir, "Erp.UI.SdkStyle.csproj"),
                "<Project Sdk=\"Microsoft.NET.Sdk\"><PropertyGroup><RootNamespace>Erp.UI.Other</RootNamespace></PropertyGroup></Project>");

            TranslationEngine engine = new TranslationEngine(Path.Combine(dir, "Erp.UI.SdkStyle.csproj"), true, vdir, vdir, "S", false);

            // No Erp.UI.Other.dll in the assembly folder: the project file name is the assembly name.
            Assert.Equal("ERP.UI.SDKSTYLE.DLL", engine.ProjectAssemName);
            ArrayList files = ProjectFiles(engine);
            // Sorted before comparing, so the order of the folder scan does not matter.
            files.Sort();
            Assert.Equal(new ArrayList { Path.Combine(dir, "A.cs"), Path.Combine(dir, "Sub", "B.cs") }, files);
        }

        [Fact]
        public void GetOverloadPath_NamesTheParameterTypesOfTheMatchingOverload()
        {
            OverloadsManager overloads = new OverloadsManager();
            InheritanceManager inheritance = new InheritanceManager();
            // String.IndexOf has several overloads, so any one of them counts as overloaded.
            Assert.True(overloads.IsOverloaded(typeof(string).GetMethod("IndexOf", new[] { typeof(char) })));

            ArrayList extra;
            // The parameter types' short names are joined with underscores, so IndexOf(String,
            // Int32) gives "String_Int32"; extra comes back null here.
            Assert.Equal("String_Int32", overloads.GetOverloadPath(inheritance, "System.String.IndexOf", null, new[] { typeof(string), typeof(int) }, out extra));
            Assert.Null(extra);
            // A DBNull argument stands for any parameter type of an overload with that many parameters.
            Assert.Equal("Char_Int32_Int32", overloads.GetOverloadPath(inheritance, "System.String.IndexOf", null, new[] { typeof(char), typeof(int), typeof(DBNull) }, out extra));
        }

        [Fact]
        public void Inheritance_KnowsTheSampleFormAsAFrameworkForm()
        {
            InheritanceManager inheritance = new InheritanceManager();
            inheritance.Add(typeof(Erp.UI.App.SampleEntry.SampleForm));

            Assert.True(inheritance.IsTypeOf("Erp.UI.App.SampleEntry.SampleForm", "Ice.Lib.Framework.LormevexForm"));
            Assert.True(inheritance.IsTypeOf("Erp.UI.App.SampleEntry.SampleForm", "System.Windows.Forms.Control"));
            Assert.False(inheritance.IsTypeOf("Erp.UI.App.SampleEntry.SampleForm", "System.Data.DataSet"));
            Assert.Equal("Ice.Lib.Framework.LormevexForm", inheritance.GetBaseType("Erp.UI.App.SampleEntry.SampleForm"));
            // Short type names from Object down to the sample form itself, joined by dots.
            Assert.Equal("Object.MarshalByRefObject.Component.Control.ScrollableControl.ContainerControl.Form.LormevexForm.SampleForm", inheritance.GetInheritancePath("Erp.UI.App.SampleEntry.SampleForm"));
        }
    }
}
