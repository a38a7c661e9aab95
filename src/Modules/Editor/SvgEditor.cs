/*
 * Edits the SVG exports of the model diagrams. For each system page it loads the source SVG as XML
 * and inserts a script reference to ./js/svg_call.js. It tags Inport and Outport value texts with
 * ids and placeholder text, attaches click handlers, then saves a new file in the project folder.
 * editFile_recursiv walks the subsystem tree, and each editFile call reassigns the fields that
 * hold the current document and system.
 */
using SimulinkWebVisu.ModelElements;
using System;
using System.IO;
using System.Xml;

namespace SimulinkWebVisu.Modules.Editor
{
    public class SvgEditor
    {
        // Private Properties
        private XmlDocument _XmlSvgFile { get; set; }
        private SystemElement _system { get; set; }
        private Model _mainModel { get; set; }
        private string _pathToTemplate { get; set; }
        private string _pathToTarget { get; set; }


        public SvgEditor() { }

        /// <summary>
        /// Depth is the number of page levels below this system, and it decides whether this page's
        /// subsystem blocks become clickable.
        /// </summary>
        public Errorcode editFile(string PathToTemplate, string PathToTarget, Model MainModel, SystemElement System, int Depth)
        {
            Errorcode _errorsStatus = Errorcode.NoError;


            _pathToTemplate = PathToTemplate;
            _pathToTarget = PathToTarget;

            _system = System;
            _mainModel = MainModel;

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = checkFilePath(_pathToTemplate);
            }

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = loadFile();
            }

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = setExternalScriptSource();
            }

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = setIdToTextProperty(Depth);
            }

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = createFile();
            }

            return _errorsStatus;
        }



        /// <summary>
        /// Processes every subsystem down to Depth levels. The outermost call, on the model's root
        /// system, then writes the top-level diagram once with the full depth.
        /// </summary>
        public void editFile_recursiv(string ProjectFolder,int Depth, string ModelName, Model MainModel, SystemElement RefSystem)
        {
            // Paths are built by plain concatenation, so ProjectFolder needs a trailing backslash.
            string PathToSrc = ProjectFolder + @"sources\";
            string PathToTemplates = ProjectFolder + @"templates\";

            if (Depth > 0)
            {
                foreach (var Subsystem in RefSystem.SubSystemElement)
                {
                    // For model "M" and subsystem SID 4, this reads sources\M_4.svg and writes
                    // M_4_new.svg. Passing Depth-1 makes nested subsystem blocks clickable only
                    // where a deeper page exists.
                    editFile(PathToSrc + ModelName + $"_{Subsystem.SID}" + ".svg",
                        ProjectFolder + ModelName + $"_{Subsystem.SID}" + "_new.svg", MainModel, Subsystem, Depth-1);



                    if (Depth - 1 > 0)
                    {
                        editFile_recursiv(ProjectFolder, Depth - 1, ModelName, MainModel, Subsystem);
                    }
                }

            }

            // This is a reference comparison, so only the call given the model's own root object
            // writes the root page.
            if (RefSystem == MainModel.SystemElement)
            {


                editFile(PathToSrc + ModelName + ".svg",
                                 ProjectFolder + ModelName + "_new.svg",
                                 MainModel,
                                 MainModel.SystemElement,
                                 Depth);


            }
        }

        private Errorcode checkFilePath(string inputPath)
        {
            if (!File.Exists(inputPath))
            {
                return Errorcode.FileNotExists;
            }

            if (!Path.GetExtension(inputPath).Equals(".svg"))
            {
                return Errorcode.FileWrongType;
            }

            return Errorcode.NoError;
        }

        private Errorcode loadFile()
        {
            _XmlSvgFile = new XmlDocument();
            // With no resolver, external resources referenced by the SVG are not fetched while
            // loading.
            _XmlSvgFile.XmlResolver = null;
            _XmlSvgFile.Load(_pathToTemplate);

            return Errorcode.NoError;
        }

        private Errorcode createFile()
        {
            _XmlSvgFile.Save(_pathToTarget);
            return Errorcode.NoError;
        }


        private Errorcode setExternalScriptSource()
        {
            // Sets external script path here.
            XmlNode root = _XmlSvgFile.CreateNode(XmlNodeType.Element,
                    "script", _XmlSvgFile.DocumentElement.NamespaceURI);
            XmlElement subroot = (XmlElement)root;
            subroot.SetAttribute("type", "text/javascript");
            subroot.SetAttribute("xlink:href", "./js/svg_call.js");

            _XmlSvgFile.DocumentElement.FirstChild
                .InsertAfter(root, _XmlSvgFile.DocumentElement.FirstChild.FirstChild);

            return Errorcode.NoError;
        }

        private Errorcode setIdToTextProperty(int Depth)
        {
            string ModelName = _mainModel.ModelName;

            foreach (var blockElement in _system.BlockElements)
            {
                // Block ids have the form "<model>:<SID>" with underscores: "My Model:12" becomes
                // My_Model:12. The XPath query takes the first element anywhere in the document
                // with that id.
                string IdToFind = $"{ModelName}:{blockElement.SID}";
                IdToFind = IdToFind.Replace(' ', '_');

                string xpath = string.Format("//*[@id='{0}']", IdToFind);
                XmlElement blockGroup = (XmlElement) _XmlSvgFile.SelectSingleNode(xpath);
                
                if (blockGroup != null)
                {
                    if (blockElement.Type == BlockType.Inport)
                    {
                        // Relies on the exported block group holding its label as the second child
                        // of its fifth child.
                        XmlElement blockGroupText = (XmlElement)_XmlSvgFile.SelectSingleNode(xpath).ChildNodes[4].ChildNodes[1];
                        // Builds the id from the block name with underscores, "In 1" giving
                        // In_1_val. ForceUpdate in the generated script looks up this same id.
                        blockGroupText.SetAttribute("id", (blockElement.Name + "_val").Replace(' ', '_'));
                        // "?val?" stays visible until the first update, and the cleared
                        // textLength, x and font-size values make room for a number.
                        blockGroupText.InnerText = "?val?";
                        blockGroupText.SetAttribute("textLength", "");
                        blockGroupText.SetAttribute("x", "-8");
                        blockGroupText.SetAttribute("font-size", "5");
                        // Calls the matching <name>_onmousedown function that JavascriptEditor
                        // writes into svg_call.js.
                        blockGroup.SetAttribute("onmousedown", $"{blockElement.Name}_onmousedown();".Replace(' ','_'));
                        }

                    if (blockElement.Type == BlockType.Outport)
                    {

                        XmlElement blockGroupText = (XmlElement)_XmlSvgFile.SelectSingleNode(xpath).ChildNodes[4].ChildNodes[1];
                        blockGroupText.SetAttribute("id", (blockElement.Name + "_val").Replace(' ', '_'));
                        blockGroupText.InnerText = "?val?";
                        blockGroupText.SetAttribute("textLength", "");
                        blockGroupText.SetAttribute("x", "-8");
                        blockGroupText.SetAttribute("font-size", "5");


                    }
                    if (blockElement.Type == BlockType.Subsystem)
                    {
                        // Subsystem blocks become clickable only when a page exists for the level
                        // below.
                        if (Depth > 0)
                        {
                            blockGroup.SetAttribute("onmousedown", $"{blockElement.Name}_onmousedown();".Replace(' ', '_'));
                        }
                    }

                }



            }
            return Errorcode.NoError;
        }
    }
}
