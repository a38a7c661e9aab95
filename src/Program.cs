/*
 * Entry point. It takes a project folder, a model name and a depth, and parses models\<name>.mdl
 * into a Model. From that model it generates, in order, the edited SVG pages, svg_call.js and
 * svg_manipulate.js, update.dat, and index.html, all from the same root system.
 */
using SimulinkWebVisu.Modules.Editor;
using SimulinkWebVisu.Modules.ModelAnalyzer;
using SimulinkWebVisu.ModelElements;
using SimulinkWebVisu.Modules;
using System;

namespace SimulinkWebVisu
{
    class Program
    {
        static void Main(string[] args)
        {
            // Private Objects
            Model _model = new Model();

            // Public Modules
            ModelAnalyzer _modelAnalyzer = new ModelAnalyzer();
            SvgEditor _svgEditor = new SvgEditor();
            JavascriptEditor _jsEditor = new JavascriptEditor();
            UpdateDataEditor _updateDataEditor = new UpdateDataEditor();
            HtmlEditor _htmlEditor = new HtmlEditor();



            // With the wrong argument count only the usage text is printed, because the next check
            // skips all processing.
            if (args.Length != 3)
            {
                Console.WriteLine(
                    "Please write arguments to the call.\n" +
                    "-------------------------------------\n" +
                    "1 - TemplateFolder\n"+
                    "2 - Name of the mdl file\n"+
                    "3 - Depth of Visualization\n"+
                    "-------------------------------------\n"+
                    "Important: Please put all SVGs in the\n"+
                    "sources folder!");
            }

            if (args.Length == 3)
            {

                // Get Arguments
                string ProjectFolder = args[0];
                string ModelName = args[1];
                // int.Parse throws on a non-integer depth. The depth sets how many subsystem
                // levels are parsed and given pages, and 0 produces only the root page.
                int ModelDepth = int.Parse(args[2]);

                // get needed paths + file name
                string JsPath = ProjectFolder + @"js\";
                string ModelPath = ProjectFolder + @"models\";
                string SvgPath = ProjectFolder + @"sources\";
                string TemplatePath = ProjectFolder + @"templates\";


                // analyze Simulink Model
                _model = _modelAnalyzer.analyzeModel(ModelPath + ModelName + ".mdl", ModelDepth);

                // The analyzer has printed the error code; nothing is generated from an empty model.
                if (_modelAnalyzer.StatusOfAnalyze != Errorcode.NoError)
                {
                    return;
                }

                // edit svg source files
                _svgEditor.editFile_recursiv(ProjectFolder, ModelDepth, ModelName, _model, _model.SystemElement);

                //Edit/Create svg_manipulate.js
                _jsEditor.editFile(JsPath + "svg_call.js",
                    TemplatePath + "svg_manipulate.js",
                    JsPath + "svg_manipulate.js",
                    _model, _model.SystemElement, ModelDepth);

                // Edit/Create update.dat
                _updateDataEditor.editFile(ProjectFolder + "update.dat", _model.SystemElement, ModelName);

                _htmlEditor.editFile(ProjectFolder + "index.html", TemplatePath + "index.html", _model, _model.SystemElement, ModelDepth);
            }

        }
    }
}
