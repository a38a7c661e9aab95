/*
 * Generates the browser scripts. A StreamWriter writes the click handlers into the target script:
 * one function per subsystem down to Depth levels, then one per Inport block of the given system.
 * A second template is filled with the code that receives update results and writes the values
 * into the SVG. editFile runs these steps in a fixed order: open the writer, write the subsystem
 * handlers, write the inport handlers, fill the template, then close the writer.
 */
using SimulinkWebVisu.ModelElements;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SimulinkWebVisu.Modules.Editor
{
    public class JavascriptEditor
    {
        // Private Properties
        private StreamWriter _JsStream { get; set; }
        private SystemElement _system { get; set; }
        private Model _mainModel { get; set; }
        private string _pathToTemplate { get; set; }
        private string _pathToTarget { get; set; }

        /// <summary>
        /// Works in two modes. With Depth &gt; 0 it writes subsystem handlers and recurses only
        /// while levels remain, so the recursion never reaches the other branch. With Depth 0 it
        /// writes handlers for the Inport blocks in BlockElements.
        /// </summary>
        private Errorcode setEventStructure(List<BlockElement> BlockElements, SystemElement System, int Depth)
        {
            if (Depth > 0)
            {
                foreach (var Subsystem in System.SubSystemElement)
                {
                    // The function name is the system name with underscores: "Ctrl Loop" gives
                    // Ctrl_Loop_onmousedown. The handler uses top.document because it runs inside
                    // the embedded SVG document.
                    _JsStream.WriteLine("function " + Subsystem.SystemName.Replace(' ', '_') + "_onmousedown() {");
                    _JsStream.WriteLine(
                        $"top.document.getElementById(\"model-svg\").setAttribute(\"data\", \"./{_mainModel.ModelName.Replace(' ', '_')}_{Subsystem.SID}_new.svg\");");
                    _JsStream.WriteLine("top.document.getElementById(\"BlockTitle\").innerHTML=\"" +
                                       Subsystem.SystemName + "\";");
                    _JsStream.WriteLine("\n } \n");
                    if (Depth - 1 > 0)
                    {
                        setEventStructure(BlockElements,Subsystem,Depth-1);
                    }
                     
                }
            }
            else
            {
                foreach (var Block in BlockElements)
                {
                    if (Block.Type == BlockType.Inport)
                    {
                        // The handler prompts for a value and sends it only if parseFloat produced
                        // a number. %22 is the URL encoding of a double quote, so model "M" with
                        // inport "u" sends "MOneStep_DB".u.
                        _JsStream.WriteLine("function " + Block.Name.Replace(' ', '_') + "_onmousedown() {");
                        _JsStream.WriteLine(
                            "	var input = parseFloat(prompt(\"Please enter the new value\"));\n" +
                            "	if(typeof input == 'number' && !isNaN(input)){\n" +
                            "		alert('The new value is:' + input);\n"+
                            "		parent.send_ajax_request('%22" + _mainModel.ModelName + "OneStep_DB%22." + Block.Name + "', input);\n" +
                            "	}\n"+
                            "	else{\n"+
                            "		alert('This is not a number! Please enter a number!');\n"+
                            "	}\n"+
                            "\n }" +
                            " \n");
                    
                    }
                }

            }
            return Errorcode.NoError;
        }


        /// <summary>
        /// Inport and Outport blocks are indexed in block order into results. This uses the same
        /// filter and the same order as the entries UpdateDataEditor writes. For example, In1 then
        /// Out1 give var _In1 = htmlEncode(results[0]) and var _Out1 = htmlEncode(results[1]).
        /// </summary>
        private Errorcode editSvgManipulate(string PathToSvgManipulateTemplate, string PathToSvgManipulateTarget)
        {
            // Variables
            string _ChangedTemplateSvgManipulateFile = File.ReadAllText(PathToSvgManipulateTemplate);
            string _UpdateCallbackVariables = "";
            string _ForceUpdateVariables = "ForceUpdate(";
            string _ForceUpdateFunction = "\nfunction ";
            string _ElementCode = "";
            int _Index = 0;




            foreach (var BlockElement in _system.BlockElements)
            {
                if (BlockElement.Type.Equals(BlockType.Inport) || BlockElement.Type.Equals(BlockType.Outport))
                {
                    var uniqueName = BlockElement.Name.Replace(' ', '_');


                    // Sets the text of the "<name>_val" element to the value rounded to two
                    // decimals, so 3.14159 is shown as 3.14.
                    _ElementCode += "\n" + $"var {uniqueName}Element = svgDoc.getElementById(\"{uniqueName}_val\");\n" +
                                    uniqueName + "Element.textContent = Math.round (_" + uniqueName + " * 100) / 100;";
                    _ForceUpdateVariables += $"_{uniqueName}, ";
                    _UpdateCallbackVariables += $"\n" +
                                                $" var _{uniqueName} = htmlEncode(results[{_Index++}]);";

                }
            }
            
            // remove the trailing "," and " " left by the last variable, if any
            _ForceUpdateVariables = 
                _ForceUpdateVariables.TrimEnd(',', ' ')
                +");";
            // The ForceUpdate call is appended after the variable declarations, so it receives the
            // values just read. With no ports the call becomes ForceUpdate();.
            _UpdateCallbackVariables += $"\n{_ForceUpdateVariables}";
            // Dropping the trailing ';' turns the call text into the function signature:
            // "ForceUpdate(_In1, _Out1);" becomes "function ForceUpdate(_In1, _Out1){".
            _ForceUpdateFunction +=
                _ForceUpdateVariables.Substring(0, _ForceUpdateVariables.Length - 1) +
                "{\n" +
                 "var svg = document.getElementById(\"model-svg\");\n" +
                 "if (document.getElementById(\"model-svg\")) {\n" +
                 "var svgDoc = svg.contentDocument;\n" +
                _ElementCode +
                "\n" +
                "}\n" +
                "}";



            _ChangedTemplateSvgManipulateFile = _ChangedTemplateSvgManipulateFile.Replace("#WRITE_UPDATECALLBACK_VAR_HERE#", _UpdateCallbackVariables);
            _ChangedTemplateSvgManipulateFile = _ChangedTemplateSvgManipulateFile.Replace("#WRITE_FORCEUPDATE_HERE#", _ForceUpdateFunction);
            File.WriteAllText(PathToSvgManipulateTarget, _ChangedTemplateSvgManipulateFile);

            return Errorcode.NoError;
        }




        private Errorcode checkFilePath(string inputPath)
        {
            if (!File.Exists(inputPath))
            {
                return Errorcode.FileNotExists;
            }

            if (!Path.GetExtension(inputPath).Equals(".js"))
            {
                return Errorcode.FileWrongType;
            }

            return Errorcode.NoError;
        }


        private Errorcode loadFile()
        {
            // Passing false overwrites any existing file instead of appending to it.
            _JsStream = new StreamWriter(_pathToTarget, false, Encoding.UTF8);
            return Errorcode.NoError;
        }
        private Errorcode createFile()
        {
            // Closing flushes the buffered handler text to disk, so this must run after all
            // writes.
            _JsStream.Close();

            return Errorcode.NoError;
        }





        public Errorcode editFile(string PathToTarget, string PathToSvgManipulateTemplate, string PathToSvgManipulateTarget, Model MainModel, SystemElement System, int Depth)
        {
            Errorcode _errorsStatus = Errorcode.NoError;


            _pathToTarget = PathToTarget;

            _system = System;
            _mainModel = MainModel;

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = loadFile();
            }

            if (_errorsStatus == Errorcode.NoError)
            {
                // Writes the subsystem handlers down to Depth levels.
                _errorsStatus = setEventStructure(_system.BlockElements, _system,Depth);
            }

            if (_errorsStatus == Errorcode.NoError)
            {
                // With Depth 0 this call takes the inport branch and writes the inport handlers.
                _errorsStatus = setEventStructure(_system.BlockElements, _system,0);
            }

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = editSvgManipulate(PathToSvgManipulateTemplate, PathToSvgManipulateTarget);
            }

            if (_errorsStatus == Errorcode.NoError)
            {
                _errorsStatus = createFile();
            }

            return _errorsStatus;
        }
    }
}
