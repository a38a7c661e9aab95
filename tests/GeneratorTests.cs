/*
 * Tests the web generator end to end and in its parts. xUnit builds a fresh instance per test, so
 * the constructor copies the template folder into a new temporary folder and Dispose deletes it
 * afterwards. End-to-end tests call the program's entry point through Run with an argument array,
 * capture console output, and then inspect the SVGs, scripts, update.dat and index.html written
 * into that folder. The other tests call the analyzer, the three editors, BlockElement and
 * SystemElement directly, on the example model or on inline text.
 */
using SimulinkWebVisu.ModelElements;
using SimulinkWebVisu.Modules;
using SimulinkWebVisu.Modules.Editor;
using SimulinkWebVisu.Modules.ModelAnalyzer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SimulinkWebVisu.Tests
{
    /// <summary>
    /// Each test works on its own copy of the template folder with the example model Plant.
    /// </summary>
    public class GeneratorTests : IDisposable
    {
        /// <summary>
        /// Four levels up from the directory the test binaries run in, so every test depends on
        /// where the build places its output.
        /// </summary>
        private static readonly string TemplateFolder =
            Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../template"));
        /// <summary>
        /// A random name per instance keeps tests from seeing each other's generated files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public GeneratorTests()
        {
            foreach (var file in Directory.GetFiles(TemplateFolder, "*", SearchOption.AllDirectories))
            {
                // The remainder after TemplateFolder starts with a separator, so TemplateFolder +
                // "/js/.gitkeep" becomes _folder + "/js/.gitkeep".
                string copy = _folder + file.Substring(TemplateFolder.Length);
                // This also creates missing parent folders, but folders that hold no files are
                // never recreated in the copy.
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }

        public void Dispose()
        {
            // The recursive delete also removes everything the generator wrote.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Runs the program as if from the command line and returns everything it printed.
        /// </summary>
        private string Run(params string[] args)
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // Console.Out is process-wide, so it is swapped only for the call and restored in
            // finally, even when the invoked entry point throws.
            Console.SetOut(output);
            try
            {
                // Main takes one string[] parameter, so the whole array is wrapped as a single
                // element of the invoke arguments.
                typeof(ModelAnalyzer).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private string Read(string name)
        {
            return File.ReadAllText(Path.Combine(_folder, name));
        }

        [Fact]
        public void WrongArgumentCount_PrintsUsageAndWritesNothing()
        {
            // Two arguments instead of three must trigger the usage text, and nothing may be
            // generated.
            string output = Run(_folder + "/", "Plant");

            Assert.Contains("1 - TemplateFolder", output);
            Assert.Contains("sources folder", output);
            Assert.False(File.Exists(Path.Combine(_folder, "index.html")));
        }

        [Fact]
        public void Run_WritesDiagramsScriptsUpdateDataAndPage()
        {
            // Three arguments: the folder with a trailing slash, the model name and a number.
            Run(_folder + "/", "Plant", "2");

            // The 2 in the subsystem diagram's name matches Controller's SID in the analyzer test
            // below.
            string top = Read("Plant_new.svg");
            Assert.Contains("./js/svg_call.js", top);
            Assert.Contains("id=\"u_val\"", top);
            Assert.Contains("id=\"y_val\"", top);
            Assert.Contains(">?val?<", top);
            Assert.Contains("onmousedown=\"u_onmousedown();\"", top);
            Assert.Contains("onmousedown=\"Controller_onmousedown();\"", top);
            Assert.Contains("./js/svg_call.js", Read("Plant_2_new.svg"));

            string calls = Read("js/svg_call.js");
            Assert.Contains("function Controller_onmousedown() {", calls);
            Assert.Contains("\"./Plant_2_new.svg\"", calls);
            Assert.Contains("function u_onmousedown() {", calls);
            // %22 is the URL-encoded double quote around the data block name.
            Assert.Contains("parent.send_ajax_request('%22PlantOneStep_DB%22.u', input);", calls);

            string manipulate = Read("js/svg_manipulate.js");
            Assert.Contains("var _u = htmlEncode(results[0]);", manipulate);
            Assert.Contains("var _y = htmlEncode(results[1]);", manipulate);
            Assert.Contains("function ForceUpdate(_u, _y){", manipulate);

            // Exact match: each variable is written as := plus the quoted block and member, then a
            // colon and a space.
            Assert.Equal(":=\"PlantOneStep_DB\".u: :=\"PlantOneStep_DB\".y: ", Read("update.dat"));

            string page = Read("index.html");
            Assert.Contains("<title>Plant</title>", page);
            Assert.Contains("<!-- AWP_In_Variable Name='\"PlantOneStep_DB\".u'-->", page);
            Assert.Contains("'./Plant_2_new.svg'", page);
        }

        [Fact]
        public void Run_OnMissingModel_PrintsCodeAndWritesNothing()
        {
            string output = Run(_folder + "/", "Nope", "1");

            Assert.Contains("Errorcode:FileNotExists", output);
            // Only the top level is checked here, and js must still hold nothing but the .gitkeep
            // copied from the template.
            Assert.Empty(Directory.GetFiles(_folder));
            Assert.Equal(new[] { ".gitkeep" }, Directory.GetFiles(Path.Combine(_folder, "js")).Select(Path.GetFileName));
        }

        [Fact]
        public void Analyzer_ReadsExampleDownToDepth()
        {
            string path = Path.Combine(_folder, "models", "Plant.mdl");
            var analyzer = new ModelAnalyzer();
            // With depth 1 the analyzer descends one level, into Controller; with depth 0 (last
            // line) it reads no subsystems.
            Model model = analyzer.analyzeModel(path, 1);

            Assert.Equal(Errorcode.NoError, analyzer.StatusOfAnalyze);
            Assert.Equal("Plant", model.ModelName);
            List<BlockElement> blocks = model.SystemElement.BlockElements;
            Assert.Equal(new[] { BlockType.Inport, BlockType.Subsystem, BlockType.Outport }, blocks.Select(b => b.Type).ToArray());
            Assert.Equal(new[] { "u", "Controller", "y" }, blocks.Select(b => b.Name));
            Assert.Equal(new[] { 1, 2, 3 }, blocks.Select(b => b.SID));

            SystemElement subsystem = Assert.Single(model.SystemElement.SubSystemElement);
            Assert.Equal("Controller", subsystem.SystemName);
            Assert.Equal(2, subsystem.SID);
            // The middle block has a BlockType the analyzer does not map, so it comes out as
            // Unknown.
            Assert.Equal(new[] { BlockType.Inport, BlockType.Unknown, BlockType.Outport }, subsystem.BlockElements.Select(b => b.Type).ToArray());
            Assert.Equal(new[] { 4, 5, 6 }, subsystem.BlockElements.Select(b => b.SID));

            Assert.Empty(new ModelAnalyzer().analyzeModel(path, 0).SystemElement.SubSystemElement);
        }

        [Theory]
        [InlineData("Missing.mdl", null, Errorcode.FileNotExists)]
        [InlineData("Plant.txt", "Model {\n  Name \"Plant\"\n  Version 9.0\n  System {\n  }\n}\n", Errorcode.FileWrongType)]
        [InlineData("NoHeader.mdl", "System {\n  Name \"Plant\"\n}\n", Errorcode.NoNameInModel)]
        [InlineData("NoSystem.mdl", "Model {\n  Name \"Plant\"\n  Version 9.0\n}\n", Errorcode.NoSystemsInModel)]
        public void Analyzer_OnWrongFile_ReturnsEmptyModelAndCode(string file, string text, Errorcode expected)
        {
            string path = Path.Combine(_folder, file);
            // A null text writes no file, which produces FileNotExists; Plant.txt has valid
            // content but the wrong extension.
            if (text != null)
            {
                File.WriteAllText(path, text);
            }
            var analyzer = new ModelAnalyzer();
            Model model = analyzer.analyzeModel(path, 1);

            Assert.Equal(expected, analyzer.StatusOfAnalyze);
            // Failure still returns a Model object, but with both name and system left null.
            Assert.Null(model.ModelName);
            Assert.Null(model.SystemElement);
        }

        [Fact]
        public void SvgEditor_OnMissingSvg_ReturnsFileNotExistsAndWritesNothing()
        {
            string target = Path.Combine(_folder, "Nope_new.svg");

            Errorcode code = new SvgEditor().editFile(Path.Combine(_folder, "sources", "Nope.svg"), target, new Model(), null, 1);

            Assert.Equal(Errorcode.FileNotExists, code);
            Assert.False(File.Exists(target));
        }

        [Fact]
        public void HtmlEditor_EachPageGetsOnlyItsOwnLinks()
        {
            Model model = new ModelAnalyzer().analyzeModel(Path.Combine(_folder, "models", "Plant.mdl"), 1);
            string template = Path.Combine(_folder, "templates", "index.html");
            string target = Path.Combine(_folder, "index.html");
            var editor = new HtmlEditor();

            editor.editFile(target, template, model, model.SystemElement, 1);
            // A second run on the same target must still leave exactly one link, so the page is
            // rebuilt from the template rather than added to.
            editor.editFile(target, template, model, model.SystemElement, 1);

            Assert.Single(Regex.Matches(File.ReadAllText(target), "'./Plant_2_new.svg'"));
        }

        [Theory]
        [InlineData("BlockType Inport|BlockType Outport", BlockType.Inport)]
        [InlineData("BlockType ModelReference", BlockType.ModelReference)]
        [InlineData("BlockType Gain|BlockType Inport", BlockType.Unknown)]
        public void Block_TypeIsFixedByFirstBlockTypeLine(string lines, BlockType expected)
        {
            // Attributes cannot hold lists, so '|' separates the lines; only the first BlockType
            // line counts, which makes Gain|Inport Unknown.
            Assert.Equal(expected, new BlockElement(lines.Split('|').ToList()).Type);
        }

        [Fact]
        public void System_IgnoresBracesInsideQuotedStrings()
        {
            // Braces inside the quoted names "in{" and "out}" must not change the nesting, or the
            // blocks would be split wrongly.
            var system = new SystemElement(new List<string> {
                "System {", "  Name \"S\"",
                "  Block {", "    BlockType Inport", "    Name \"in{\"", "    SID \"1\"", "  }",
                "  Block {", "    BlockType Outport", "    Name \"out}\"", "    SID \"2\"", "  }",
                "}" }, 0, 0);

            Assert.Equal(new[] { "in{", "out}" }, system.BlockElements.Select(b => b.Name));
        }

        [Fact]
        public void JavascriptEditor_ModelNameWithSpace_PointsAtUnderscoredSvg()
        {
            Model model = new ModelAnalyzer().analyzeModel(Path.Combine(_folder, "models", "Plant.mdl"), 1);
            // The name is set after analysis, so the space comes only from the name itself.
            model.ModelName = "My Plant";

            // Arguments: the call script to write, the manipulate template, then the manipulate
            // script to write.
            new JavascriptEditor().editFile(Path.Combine(_folder, "js", "svg_call.js"), Path.Combine(_folder, "templates", "svg_manipulate.js"),
                Path.Combine(_folder, "js", "svg_manipulate.js"), model, model.SystemElement, 1);

            Assert.Contains("\"./My_Plant_2_new.svg\"", Read("js/svg_call.js"));
        }
    }
}
