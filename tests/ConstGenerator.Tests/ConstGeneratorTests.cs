/*
 * Tests the constant generator end to end by running the built ConstGenerator.dll with dotnet and
 * checking its exit code, console output and written files; one test calls GenerateCodeFromXml
 * directly instead. Each test works in its own temp folder. CopySample places the sample Card.xml
 * there, and Run starts the program with that folder as working directory, so relative switches
 * such as "Card.xml" or "Out.cs" resolve inside it. The file-count checks rely on the folder
 * holding only the input before a run.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CalleFen.Tools.ConstGenerator.Tests
{
    public class ConstGeneratorTests
    {
        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets a fresh, empty
        /// folder.
        /// </summary>
        private readonly string _dir = Directory.CreateTempSubdirectory("constgen").FullName;

        private string CopySample()
        {
            string card = Path.Combine(_dir, "Card.xml");
            // The sample must be deployed beside the test assembly. File.Copy throws if the target
            // already exists, so CopySample can run only once per test.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Card.xml"), card);
            return card;
        }

        // Runs the built program as its users do, in the temp folder.
        private (int Code, string Output) Run(params string[] args)
        {
            // Only standard output is redirected, so every message a test looks for must be
            // printed there.
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = _dir, RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "ConstGenerator.dll"));
            foreach (string arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            using Process process = Process.Start(start);
            // Reading to the end before WaitForExit keeps the child from blocking on a full output
            // pipe.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output);
        }

        [Fact]
        public void BadArgumentsExitWithReasonAndWriteNothing()
        {
            string card = CopySample();
            // The three cases are no switches at all, an input file that does not exist, and an
            // unknown language.
            foreach (var (args, reason) in new[] {
                (new string[0], "-i: required switch missing"),
                (new[] { "-i", "nothere.xml" }, "nothere.xml not found"),
                (new[] { "-i", card, "-l", "XX" }, "Language must be either VB") })
            {
                var (code, output) = Run(args);
                Assert.Equal(1, code);
                Assert.Contains(reason, output);
                // The usage text, which holds the switch descriptions, must be printed with every
                // failure.
                Assert.Contains("Location of input xml file.", output);
                // Only Card.xml is left in the folder, which proves no output file was written.
                Assert.Single(Directory.GetFiles(_dir));
            }
        }

        [Fact]
        public void WritesCSharpConstants()
        {
            CopySample();
            var (code, output) = Run("-i", "Card.xml", "-n", "Some.Ns", "-o", "Out.cs");
            Assert.Equal(0, code);
            Assert.Contains("Done.", output);
            string cs = File.ReadAllText(Path.Combine(_dir, "Out.cs"));
            foreach (string expected in new[] {
                "namespace Some.Ns", "public static class Invoice",
                "Guid ID = new Guid(\"6f9619ff-8b86-d011-b42d-00c04fc964ff\")", "Alias = \"Invoice\"",
                "public static class Header", "public static class Totals", "public static class Lines",
                "public const string ID1 = \"ID\"", "public const string CustomerName = \"CustomerName\"",
                "public const string CustomerCode = \"CustomerCode\"" })
            {
                Assert.Contains(expected, cs);
            }
        }

        [Fact]
        public void DefaultOutputIsBesideInputWithoutNamespace()
        {
            // Moving the input into a subfolder separates "beside the input" from the working
            // directory.
            string input = Directory.CreateDirectory(Path.Combine(_dir, "input")).FullName;
            File.Move(CopySample(), Path.Combine(input, "Card.xml"));
            Assert.Equal(0, Run("-i", Path.Combine(input, "Card.xml")).Code);
            // The default name is the input name with an upper-case ".CS" extension, which matters
            // on case-sensitive file systems.
            string cs = File.ReadAllText(Path.Combine(input, "Card.CS"));
            Assert.Contains("public static class Invoice", cs);
            Assert.DoesNotContain("namespace", cs);
        }

        [Fact]
        public void WritesVisualBasicConstants()
        {
            CopySample();
            // The lower-case "vb" is accepted, and because the input path is relative, Card.VB
            // lands in _dir.
            var (code, _) = Run("-i", "Card.xml", "-l", "vb", "-n", "Some.Ns");
            Assert.Equal(0, code);
            string vb = File.ReadAllText(Path.Combine(_dir, "Card.VB"));
            Assert.Contains("Namespace Some.Ns", vb);
            Assert.Contains("Public NotInheritable Class Invoice", vb);
            Assert.Contains("Public NotInheritable Class Totals", vb);
            Assert.Contains("Public Const ID1 As String = \"ID\"", vb);
            Assert.DoesNotContain("public static class", vb);
        }

        [Fact]
        public void BrokenDefinitionShowsMarkedErrorLines()
        {
            // The XML is cut off in the middle of the start tag, so reading the definition fails.
            File.WriteAllText(Path.Combine(_dir, "Bad.xml"), "<CardDefinition ID=\"x\"");
            var (code, output) = Run("-i", "Bad.xml");
            Assert.Equal(1, code);
            Assert.Contains("Failed to generate collections", output);
            // If the marker is missing, IndexOf returns -1 and Substring throws, which fails the
            // test.
            string details = output.Substring(output.IndexOf("Complete error info:"));
            Assert.Matches(@"\n\*\*\*INTERNAL ERROR\*\*\* .*\n -  ---> System.Xml.XmlException", details);
            Assert.Single(Directory.GetFiles(_dir));
        }

        [Fact]
        public void UnexpectedErrorShowsStackTraceOnlyWithDebug()
        {
            CopySample();
            // The "nodir" folder does not exist, so writing the output throws
            // DirectoryNotFoundException. Without -debug only a hint is printed; with it, the
            // exception type and its stack frames appear.
            var (code, output) = Run("-i", "Card.xml", "-o", "nodir/Out.cs");
            Assert.Equal(1, code);
            Assert.Contains("Unexpected error!", output);
            Assert.Contains("Use the debug switch", output);
            (code, output) = Run("-i", "Card.xml", "-o", "nodir/Out.cs", "-debug");
            Assert.Equal(1, code);
            Assert.Contains("System.IO.DirectoryNotFoundException", output);
            Assert.Contains("   at ", output);
        }

        [Fact]
        public void ReservedAliasesAndMissingNamesGetDefaults()
        {
            // The language is "CS" and the namespace is empty. The card has no ID, so it gets
            // Guid.Empty. The section has no Alias, so its class is named NOT_DEFINED. The
            // RefField has neither an Alias nor text, so its constant is NOT_DEFINED. Because ID1
            // is already taken, the alias "ID" becomes ID2.
            string code = new ConstGenerator("CS", "").GenerateCodeFromXml(
                "<CardDefinition Alias='Card'><Sections><Section ID='2a7c1e40-5d1b-4c7e-9a61-3f0b8e2d9c11'>" +
                "<Field Alias='ID1' /><Field Alias='ID'><RefFields><RefField /></RefFields></Field>" +
                "</Section></Sections></CardDefinition>");
            Assert.Contains("public const string ID2 = \"ID\"", code);
            Assert.Contains("public static class NOT_DEFINED", code);
            Assert.Contains("public const string NOT_DEFINED = \"NOT_DEFINED\"", code);
            Assert.Contains("Guid ID = new Guid(\"" + Guid.Empty + "\")", code);
        }
    }
}
